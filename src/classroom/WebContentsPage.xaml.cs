/*
 * Hosts a web view that signs in through a single-sign-on endpoint, then builds a native tab bar
 * and popup menu from a JSON menu list that the loaded page exposes as a script variable.
 * OnNavigating runs before each load: it cancels URLs that carry an SSO marker and either opens
 * them in the external browser or reloads them through the SSO endpoint. OnNavigated runs after
 * each load: it builds the menus once, shows or hides the tab bar depending on the page, and
 * selects the tab that matches the current URL. Both handlers share programGuid, which is taken
 * from the first URL with a ProgramGUID query key and later added to home, tutor and fallback
 * URLs.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using classroom.Data;
using classroom.Models;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace classroom
{
    public partial class WebContentsPage : ContentPage
    {
        /// <summary>
        /// Entry page for sign-in and the target that SSO URLs are rewritten to. Using BASE_URL
        /// before its declaration is allowed because const values do not depend on declaration
        /// order.
        /// </summary>
        const string DEFAULT_SCHEME = BASE_URL + "LTISSOGet.aspx";
        const string BASE_URL = "https://portal.learning.example/";

        /// <summary>
        /// These four account pages always fill MenuUrls slots 0 to 3. The page's own menu items go
        /// in the slots after them.
        /// </summary>
        const string mySessions = BASE_URL + "account/Sessions.aspx";
        const string myFavoriteTutors = BASE_URL + "account/favorites.aspx";
        const string myLocker = BASE_URL + "account/locker.aspx";
        const string accountSettings = BASE_URL + "account/settings.aspx";

        const string QUERY_CONTEXT_ID = "context_id";
        const string QUERY_LIS_PERSON_NAME_FAMILY = "lis_person_name_family";
        const string QUERY_LIS_PERSON_NAME_GIVEN = "lis_person_name_given";
        const string QUERY_OAUTH_CONSUMER_KEY = "oauth_consumer_key";
        const string QUERY_OAUTH_NONCE = "oauth_nonce";
        const string QUERY_OAUTH_SIGNATURE = "oauth_signature";
        const string QUERY_OAUTH_TIMESTAMP = "oauth_timestamp";
        const string QUERY_ACTION = "action";
        const string QUERY_USER_ID = "user_id";
        const string QUERY_IS_PHONE = "isPhone";
        const string QUERY_PRESENCE_GROUP_ID = "presenceGroupId";
        const string QUERY_GRADE_LEVEL = "gradeLevel";
        const string QUERY_QUESTION = "question";
        const string QUERY_INTERFACE_ID = "interfaceId";
        const string QUERY_TOPIC_ID = "topicId";
        const string QUERY_SUBJECT_NAME_ID = "subjectNameId";
        const string QUERY_SUBJECT_TEXT = "subjectText";
        const string QUERY_FILENAME = "filename";
        /// <summary>
        /// Stays false until a load returns a non-null menu list, so each navigation before that
        /// tries again to read the menu.
        /// </summary>
        bool _navLoaded;

        /// <summary>
        /// Stays empty until a URL carries ProgramGUID. Both handlers only fill it while it is
        /// empty, so the first value found is kept.
        /// </summary>
        String programGuid = "";

        /// <summary>
        /// The query string is appended to the SSO entry page. The bridge action is registered
        /// before the first load so the page can call it.
        /// </summary>
        public WebContentsPage(String query)
        {
            InitializeComponent();

            BindingContext = new WebContentsViewModel();

            NavigationPage.SetHasNavigationBar(this, false);

            webView.RegisterAction(OpenMeetingSpacesExternal);

            // Set to Default View
            SetDefaultView(query);

            //Get Permissions
            PermissionManager.GetPermissions();

        }

        /// <summary>
        /// Loads the given URL directly instead of the SSO entry page. The setup is otherwise the
        /// same as the query constructor.
        /// </summary>
        public WebContentsPage(string url, bool isExternal)
        {
            InitializeComponent();

            BindingContext = new WebContentsViewModel();

            NavigationPage.SetHasNavigationBar(this, false);

            webView.RegisterAction(OpenMeetingSpacesExternal);

            // Set to Default View for external url
            webView.Source = url;

            //Get Permissions
            PermissionManager.GetPermissions();
        }



        public async void OnNavigated(object sender, WebNavigatedEventArgs e)
        {
            var wvm = (WebContentsViewModel)BindingContext;


            if (!_navLoaded)
            {

                string navMenuJson = await webView.EvaluateJavaScriptAsync("navMenuItems");

                await webView.EvaluateJavaScriptAsync("GLOBAL.isMobileApp");

                // Both constructors and this class assign plain strings to Source, and these
                // convert to UrlWebViewSource, so the cast holds.
                var uri = new Uri(((UrlWebViewSource)webView.Source).Url);

                NameValueCollection queryString = HttpUtility.ParseQueryString(uri.Query);



                // The Any check matches the key "ProgramGUID" with exact case, so a key spelled
                // "ProgramGuid" is not captured here.
                if (string.IsNullOrEmpty(programGuid) && queryString.HasKeys())
                {
                    if (queryString.AllKeys.Any(k => k == "ProgramGUID"))
                    {
                        programGuid = queryString["ProgramGUID"];
                    }
                }


                // A null result means the page has no menu list yet. _navLoaded then stays false
                // and the next navigation tries again.
                if (navMenuJson != null)
                {
                    List<NavMenuItem> items = JsonConvert.DeserializeObject<List<NavMenuItem>>(navMenuJson);

                    int numItems = items.Count;

                    // Four slots for the fixed account pages plus one per item. With 6 items,
                    // MenuUrls has 10 slots: 0 to 3 fixed and 4 to 9 for the items.
                    wvm.MenuUrls = new String[numItems + 4];

                    wvm.MenuUrls[0] = mySessions;
                    wvm.MenuUrls[1] = myFavoriteTutors;
                    wvm.MenuUrls[2] = myLocker;
                    wvm.MenuUrls[3] = accountSettings;



                    // Only the first four items become tabs 1 to 4, and tab 5 is always "more".
                    // With 2 items, tabs 1, 2 and 5 are added and tabs 3 and 4 are not.
                    for (var i = 0; i < Math.Min(4, numItems); i++)
                    {
                        AddTabButtonToNavBar(wvm, items[i].Id, i + 1, items[i].Url);
                    }

                    AddTabButtonToNavBar(wvm, "more", 5, "");



                    // Every item also goes in the popup menu at index i + 5, which writes MenuUrls
                    // slot i + 4, just after the fixed pages.
                    for (var i = 0; i < numItems; i++)
                    {
                        AddMenuButtonToPopupNav(wvm, items[i].Id, i + 5, items[i].Url, items[i].Text);
                    }

                    // The empty URL leaves MenuUrls untouched for index 999. The button uses
                    // LogoutCommandParameter instead of an indexed parameter.
                    AddMenuButtonToPopupNav(wvm, "logout", 999, "", "Log Out");


                    // Loading the first tab raises OnNavigated again. Because _navLoaded is set
                    // right after, that second call takes the else branch.
                    webView.Source = wvm.TabUrls[0];
                    wvm.ChangeTabs(1);
                    _navLoaded = true;
                }


            }
            else
            {
                // Once the menus exist, a blank page is replaced by the portal home page for the
                // captured program.
                if (e.Url == "about:blank")
                {
                    webView.Source = BASE_URL + "Default.aspx?ProgramGuid=" + programGuid;
                }
            }

            // Classroom pages get the whole screen. All other pages keep a 50-unit bottom margin
            // so the tab bar does not cover them.
            if (e.Url.ToLower().Contains("/classroom/html5/") || e.Url.ToLower().Contains("classroom.learning.example"))
            {
                wvm.TabBarIsVisible = false;
                wvm.WebViewMargin = new Thickness(0);
            }
            else
            {
                wvm.TabBarIsVisible = true;
                wvm.WebViewMargin = new Thickness(0, 0, 0, 50);
            }

            var webSource = new Uri(((UrlWebViewSource)webView.Source).Url);


            // Drops the query and fragment so URLs match by path. For example,
            // ".../account/locker.aspx?x=1" becomes ".../account/locker.aspx". The URL comes from
            // Source, not from e.Url.
            var webBaseUrl = webSource.Scheme + "://" + webSource.Host + webSource.LocalPath;

            wvm.ChangeTabByUrl(webBaseUrl);
            activityIndicator.IsRunning = false;
        }

        /// <summary>
        /// tabIndex is 1-based: it fills slot tabIndex - 1 of TabIconSources and TabUrls. It also
        /// picks the view-model properties to bind, so tab 3 binds Tab3Bg and Tab3CommandParameter.
        /// </summary>
        void AddTabButtonToNavBar(WebContentsViewModel wvm, string itemId, int tabIndex, string tabUrl)
        {
            var commandParameterName = "Tab" + tabIndex + "CommandParameter";
            var propNameTabBg = "Tab" + tabIndex + "Bg";

            wvm.TabIconSources[tabIndex - 1] = wvm.MapTabIdToIconSources(itemId);

            // An empty URL, as for "more", leaves the tab's URL slot as the view model already
            // holds it.
            if (!string.IsNullOrEmpty(tabUrl))
            {
                if (itemId == "home" || itemId == "gettutor")
                {
                    tabUrl = tabUrl + "?ProgramGUID=" + programGuid;
                }

                wvm.TabUrls[tabIndex - 1] = tabUrl;
            }

            var tb = new TabButton(itemId);

            tb.SetBinding(ImageButton.CommandProperty, new Binding("TabSelectCommand"));
            tb.SetBinding(ImageButton.SourceProperty, new Binding(propNameTabBg, BindingMode.TwoWay));
            tb.SetBinding(ImageButton.CommandParameterProperty, new Binding(commandParameterName));

            tb.BindingContext = wvm;
            tabButtonContainer.Children.Add(tb);
        }

        /// <summary>
        /// menuIndex picks both the MenuUrls slot (menuIndex - 1) and the command parameter. For
        /// example, index 7 uses slot 6 and Tab7CommandParameter.
        /// </summary>
        void AddMenuButtonToPopupNav(WebContentsViewModel wvm, string itemId, int menuIndex, string tabUrl, string labelText)
        {
            var commandParameterName = "Tab" + menuIndex + "CommandParameter";

            var iconSource = wvm.MapMenuItemIDToIconSources(itemId);

            // A slot that is already filled keeps its URL, so the fixed account pages in slots 0
            // to 3 cannot be overwritten here.
            if (!string.IsNullOrEmpty(tabUrl) && string.IsNullOrEmpty(wvm.MenuUrls[menuIndex - 1]))
            {
                if (itemId == "home" || itemId == "gettutor")
                {
                    tabUrl = tabUrl + "?ProgramGUID=" + programGuid;
                }

                wvm.MenuUrls[menuIndex - 1] = tabUrl;
            }

            var menuVM = new MenuButtonViewModel();

            var mb = new MenuButton();
            mb.BindingContext = menuVM;

            if (itemId == "logout")
            {
                // The label is wrapped in an HTML span. Logout gets dark default text on a light
                // background; other items get white text on grey.
                labelText = "<span style=\"font-size: 16px; font-family: sans-serif\" >" + labelText + "</span>";

                menuVM.BackgroundColor = Color.FromHex("#EFF0F4");
                menuVM.BorderColor = Color.FromHex("#333333");
                menuVM.TextColor = Color.Default;

                commandParameterName = "LogoutCommandParameter";

            }
            else
            {
                labelText = "<span style=\"color: white; font-size: 16px; font-family: sans-serif\" >" + labelText + "</span>";

                menuVM.BackgroundColor = Color.FromHex("#9E9E9E");
                menuVM.TextColor = Color.White;
                menuVM.BorderColor = Color.Default;
            }

            if (!string.IsNullOrEmpty(iconSource))
            {
                menuVM.IconSource = iconSource;
            }

            menuVM.LabelText = labelText;

            var tgr = new TapGestureRecognizer();
            // Tap bindings point at the page view model through an explicit source, because the
            // button's own BindingContext is its MenuButtonViewModel.
            tgr.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("MenuSelectCommand", source: wvm));
            tgr.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(commandParameterName, source: wvm));

            mb.GestureRecognizers.Add(tgr);

            menuButtonContainer.Children.Add(mb);
        }


        public async void OnNavigating(object sender, WebNavigatingEventArgs e)
        {
            String urlPath = e.Url;

            // Every navigation passes through here first, including the loads this page starts
            // itself. The same ProgramGUID capture rule as in OnNavigated applies.
            var uri = new Uri(urlPath);

            NameValueCollection queryString = HttpUtility.ParseQueryString(uri.Query);

            if (string.IsNullOrEmpty(programGuid) && queryString.HasKeys())
            {
                if (queryString.AllKeys.Any(k => k == "ProgramGUID"))
                {
                    programGuid = queryString["ProgramGUID"];
                }
            }

            activityIndicator.IsRunning = true;

            var classroomSso = "ClassroomSso";
            var classroomSsoLaunchLti = "ClassroomSsoLaunchLti";
            var CLASSROOM_URL_PATH = "/Classroom/";

            // Check the longer marker first, because "ClassroomSsoLaunchLti" also contains
            // "ClassroomSso". Class launches are cancelled here and opened in the external
            // browser. The marker is rewritten in whatever letter case it is matched.
            if (urlPath.ToLower().Contains(classroomSsoLaunchLti.ToLower()))
            {
                e.Cancel = true;
                // The marker has no regex special characters, so it is matched literally in any
                // case. For example, ".../ClassroomSsoLaunchLti?a=1" becomes ".../launch/lti?a=1".
                string lti_url = Regex.Replace(urlPath, classroomSsoLaunchLti, "launch/lti", RegexOptions.IgnoreCase);
                OpenClassroomInBrowserAsync(lti_url);
                activityIndicator.IsRunning = false;
            }
            else if (urlPath.ToLower().Contains(classroomSso.ToLower()))
            {
                e.Cancel = true;

                // Converting the parsed collection to a string gives a URL-encoded query without a
                // leading "?", such as "a=1&b=2". An empty query becomes just "?", which loads the
                // entry page with no parameters.
                string newUrlString = queryString.ToString();

                if (newUrlString.Length == 0 || newUrlString[0] != '?')
                {
                    newUrlString = "?" + newUrlString;
                }


                String url = DEFAULT_SCHEME + newUrlString;

                webView.Source = url;
                activityIndicator.IsRunning = false;

            }
            else if (urlPath.ToLower().Contains(CLASSROOM_URL_PATH.ToLower()))
            {
                // Classroom pages load normally. Only the spinner is stopped here.
                activityIndicator.IsRunning = false;
            }

        }


        /// <summary>
        /// Returns true when the web view has history to go back through. False tells the caller to
        /// handle the back action itself.
        /// </summary>
        public bool NavigateBack()
        {
            if (webView.CanGoBack)
            {
                webView.GoBack();
                return true;
            }

            return false;
        }

        /// <summary>
        /// The meeting-spaces page hands its form over the web view bridge; the form is posted
        /// here and the page that comes back opens outside the app.
        /// </summary>
        async void OpenMeetingSpacesExternal(string formJSON)
        {
            // The returned HTML is percent-escaped into a data URI so the external browser can
            // render it without a server URL.
            string html = await App.repository.LaunchMeetingSpacesAsync(formJSON);
            App.OpenInExternalBrowser("data:text/html," + Uri.EscapeDataString(html));
        }


        /// <summary>
        /// Runs without being awaited by its caller, so the navigation handler continues while the
        /// browser opens.
        /// </summary>
        async void OpenClassroomInBrowserAsync(string uri)
        {
            await Browser.OpenAsync(uri, BrowserLaunchMode.External);
        }

        void SetDefaultView(string query)
        {
            // The query is appended as given, without encoding.
            webView.Source = DEFAULT_SCHEME + "?" + query;
        }

        /// <summary>
        /// Builds a query string from the properties of loginResponse.parameters, sorted by name,
        /// with lowercased names and URL-encoded values. For example, UserId="a b" and Action="x"
        /// give "action=x&amp;userid=a+b". Each property value must be a string, because any other
        /// type makes the cast throw.
        /// </summary>
        string makeClassroomSSOQuery(LoginResponse loginResponse)
        {
            var sb = new StringBuilder();
            var tuples = loginResponse.parameters.GetType().GetProperties()
                .OrderBy(p => p.Name)
                .Select(pi => new Tuple<string, object>(pi.Name, pi.GetGetMethod().Invoke(loginResponse.parameters, null)))
                .ToArray();

            for (int i = 0; i < tuples.Length; i++)
            {
                string q = tuples[i].Item1.ToLower() + "=" + HttpUtility.UrlEncode((string)tuples[i].Item2);
                // The "&" goes between pairs only, so the string has no trailing separator.
                if (i < tuples.Length - 1)
                {
                    q += "&";
                }

                sb.Append(q);
            }

            return sb.ToString();
        }
    }
}
