/*
 * Sets up a single navigation stack rooted at the login page and a shared static repository, then
 * handles deep links that carry a signed token. A link, whether raised by the platform or passed
 * as a string through OnAppLinkReceived, has its query searched for a token parameter. The token
 * is verified against JWT_KEY, and its claims go to the login page's view model, so the
 * constructor must have created that page first.
 */
using System;
using System.Linq;
using JWT;
using JWT.Algorithms;
using JWT.Exceptions;
using JWT.Serializers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using classroom.Data;
using System.Web;

namespace classroom
{
    public partial class App : Application
    {
        /// <summary>
        /// Shared secret for checking the HMAC signature of incoming link tokens; the token issuer
        /// must sign with this same value for verification to pass.
        /// </summary>
        public const string JWT_KEY = "YOUR_JWT_KEY";
        /// <summary>
        /// Kept so that link handling can reach the view model of the page at the root of the
        /// navigation stack.
        /// </summary>
        private LoginPage _loginPage = null;
        public static ClassRoomRepository repository { get; set; }
        
        public App()
        {
            InitializeComponent();
            repository = new ClassRoomRepository(new RestService());
            _loginPage = new LoginPage();
            MainPage = new NavigationPage(_loginPage);
        }

		protected override void OnStart()
		{
		}

		protected override void OnSleep()
		{
		}

		protected override void OnResume()
		{
		}

        protected override void OnAppLinkRequestReceived(Uri uri)
        {
            base.OnAppLinkRequestReceived(uri);
            var query = HttpUtility.ParseQueryString(uri.Query);
            // A link with no token parameter is ignored without logging anything.
            if (query.HasKeys() && query.AllKeys.Any(k => k == "token"))
            {
                try
                {
                    string token = query["token"];
                    IJsonSerializer serializer = new JsonNetSerializer();
                    IDateTimeProvider provider = new UtcDateTimeProvider();
                    IJwtValidator validator = new JwtValidator(serializer, provider);
                    IBase64UrlEncoder urlEncoder = new JwtBase64UrlEncoder();
                    IJwtAlgorithm algorithm = new HMACSHA256Algorithm(); // symmetric

                    IJwtDecoder decoder = new JwtDecoder(serializer, validator, urlEncoder, algorithm);
                    // With verify set to true, the decoder checks the signature with JWT_KEY and,
                    // through the validator and the UTC clock, time claims such as exp. Failures
                    // surface as the exceptions caught below; any other exception type propagates
                    // to the caller.
                    var json = decoder.Decode(token, JWT_KEY, verify: true);
                    var jobj = JObject.Parse(json);
                    (_loginPage.BindingContext as LoginViewModel).DoExternalLogin(jobj);
                }
                catch (TokenExpiredException)
                {
                    Console.WriteLine("Token has expired");
                }
                catch (SignatureVerificationException)
                {
                    Console.WriteLine("Token has invalid signature");
                }
                catch (Exception e) when (e is ArgumentException || e is FormatException || e is JsonException)
                {
                    Console.WriteLine("Token is malformed");
                }
            }
        }

        /// <summary>
        /// Entry point for platform code that receives the link as a raw string. The Uri
        /// constructor throws on a relative or malformed string before any token handling begins.
        /// </summary>
        public void OnAppLinkReceived(string data)
        {
            OnAppLinkRequestReceived(new Uri(data));
        }

        public static async void OpenInExternalBrowser(string url)
        {
            await Xamarin.Essentials.Browser.OpenAsync(url, Xamarin.Essentials.BrowserLaunchMode.External);
        }
    }
}
