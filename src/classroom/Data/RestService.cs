/*
 * Sends the app's JSON requests to the portal's mobile API over one HttpClient whose base address
 * and Accept header are set in the constructor. Each method serializes its input with
 * Newtonsoft.Json, POSTs it to a path relative to that base and turns the reply into a value.
 * Failures inside each request are caught and become null, an empty string or false. Login
 * failures are also broadcast through MessagingCenter so pages can react.
 */
using Newtonsoft.Json.Linq; 
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace classroom.Data
{
    public class RestService : IRestService
    {

        const string MEDIA_TYPE_JSON = "application/json";
        /// <summary>
        /// The trailing slash matters: "Login" resolves to .../API/Mobile/Login, while without it
        /// "Mobile" would be replaced; a CLASSROOM_API_URL value needs the same slash.
        /// </summary>
        const string BASE_URL = "https://portal.example/API/Mobile/";
        const string LOGIN_URL_PATH = "Login";
        const string PASSWORD_RESET_URL_PATH = "PasswordReset";
        const string CONTACT_US_URL_PATH = "ContactUs";

        HttpClient httpClient;
        public string HashR { get; private set; }

        public RestService()
        {
            httpClient = new HttpClient();
            // CLASSROOM_API_URL, where set, points the client at another portal (such as a test one).
            httpClient.BaseAddress = new Uri(Environment.GetEnvironmentVariable("CLASSROOM_API_URL") ?? BASE_URL);
            httpClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue(MEDIA_TYPE_JSON));
        }

        public async Task<LoginResponse> LoginAsync(LoginPayload loginPayload)
        {
            LoginResponse loginResponse = null;

            StringContent content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(loginPayload), Encoding.UTF8, MEDIA_TYPE_JSON);

            try
            {
                HttpResponseMessage response = await httpClient.PostAsync(LOGIN_URL_PATH, content);

                if (response.IsSuccessStatusCode)
                {
                    loginResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<LoginResponse>(await response.Content.ReadAsStringAsync());
                }
                else
                {
                    // Reason phrase "noaccount" reports an unknown email; any other failing status
                    // is treated as bad credentials. Both still return null.
                    if (response.ReasonPhrase == "noaccount")
                    {
                        MessagingCenter.Send<Application, bool>(Application.Current, "EmailNotExists", true);
                    }
                    else
                    {
                        MessagingCenter.Send<Application, bool>(Application.Current, "LoginInvalid", true);
                    }
                }
            }
            catch (Exception ex)
            {
                
            }

            // Null on every failure; a thrown exception, unlike a failing status, sends no
            // message.
            return loginResponse;
        }

        public async Task<string> LaunchMeetingSpacesAsync(string formJSON)
        {
            // Empty string
            string resultHtml = "";
            
            // Parsed outside the try, so malformed JSON, or JSON that isn't an object, throws to
            // the caller.
            JObject obj = JObject.Parse(formJSON);
            string usedUrl = "";
            // formAction is the target address: it is removed so it isn't posted, and an absolute
            // URL there overrides the base address.
            if (obj.ContainsKey("formAction"))
            {
                usedUrl = (string)obj["formAction"];
                obj.Remove("formAction");
            }

            
            StringContent content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(obj), Encoding.UTF8, MEDIA_TYPE_JSON);

            try
            {
                HttpResponseMessage response = await httpClient.PostAsync(usedUrl, content);

                if (response.IsSuccessStatusCode)
                {
                    resultHtml = await response.Content.ReadAsStringAsync();
                    
                }
            }
            catch (Exception ex)
            {
                
            }

            // Empty string on a failing status or caught exception, otherwise the raw body.
            return resultHtml;

        }
              

        public async Task<bool> PasswordResetAsync( string userName)
        {
            
            // An anonymous object makes the JSON key lowercase "username".
            StringContent content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject( new { username = userName }), Encoding.UTF8, MEDIA_TYPE_JSON);

            try
            {
                HttpResponseMessage response = await httpClient.PostAsync(PASSWORD_RESET_URL_PATH, content);

                if (response.IsSuccessStatusCode)
                {
                    // Body is read and discarded; any success status counts as accepted.
                    await response.Content.ReadAsStringAsync();
                    return true;

                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                return false;
            }

            
        }
    
        public async Task<bool> ContactUsAsync(ContactUsPayload contactUsPayload)
        {

            StringContent content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(contactUsPayload), Encoding.UTF8, MEDIA_TYPE_JSON);

            try
            {
                HttpResponseMessage response = await httpClient.PostAsync(CONTACT_US_URL_PATH, content);

                if (response.IsSuccessStatusCode)
                {
                    // A body of JSON null yields a null object; the NullReferenceException that
                    // follows is caught and returns false.
                    var contactUsResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<ContactUsResponse>(await response.Content.ReadAsStringAsync());
                    // Exact, case-sensitive match: "ok" or "OK" give false.
                    return contactUsResponse.Message == "Ok";
                }
                else
                {
                    return false;

                }
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        
    }
}
