/*
 * Backs the login screen. It holds the entered credentials and runs a login through the app
 * repository. On success it replaces or extends navigation with a WebContentsPage whose query
 * string is built from the response parameters. The auto-login flag lives in Preferences, while
 * the saved ID and password live in SecureStorage: the constructor preloads them, LoginCommand
 * saves them, and turning AutoLogin off deletes them. Four MessagingCenter messages drive the
 * alert text and colors, and all four toggle the same visibility flag.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using System.Web;
using System.Text;

namespace classroom
{
    public class LoginViewModel : INotifyPropertyChanged
    {
        #region constants

        /// <summary>
        /// Preference key for the auto-login flag; KEY_ID and KEY_PASSWORD are the SecureStorage
        /// keys for the saved credentials.
        /// </summary>
        const string KEY_AUTO_LOGIN = "key_auto_login";
        const string KEY_ID = "key_ID";
        const string KEY_PASSWORD = "key_PASSWORD";

        const string QUERY_CONTEXT_ID = "context_id";
        const string QUERY_LIS_PERSON_NAME_FAMILY = "lis_person_name_family";
        const string QUERY_LIS_PERSON_NAME_GIVEN = "lis_person_name_given";
        const string QUERY_OAUTH_CONSUMER_KEY = "oauth_consumer_key";
        const string QUERY_OAUTH_NONCE = "oauth_nonce";
        const string QUERY_OAUTH_SIGNATURE = "oauth_signature";
        const string QUERY_OAUTH_TIMESTAMP = "oauth_timestamp";
        const string QUERY_USER_ID = "user_id";

        #endregion

        #region fields
        bool autoLogin;
        bool loading;
        string id;
        string password;
        bool isShowPasswordRecoveryAlert;
        Color alertBackgroundColor;
        Color alertBorderColor;
        Color alertTextColor;
        string alertTextBold;
        string alertTextNormal;
        #endregion

        #region events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region properties and commands

        /// <summary>
        /// Reads and writes Preferences on every access, so the value survives restarts. Switching
        /// it off also deletes both stored credentials, so a later DoAutoLogin finds empty values
        /// and does nothing.
        /// </summary>
        public bool AutoLogin
        {
            get { 
                return Preferences.Get(KEY_AUTO_LOGIN, false);
            }
            set { 
                autoLogin = value;
                Preferences.Set(KEY_AUTO_LOGIN, value);
                if (!value)
                {
                    SecureStorage.Remove(KEY_ID);
                    SecureStorage.Remove(KEY_PASSWORD);
                }
                OnPropertyChanged();
            }
        }

        public string ID {
            get { return id; } 
            set {
                id = value;
                OnPropertyChanged();
            } 
        }

        public bool IsLoading 
        {
            get { return loading; } 
            set {
                loading = value;
                OnPropertyChanged();
            } 
        }

        /// <summary>
        /// Visibility flag shared by every alert that the message handlers in the constructor
        /// raise, not only the password-recovery one.
        /// </summary>
        public bool IsShowPasswordRecoveryAlert {
            get { return isShowPasswordRecoveryAlert; } 
            set {
                isShowPasswordRecoveryAlert = value;
                OnPropertyChanged();
            } 
        }

        /// <summary>
        /// Assigned once in the constructor and getter-only, so the command a view binds to never
        /// changes.
        /// </summary>
        public System.Windows.Input.ICommand LoginCommand { get; } 

        public string Password 
        {
            get { return password; } 
            set {
                password = value;
                OnPropertyChanged();
            } 
        }

        public System.Windows.Input.ICommand PasswordRecoverCommand { get; }

        public System.Windows.Input.ICommand TutorialCommand { get; }

        public Color AlertBackgroundColor {
            get { return alertBackgroundColor; } 
            set {
                alertBackgroundColor = value;
                OnPropertyChanged();
            } 
        }

        public Color AlertBorderColor {
            get { return alertBorderColor; } 
            set {
                alertBorderColor = value;
                OnPropertyChanged();
            } 
        }

        public Color AlertTextColor {
            get { return alertTextColor; } 
            set {
                alertTextColor = value;
                OnPropertyChanged();
            } 
        }

        public string AlertTextBold {
            get { return alertTextBold; } 
            set {
                alertTextBold = value;
                OnPropertyChanged();
            } 
        }

        public string AlertTextNormal {
            get { return alertTextNormal; } 
            set {
                alertTextNormal = value;
                OnPropertyChanged();
            } 
        }

        #endregion

        #region method

        public LoginViewModel()
        {
            // Pushes without animation; the login page stays underneath on the stack.
            PasswordRecoverCommand = new Command(async () => {
                await Application.Current.MainPage.Navigation.PushAsync(new PasswordRecoverPage(), false);
            });

            // The busy state covers only the repository call. A null response counts as failure
            // and leaves the user on this page with nothing stored.
            LoginCommand = new Command(async () => {
                IsLoading = true;

                var loginResponse = await App.repository.LoginAsync(new Data.LoginPayload(ID, Password));

                IsLoading = false;
                
                if (loginResponse != null)
                {
                    // Credentials are saved only after a successful login and only while AutoLogin
                    // is on.
                    if (AutoLogin == true && loginResponse != null)
                    {
                        await SecureStorage.SetAsync(KEY_ID, id);
                        await SecureStorage.SetAsync(KEY_PASSWORD, password);
                    }

                    // Replaces the root page instead of pushing, so the login page leaves the
                    // navigation stack entirely.
                    Application.Current.MainPage = new NavigationPage(new WebContentsPage(makeQuery(loginResponse)));
                }
            }); 

            TutorialCommand = new Command(async () => {
                await Application.Current.MainPage.Navigation.PushAsync(new Turorial.TutorialPage(), false);
            });

            // Preloads saved credentials into the backing fields. .Result blocks until
            // SecureStorage answers, and a missing entry becomes an empty string. The fields are
            // set directly, so no PropertyChanged is raised here.
            if (AutoLogin == true)
            {
                id = SecureStorage.GetAsync(KEY_ID).Result ?? "";
                password = SecureStorage.GetAsync(KEY_PASSWORD).Result ?? "";
            }

            // Each handler sets text and colors first and the visibility flag last, so the content
            // is already in place when arg shows the alert; an arg of false hides it.
            MessagingCenter.Subscribe<Application, bool>(Application.Current, "RecoveryResult", (sender, arg) =>
            {
                AlertTextBold = "Thanks!";
                AlertTextNormal = "  You'll receive a password-recovery email shortly.";

                AlertBackgroundColor = Color.FromHex("#DFF0D8");
                AlertBorderColor = Color.FromHex("#D6E9C6");
                AlertTextColor = Color.FromHex("#3C763D");
                
                IsShowPasswordRecoveryAlert = arg;
            });

            MessagingCenter.Subscribe<Application, bool>(Application.Current, "ContactUsSubmitted", (sender, arg) =>
            {
                AlertTextBold = "Thanks for contacting us!";
                AlertTextNormal = "  A Brightpath team member will reach out shortly.";

                // Same palette as the recovery message; the two failure messages below share a
                // second palette.
                AlertBackgroundColor = Color.FromHex("#DFF0D8");
                AlertBorderColor = Color.FromHex("#D6E9C6");
                AlertTextColor = Color.FromHex("#3C763D");

                IsShowPasswordRecoveryAlert = arg;
            });

            MessagingCenter.Subscribe<Application, bool>(Application.Current, "LoginInvalid", (sender, arg) =>
            {
                AlertTextBold = "Please try again.";
                AlertTextNormal = "  Invalid account information.";

                AlertBackgroundColor = Color.FromHex("#F0D8D8");
                AlertBorderColor = Color.FromHex("#e8a2a2");
                AlertTextColor = Color.FromHex("#674243");

                IsShowPasswordRecoveryAlert = arg;
            });

            MessagingCenter.Subscribe<Application, bool>(Application.Current, "EmailNotExists", (sender, arg) =>
            {
                AlertTextBold = "";
                AlertTextNormal = "We're sorry, the email address that you have entered does not exist in our system.";

                AlertBackgroundColor = Color.FromHex("#F0D8D8");
                AlertBorderColor = Color.FromHex("#e8a2a2");
                AlertTextColor = Color.FromHex("#674243");

                IsShowPasswordRecoveryAlert = arg;
            });
        }

        /// <summary>
        /// Logs in with stored credentials only when both are non-empty. Unlike LoginCommand, it
        /// pushes the web page onto the current stack instead of replacing MainPage. Being async
        /// void, it cannot be awaited by callers.
        /// </summary>
        public async void DoAutoLogin()
        {
            string userName = await SecureStorage.GetAsync(KEY_ID);
            string password = await SecureStorage.GetAsync(KEY_PASSWORD);

            if (!String.IsNullOrEmpty(userName) && !String.IsNullOrEmpty(password))
            {
                IsLoading = true;
                var loginResponse = await App.repository.LoginAsync(new Data.LoginPayload(userName,password));
                IsLoading = false;
                if (loginResponse != null)
                {
                    await Application.Current.MainPage.Navigation.PushAsync(new WebContentsPage(makeQuery(loginResponse)), false);
                }
            }
        }

        /// <summary>
        /// Opens the ltissogeturlencoded value directly in a WebContentsPage, passing true as the
        /// second argument. If that key is missing, it returns without navigating.
        /// </summary>
        public async void DoExternalLogin(JObject ltiParams)
        {
            JToken ltissogeturlencoded = ltiParams["ltissogeturlencoded"];
            if (ltissogeturlencoded == null)
                return;
            await Application.Current.MainPage.Navigation.PushAsync(new WebContentsPage(ltissogeturlencoded.ToString(), true), false);
        }

        /// <summary>
        /// Builds a URL query from the public properties of loginResponse.parameters through
        /// reflection: it sorts them by their original names, skips null values, lowercases the
        /// names and URL-encodes the values. Each non-null value must be a string, because it is
        /// cast before encoding. Example: Context_Id "c1" and User_Id "a b" give
        /// context_id=c1&amp;user_id=a+b.
        /// </summary>
        private string makeQuery(Data.LoginResponse loginResponse)
        {
            // order by "key" name
            var keyValues =
                from p in loginResponse.parameters.GetType().GetProperties().OrderBy(p => p.Name)
                select new { Name = p.Name, Value = p.GetGetMethod().Invoke(loginResponse.parameters, new object[] { }) };

            var properties = keyValues.ToArray();

            StringBuilder stringBuilder = new StringBuilder();
            for (int i = 0; i < properties.Length; i++)
            {
                if (properties[i].Value == null)
                {
                    continue;
                }

                string str = properties[i].Name.ToLower() + "=" + HttpUtility.UrlEncode((string)properties[i].Value);
                if (i < properties.Length - 1)
                {
                    str += "&";
                }

                stringBuilder.Append(str);
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Encodes the same way as makeQuery, but over a JObject's properties sorted by name. It
        /// drops exp, sub and ext_url, matching them case-insensitively through ToLower. Values go
        /// through JToken's explicit string cast, so each must be a string-convertible token.
        /// </summary>
        private string makeQueryFromExternalParams(JObject externalParams)
        {
            JProperty[] properties = externalParams.Properties().OrderBy(p => p.Name).ToArray();
            StringBuilder stringBuilder = new StringBuilder();
            for (var i = 0; i < properties.Length; i++)
            {
                if (properties[i].Name.ToLower() == "exp" ||
                    properties[i].Name.ToLower() == "sub" ||
                    properties[i].Name.ToLower() == "ext_url") continue;

                string str = properties[i].Name.ToLower() + "=" + HttpUtility.UrlEncode((string)properties[i].Value);
                if (i < properties.Length - 1)
                {
                    str += "&";
                }

                stringBuilder.Append(str);
            }

            return stringBuilder.ToString();
        }

        #endregion

        #region implement of interfaces

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so the setters call this with no
        /// argument.
        /// </summary>
        void OnPropertyChanged([CallerMemberName] string name = "") => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        #endregion
    }
}
