/*
 * Holds bindable state for a view that shows WebSource beside a five-slot tab bar and a menu of up
 * to twenty-one entries. Each icon and label is a string property that raises PropertyChanged when
 * set. Tab and menu taps arrive as numeric strings through TabSelectCommand and MenuSelectCommand.
 * A valid number is looked up in TabUrls or MenuUrls, the URL goes to WebSource, and each tab is
 * then set to either its chosen or its grey icon from TabIconSources. When the fifth tab's URL
 * slot is empty, that tab flips MenuToggle instead, and ChangeTabByUrl lets a caller highlight the
 * tab whose URL matches an address. The caller must fill the public arrays, for which the two Map
 * methods turn an item id into icon file names, before any command fires.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using System.Windows.Input;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace classroom
{
    /// <summary>
    /// Every setter in this class stores the value and raises PropertyChanged even when the new
    /// value equals the old one, so bindings refresh on each assignment.
    /// </summary>
    public class WebContentsViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The setters pass nameof explicitly, so CallerMemberName only matters if a caller omits
        /// the argument, in which case the calling member's name is used.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string name = "")
        {
            // The null-conditional call makes raising safe with no subscribers, and handlers run
            // synchronously before the setter returns.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Both commands are created once in the constructor and exposed through getter-only
        /// properties, so bindings always see the same instances.
        /// </summary>
        ICommand tabSelectCommand;
        ICommand menuSelectCommand;
        /// <summary>
        /// Written only through WebSource: by the tab path when a slot's URL is non-empty, and by
        /// the menu path unconditionally.
        /// </summary>
        string webSource;
        /// <summary>
        /// Set to false by every tab except the toggle case and by every numeric menu selection;
        /// only the fifth tab with an empty URL slot flips it to true.
        /// </summary>
        bool menuToggle;

        //tab Icon
        string tab1Bg;
        /// <summary>
        /// The five tab icon fields hold image file names written by ChangeTabs, by the fifth-tab
        /// toggle in ChangeWebSource and by OnMenuSelectCommand.
        /// </summary>
        string tab2Bg;
        string tab3Bg;
        string tab4Bg;
        string tab5Bg;


        //menu icons

        string menu1Bg;
        /// <summary>
        /// The menu icon and label fields are never written by this class itself; they change only
        /// when something outside assigns the matching property.
        /// </summary>
        string menu2Bg;
        string menu3Bg;
        string menu4Bg;
        string menu5Bg;
        string menu6Bg;
        string menu7Bg;
        string menu8Bg;
        string menu9Bg;
        string menu10Bg;
        string menu11Bg;
        string menu12Bg;
        string menu13Bg;
        string menu14Bg;
        string menu15Bg;
        string menu16Bg;
        string menu17Bg;
        string menu18Bg;
        string menu19Bg;
        string menu20Bg;
        string menu21Bg;

        //menu Labels

        string menu1Label;
        string menu2Label;
        string menu3Label;
        string menu4Label;
        string menu5Label;
        string menu6Label;
        string menu7Label;
        string menu8Label;
        string menu9Label;
        string menu10Label;
        string menu11Label;
        string menu12Label;
        string menu13Label;
        string menu14Label;
        string menu15Label;
        string menu16Label;
        string menu17Label;
        string menu18Label;
        string menu19Label;
        string menu20Label;
        string menu21Label;



        /// <summary>
        /// The bound parameter is expected to be a numeric string such as Tab1CommandParameter;
        /// anything that does not parse as an integer is ignored.
        /// </summary>
        public ICommand TabSelectCommand
        {
            get
            {
                return tabSelectCommand;
            }
        }

        /// <summary>
        /// Numeric parameters select a MenuUrls slot, and the exact string "Logout" returns the app
        /// to a fresh login page.
        /// </summary>
        public ICommand MenuSelectCommand
        {
            get
            {
                return menuSelectCommand;
            }
        }

        /// <summary>
        /// Assigning the same URL again still raises PropertyChanged, because the setter does not
        /// compare values.
        /// </summary>
        public string WebSource
        {
            set
            {
                webSource = value;
                OnPropertyChanged(nameof(WebSource));
            }
            get
            {
                return webSource;
            }
        }

        public bool MenuToggle
        {
            set
            {
                menuToggle = value;
                OnPropertyChanged(nameof(MenuToggle));
            }
            get
            {
                return menuToggle;
            }
        }

        /// <summary>
        /// Tab1Bg through Tab5Bg share this pattern: store the file name, then notify, so the bound
        /// image updates right after ChangeTabs assigns it.
        /// </summary>
        public string Tab1Bg
        {
            set
            {
                tab1Bg = value; OnPropertyChanged(nameof(Tab1Bg));
            }
            get
            {
                return tab1Bg;
            }
        }

        public string Tab2Bg
        {
            set
            {
                tab2Bg = value; OnPropertyChanged(nameof(Tab2Bg));
            }
            get
            {
                return tab2Bg;
            }
        }

        public string Tab3Bg
        {
            set
            {
                tab3Bg = value; OnPropertyChanged(nameof(Tab3Bg));
            }
            get
            {
                return tab3Bg;
            }
        }

        public string Tab4Bg
        {
            set
            {
                tab4Bg = value; OnPropertyChanged(nameof(Tab4Bg));
            }
            get
            {
                return tab4Bg;
            }
        }

        public string Tab5Bg
        {
            set
            {
                tab5Bg = value; OnPropertyChanged(nameof(Tab5Bg));
            }
            get
            {
                return tab5Bg;
            }
        }

        /// <summary>
        /// Menu1Bg through Menu21Bg and the matching Label properties share this store-then-notify
        /// pattern and keep no link to MenuIconSources or MenuItemLabels.
        /// </summary>
        public string Menu1Bg
        {
            set
            {
                menu1Bg = value; OnPropertyChanged(nameof(Menu1Bg));
            }
            get
            {
                return menu1Bg;
            }
        }

        public string Menu2Bg
        {
            set
            {
                menu2Bg = value; OnPropertyChanged(nameof(Menu2Bg));
            }
            get
            {
                return menu2Bg;
            }
        }

        public string Menu3Bg
        {
            set
            {
                menu3Bg = value; OnPropertyChanged(nameof(Menu3Bg));
            }
            get
            {
                return menu3Bg;
            }
        }

        public string Menu4Bg
        {
            set
            {
                menu4Bg = value; OnPropertyChanged(nameof(Menu4Bg));
            }
            get
            {
                return menu4Bg;
            }
        }

        public string Menu5Bg
        {
            set
            {
                menu5Bg = value; OnPropertyChanged(nameof(Menu5Bg));
            }
            get
            {
                return menu5Bg;
            }
        }

        public string Menu6Bg
        {
            set
            {
                menu6Bg = value; OnPropertyChanged(nameof(Menu6Bg));
            }
            get
            {
                return menu6Bg;
            }
        }

        public string Menu7Bg
        {
            set
            {
                menu7Bg = value; OnPropertyChanged(nameof(Menu7Bg));
            }
            get
            {
                return menu7Bg;
            }
        }

        public string Menu8Bg
        {
            set
            {
                menu8Bg = value; OnPropertyChanged(nameof(Menu8Bg));
            }
            get
            {
                return menu8Bg;
            }
        }

        public string Menu9Bg
        {
            set
            {
                menu9Bg = value; OnPropertyChanged(nameof(Menu9Bg));
            }
            get
            {
                return menu9Bg;
            }
        }

        public string Menu10Bg
        {
            set
            {
                menu10Bg = value; OnPropertyChanged(nameof(Menu10Bg));
            }
            get
            {
                return menu10Bg;
            }
        }

        public string Menu11Bg
        {
            set
            {
                menu11Bg = value; OnPropertyChanged(nameof(Menu11Bg));
            }
            get
            {
                return menu11Bg;
            }
        }

        public string Menu12Bg
        {
            set
            {
                menu12Bg = value; OnPropertyChanged(nameof(Menu12Bg));
            }
            get
            {
                return menu12Bg;
            }
        }

        public string Menu13Bg
        {
            set
            {
                menu13Bg = value; OnPropertyChanged(nameof(Menu13Bg));
            }
            get
            {
                return menu13Bg;
            }
        }

        public string Menu14Bg
        {
            set
            {
                menu14Bg = value; OnPropertyChanged(nameof(Menu14Bg));
            }
            get
            {
                return menu14Bg;
            }
        }

        public string Menu15Bg
        {
            set
            {
                menu15Bg = value; OnPropertyChanged(nameof(Menu15Bg));
            }
            get
            {
                return menu15Bg;
            }
        }

        public string Menu16Bg
        {
            set
            {
                menu16Bg = value; OnPropertyChanged(nameof(Menu16Bg));
            }
            get
            {
                return menu16Bg;
            }
        }

        public string Menu17Bg
        {
            set
            {
                menu17Bg = value; OnPropertyChanged(nameof(Menu17Bg));
            }
            get
            {
                return menu17Bg;
            }
        }

        public string Menu18Bg
        {
            set
            {
                menu18Bg = value; OnPropertyChanged(nameof(Menu18Bg));
            }
            get
            {
                return menu18Bg;
            }
        }

        public string Menu19Bg
        {
            set
            {
                menu19Bg = value; OnPropertyChanged(nameof(Menu19Bg));
            }
            get
            {
                return menu19Bg;
            }
        }

        public string Menu20Bg
        {
            set
            {
                menu20Bg = value; OnPropertyChanged(nameof(Menu20Bg));
            }
            get
            {
                return menu20Bg;
            }
        }

        public string Menu21Bg
        {
            set
            {
                menu21Bg = value; OnPropertyChanged(nameof(Menu21Bg));
            }
            get
            {
                return menu21Bg;
            }

        }
        public string Menu1Label
        {
            set
            {
                menu1Label = value; OnPropertyChanged(nameof(Menu1Label));
            }
            get
            {
                return menu1Label;
            }
        }

        public string Menu2Label
        {
            set
            {
                menu2Label = value; OnPropertyChanged(nameof(Menu2Label));
            }
            get
            {
                return menu2Label;
            }
        }

        public string Menu3Label
        {
            set
            {
                menu3Label = value; OnPropertyChanged(nameof(Menu3Label));
            }
            get
            {
                return menu3Label;
            }
        }

        public string Menu4Label
        {
            set
            {
                menu4Label = value; OnPropertyChanged(nameof(Menu4Label));
            }
            get
            {
                return menu4Label;
            }
        }

        public string Menu5Label
        {
            set
            {
                menu5Label = value; OnPropertyChanged(nameof(Menu5Label));
            }
            get
            {
                return menu5Label;
            }
        }

        public string Menu6Label
        {
            set
            {
                menu6Label = value; OnPropertyChanged(nameof(Menu6Label));
            }
            get
            {
                return menu6Label;
            }
        }

        public string Menu7Label
        {
            set
            {
                menu7Label = value; OnPropertyChanged(nameof(Menu7Label));
            }
            get
            {
                return menu7Label;
            }
        }

        public string Menu8Label
        {
            set
            {
                menu8Label = value; OnPropertyChanged(nameof(Menu8Label));
            }
            get
            {
                return menu8Label;
            }
        }

        public string Menu9Label
        {
            set
            {
                menu9Label = value; OnPropertyChanged(nameof(Menu9Label));
            }
            get
            {
                return menu9Label;
            }
        }

        public string Menu10Label
        {
            set
            {
                menu10Label = value; OnPropertyChanged(nameof(Menu10Label));
            }
            get
            {
                return menu10Label;
            }
        }

        public string Menu11Label
        {
            set
            {
                menu11Label = value; OnPropertyChanged(nameof(Menu11Label));
            }
            get
            {
                return menu11Label;
            }
        }

        public string Menu12Label
        {
            set
            {
                menu12Label = value; OnPropertyChanged(nameof(Menu12Label));
            }
            get
            {
                return menu12Label;
            }
        }

        public string Menu13Label
        {
            set
            {
                menu13Label = value; OnPropertyChanged(nameof(Menu13Label));
            }
            get
            {
                return menu13Label;
            }
        }

        public string Menu14Label
        {
            set
            {
                menu14Label = value; OnPropertyChanged(nameof(Menu14Label));
            }
            get
            {
                return menu14Label;
            }
        }

        public string Menu15Label
        {
            set
            {
                menu15Label = value; OnPropertyChanged(nameof(Menu15Label));
            }
            get
            {
                return menu15Label;
            }
        }

        public string Menu16Label
        {
            set
            {
                menu16Label = value; OnPropertyChanged(nameof(Menu16Label));
            }
            get
            {
                return menu16Label;
            }
        }

        public string Menu17Label
        {
            set
            {
                menu17Label = value; OnPropertyChanged(nameof(Menu17Label));
            }
            get
            {
                return menu17Label;
            }
        }

        public string Menu18Label
        {
            set
            {
                menu18Label = value; OnPropertyChanged(nameof(Menu18Label));
            }
            get
            {
                return menu18Label;
            }
        }

        public string Menu19Label
        {
            set
            {
                menu19Label = value; OnPropertyChanged(nameof(Menu19Label));
            }
            get
            {
                return menu19Label;
            }
        }

        public string Menu20Label
        {
            set
            {
                menu20Label = value; OnPropertyChanged(nameof(Menu20Label));
            }
            get
            {
                return menu20Label;
            }
        }

        public string Menu21Label
        {
            set
            {
                menu21Label = value; OnPropertyChanged(nameof(Menu21Label));
            }
            get
            {
                return menu21Label;
            }

        }

        /// <summary>
        /// These constant strings serve as command parameters and are parsed with int.TryParse by
        /// both handlers; a value is only usable where it indexes the array that handler reads, so
        /// "7" fits MenuUrls' twenty-one slots but not the five TabUrls slots.
        /// </summary>
        public string Tab1CommandParameter
        {
            get
            {

                return "1";
            }

        }

        public string Tab2CommandParameter
        {
            get
            {

                return "2";
            }

        }

        public string Tab3CommandParameter
        {
            get
            {

                return "3";
            }

        }

        public string Tab4CommandParameter
        {
            get
            {

                return "4";
            }

        }

        public string Tab5CommandParameter
        {
            get
            {

                return "5";
            }

        }

        public string Tab6CommandParameter
        {
            get
            {

                return "6";
            }

        }

        public string Tab7CommandParameter
        {
            get
            {

                return "7";
            }

        }

        public string Tab8CommandParameter
        {
            get
            {

                return "8";
            }

        }

        public string Tab9CommandParameter
        {
            get
            {

                return "9";
            }

        }

        public string Tab10CommandParameter
        {
            get
            {

                return "10";
            }

        }

        public string Tab11CommandParameter
        {
            get
            {

                return "11";
            }

        }

        public string Tab12CommandParameter
        {
            get
            {

                return "12";
            }

        }

        public string Tab13CommandParameter
        {
            get
            {

                return "13";
            }

        }

        public string Tab14CommandParameter
        {
            get
            {

                return "14";
            }

        }
        public string Tab15CommandParameter
        {
            get
            {

                return "15";
            }

        }

        public string Tab16CommandParameter
        {
            get
            {

                return "16";
            }

        }

        public string Tab17CommandParameter
        {
            get
            {

                return "17";
            }

        }
        public string Tab18CommandParameter
        {
            get
            {

                return "18";
            }

        }

        public string Tab19CommandParameter
        {
            get
            {

                return "19";
            }

        }

        public string Tab20CommandParameter
        {
            get
            {

                return "20";
            }

        }
        /// <summary>
        /// Must equal, case included, the literal that OnMenuSelectCommand tests in its non-numeric
        /// branch.
        /// </summary>
        public string LogoutCommandParameter
        {
            get
            {
                return "Logout";
            }
        }

        /// <summary>
        /// Slot i belongs to tab i+1; Item1 is the chosen icon and Item2 the grey one, as
        /// ChangeTabs reads them.
        /// </summary>
        public Tuple<String, String>[] TabIconSources { get; set; }

        public String[] MenuIconSources { get; set; }

        public String[] MenuItemLabels { get; set; }

        /// <summary>
        /// An empty or null fifth slot makes the fifth tab act as the menu toggle in
        /// ChangeWebSource.
        /// </summary>
        public String[] TabUrls { get; set; }

        /// <summary>
        /// The constructor does not allocate this array, so it stays null until assigned and a menu
        /// number arriving earlier cannot be looked up.
        /// </summary>
        public String[] MenuUrls { get; set; }

        /// <summary>
        /// Starts visible and changes only through the setter, which notifies on every assignment.
        /// </summary>
        private bool _tabBarIsVisible = true;
        public bool TabBarIsVisible
        {
            get
            {
                return _tabBarIsVisible;
            }
            set
            {
                _tabBarIsVisible = value;
                OnPropertyChanged(nameof(TabBarIsVisible));
            }
        }

        /// <summary>
        /// The default leaves a 50-unit bottom margin; Thickness is a struct, so the getter hands
        /// out a copy and changes must go through the setter to notify.
        /// </summary>
        private Thickness webViewMargin = new Thickness(0, 0, 0, 50);
        public Thickness WebViewMargin
        {
            get
            {
                return webViewMargin;
            }
            set
            {
                webViewMargin = value;
                OnPropertyChanged(nameof(WebViewMargin));
            }
        }

        LinkManager linkManager = new LinkManager();

        public WebContentsViewModel()
        {
            // The handlers receive the binding's CommandParameter as a string.
            tabSelectCommand = new Command<string>(OnTabSelectCommand);
            menuSelectCommand = new Command<string>(OnMenuSelectCommand);
            // Five tab slots and twenty-one menu slots are allocated to match the fixed Tab1 to
            // Tab5 and Menu1 to Menu21 properties. The other slots start out null and must be
            // filled before the matching command is used; a tab slot with no site item keeps empty
            // icons.
            TabIconSources = Enumerable.Repeat(new Tuple<string, string>("", ""), 5).ToArray();
            TabUrls = new string[5];
            MenuIconSources = new string[21];
            MenuItemLabels = new string[21];
        }

        // Returns a tuple containing two icon sources; the first icon source string represents the image that should be used when tab is chosen
        // the second icon source string represents the image that should be used when the tab is not chosen
        public Tuple<String, String> MapTabIdToIconSources(String tabId)
        {
            // Unknown or null ids fall through every case and return this pair of empty strings
            // rather than null, so ChangeTabs can still read Item1 and Item2.
            Tuple<String, String> iconSources = new Tuple<String, String>("", "");

            // Matching is exact and case-sensitive, so "Home" gets the empty default, not the
            // house icons.
            switch (tabId)
            {
                case "home":
                    iconSources = new Tuple<String, String>("house_fill.png", "house_fill_gray.png");
                    break;
                case "gettutor":
                    iconSources = new Tuple<String, String>("chat.png", "chat_gray.png");
                    break;
                case "scheduledSessions":
                    iconSources = new Tuple<String, String>("calendar3.png", "calendar3_gray.png");
                    break;
                case "documentreview":
                    iconSources = new Tuple<String, String>("file_earmark_text.png", "file_earmark_gray.png");
                    break;
                // This pair is the same two files ChangeWebSource writes when toggling, so the
                // toggle and ChangeTabs agree on the fifth tab's look.
                case "more":
                    iconSources = new Tuple<String, String>("x.png", "menu_bars_gray.png");
                    break;
                case "qanda":
                    iconSources = new Tuple<string, string>("question_circle.png", "question_circle_gray.png");
                    break;
                case "quiz":
                    iconSources = new Tuple<string, string>("pencil_square.png", "pencil_square_gray.png");
                    break;
                // These four ids share one sidebar icon pair.
                case "otherproducts":
                case "otherproductsgrad":
                case "apexams":
                case "lumos":
                    iconSources = new Tuple<string, string>("layout_text_sidebar_reverse.png", "layout_sidebar_reverse_gray.png");
                    break;
                case "earlyedge":
                    iconSources = new Tuple<string, string>("camera_video_fill.png", "camera_video_fill_gray.png");
                    break;
                case "studygroup":
                    iconSources = new Tuple<string, string>("people_fill.png", "people_fill_gray.png");
                    break;
            }

            return iconSources;
        }

        // Returns the icon source string, represents the image that should be used when tab is chosen
        public String MapMenuItemIDToIconSources(String menuItemID)
        {
            // Ids without a case, "more" included, return the empty string.
            String res = "";

            switch (menuItemID)
            {
                case "home":
                    res = "house_fill_white.png";
                    break;
                case "gettutor":
                    res = "chat_white.png";
                    break;
                case "scheduledSessions":
                    res = "calendar3_white.png";
                    break;
                case "documentreview":
                    res = "file_earmark_white.png";
                    break;
                case "qanda":
                    res = "question_circle_white.png";
                    break;
                case "quiz":
                    res = "pencil_square_white.png";
                    break;
                case "otherproducts":
                case "otherproductsgrad":
                case "apexams":
                case "lumos":
                    res = "layout_sidebar_reverse_white.png";
                    break;
                case "earlyedge":
                    res = "camera_video_fill_white.png";
                    break;
                case "studygroup":
                    res = "people_fill_white.png";
                    break;
                // "logout" appears only in this menu mapping and has no tab icon pair.
                case "logout":
                    res = "box_arrow_right.png";
                    break;
            }


            return res;
        }


        /// <summary>
        /// Entry point for TabSelectCommand; it only converts the parameter, and all state changes
        /// happen in ChangeWebSource.
        /// </summary>
        void OnTabSelectCommand(string i)
        {
            int tabNumber;
            // TryParse returns false for null, empty or non-numeric text, and the tap is then
            // dropped without any change.
            if (int.TryParse(i, out tabNumber))
            {
                ChangeWebSource(tabNumber);
            }
        }

        /// <summary>
        /// Loads the tab's URL if there is one, then either toggles the menu through the fifth tab
        /// or closes the menu and re-highlights the tabs.
        /// </summary>
        void ChangeWebSource(int tabNumber)
        {
            // tabNumber is one-based and must fall within TabUrls, which has five slots as the
            // constructor allocates it.
            string url = TabUrls[tabNumber - 1];
            // An empty slot leaves WebSource as it was, so the view keeps showing the previous
            // page while only the icons change.
            if (!String.IsNullOrEmpty(url))
            {
                WebSource = url;
            }

            //if more tab is clicked
            if (tabNumber == 5 && String.IsNullOrEmpty(TabUrls[4]))
            {
                // Reads the field and writes the property, so the value flips and notifies.
                // Tracing from false: the first tap gives true and "x.png", the next gives false
                // and "menu_bars_gray.png", and tabs one to four keep their icons throughout.
                MenuToggle = !menuToggle;
                Tab5Bg = MenuToggle ? "x.png" : "menu_bars_gray.png";
            }
            else
            {
                // The menu state is cleared before the icons are recomputed. For example, tab 2
                // sets MenuToggle to false and then ChangeTabs(2) gives tab 2 its Item1 and the
                // others their Item2.
                MenuToggle = false;
                ChangeTabs(tabNumber);
            }
        }

        /// <summary>
        /// Requires the first five TabIconSources entries to be non-null, which the constructor's
        /// filled array provides until the property is replaced.
        /// </summary>
        public void ChangeTabs(int tabNumber)
        {
            // Each tab takes its chosen icon (Item1) only when its number matches, and its grey
            // icon (Item2) otherwise. A number outside 1 to 5 therefore greys all five tabs.
            Tab1Bg = tabNumber == 1 ? TabIconSources[0].Item1 : TabIconSources[0].Item2;
            Tab2Bg = tabNumber == 2 ? TabIconSources[1].Item1 : TabIconSources[1].Item2;
            Tab3Bg = tabNumber == 3 ? TabIconSources[2].Item1 : TabIconSources[2].Item2;
            Tab4Bg = tabNumber == 4 ? TabIconSources[3].Item1 : TabIconSources[3].Item2;
            Tab5Bg = tabNumber == 5 ? TabIconSources[4].Item1 : TabIconSources[4].Item2;
        }

        public void ChangeTabByUrl(string url)
        {
            // Only the tab URL loses its query part before an ordinal case-insensitive comparison;
            // url is used whole. A slot holding "page?id=7" matches "PAGE" but not "page?id=7",
            // and a null url matches nothing.
            Func<string, bool> matches = t => !String.IsNullOrEmpty(t) && t.Split('?')[0].Equals(url, StringComparison.OrdinalIgnoreCase);
            // With a null array or no match, the method returns and every tab keeps its current
            // icon.
            if (TabUrls != null && TabUrls.Any(matches))
            {
                //If it clicks on the link from two tab after context, it takes the first one 
                var tabUrl = TabUrls.First(matches);

                // Because tabUrl is the first matching string, looking it up again finds that same
                // first slot, and the index plus one gives the tab number.
                int tabIndex = TabUrls.IndexOf(tabUrl);

                ChangeTabs(tabIndex + 1);
            }
        }

        /// <summary>
        /// A numeric parameter loads a MenuUrls entry and recomputes the tab icons; only the exact
        /// text "Logout" among other strings does anything.
        /// </summary>
        void OnMenuSelectCommand(string i)
        {
            int menuItemNumber;
            if (int.TryParse(i, out menuItemNumber))
            {
                // menuItemNumber is one-based and must lie within MenuUrls, which must already be
                // assigned.
                var url = MenuUrls[menuItemNumber - 1];
                // Unlike the tab path, the URL is assigned even when it is null or empty.
                WebSource = url;
                // Here a tab is highlighted only on an exact, case-sensitive equality that
                // includes any query part, which is stricter than ChangeTabByUrl. If MenuUrls[2]
                // equals TabUrls[1], tab 2 takes its chosen icon and tabs 1, 3 and 4 turn grey.
                Tab1Bg = url == TabUrls[0] ? TabIconSources[0].Item1 : TabIconSources[0].Item2;
                Tab2Bg = url == TabUrls[1] ? TabIconSources[1].Item1 : TabIconSources[1].Item2;
                Tab3Bg = url == TabUrls[2] ? TabIconSources[2].Item1 : TabIconSources[2].Item2;
                Tab4Bg = url == TabUrls[3] ? TabIconSources[3].Item1 : TabIconSources[3].Item2;
                // The fifth tab is always set to the grey menu icon, the look of the closed
                // toggle, even when the URL equals TabUrls[4].
                Tab5Bg = "menu_bars_gray.png";
                MenuToggle = false;
            }
            else if (i == "Logout")
            {
                // The menu state is cleared before the page is replaced.
                MenuToggle = false;

               // The new page's BindingContext must be a LoginViewModel; with any other type the
               // cast yields null and the following assignments throw. Auto-login is switched off
               // and both fields are cleared before the page is shown.
               var login = new LoginPage();
                (login.BindingContext as LoginViewModel).AutoLogin = false;
                (login.BindingContext as LoginViewModel).ID = "";
                (login.BindingContext as LoginViewModel).Password = "";

                // Replacing MainPage drops the current page and its navigation stack, and wrapping
                // the login page in a NavigationPage gives it a new stack of its own.
                Application.Current.MainPage = new NavigationPage(login);
            }

        }

        /// <summary>
        /// Pops the top page from the current main page's navigation stack; being async void, it
        /// cannot be awaited, and an exception after the await is raised on the synchronization
        /// context instead of reaching the caller.
        /// </summary>
        async void NavigationBack()
        {
            await Application.Current.MainPage.Navigation.PopAsync();
        }
    }
}
