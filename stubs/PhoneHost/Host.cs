// Stand-in for the phone platform: starts the classroom app on PhonePlatform, shows the current
// page as text and takes the user's typed input (entries, pickers, switches, taps, back, links).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using classroom;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PhoneHost
{
    public class Host
    {
        readonly TextWriter output;
        readonly Dictionary<(CarouselView, int), View> carouselViews = new Dictionary<(CarouselView, int), View>();
        readonly Dictionary<WebView, HostWebView> webViews = new Dictionary<WebView, HostWebView>();
        Page shownPage;

        static Host current;

        public App App { get; }

        /// <summary>
        /// The phone shows each alert; the person reading it accepts it.
        /// </summary>
        static Host()
        {
            // The alert is accepted at once without waiting for a tap, so an alert with a cancel
            // button always gives true here, unlike a phone, where the user picks.
            MessagingCenter.Subscribe<Page, AlertArguments>(typeof(Host), Page.AlertSignalName, (page, alert) =>
            {
                current.output.WriteLine("[alert] " + alert.Title + ": " + alert.Message + " [" + alert.Accept + "]");
                alert.SetResult(true);
            });
        }

        public Host(TextWriter output)
        {
            this.output = output;
            PhonePlatform.Init();
            current = this;
            App = new App();
            Refresh();
        }

        public Page CurrentPage
        {
            get
            {
                var page = App.MainPage;
                return page is NavigationPage navigation ? navigation.CurrentPage : page;
            }
        }

        /// <summary>
        /// Does what a renderer does when pages change: enables the new elements and tells the page
        /// now on screen that it appears.
        /// </summary>
        public void Refresh()
        {
            PhonePlatform.EnableAll(App);
            foreach (var webView in All(App).OfType<WebView>().Where(w => !webViews.ContainsKey(w)).ToList())
                webViews[webView] = new HostWebView(webView);
            var page = CurrentPage;
            if (page != shownPage)
            {
                ((IPageController)shownPage)?.SendDisappearing();
                shownPage = page;
                ((IPageController)page).SendAppearing();
                PhonePlatform.EnableAll(App);
            }
        }

        /// <summary>
        /// Waits until what the screen shows stops changing, as a person waits for a page to load.
        /// </summary>
        public string Settle(int maxMilliseconds = 10000)
        {
            string last = null;
            var start = DateTime.UtcNow;
            while (true)
            {
                Thread.Sleep(150);
                Refresh();
                string now = Render();
                if ((now == last && !webViews.Values.Any(w => w.IsLoading)) || (DateTime.UtcNow - start).TotalMilliseconds > maxMilliseconds)
                    return now;
                last = now;
            }
        }

        #region input

        /// <summary>
        /// Runs one typed command; returns false for quit.
        /// </summary>
        public bool Execute(string line)
        {
            line = line.Trim();
            int space = line.IndexOf(' ');
            string verb = space < 0 ? line : line.Substring(0, space);
            string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            string name = rest, value = "";
            int equals = rest.IndexOf(" = ");
            if (equals >= 0)
            {
                name = rest.Substring(0, equals).Trim();
                value = rest.Substring(equals + 3);
            }

            switch (verb)
            {
                case "":
                    break;
                case "quit":
                    return false;
                case "type":
                    var entry = Find<InputView>(v => Same(PlaceholderOf(v), name));
                    // The whole value is set in one step and raises a single TextChanged, whereas
                    // typing on a phone raises TextChanged for each keystroke.
                    entry.Text = value;
                    break;
                case "pick":
                    var picker = Find<Picker>(p => Same(p.Title, name));
                    // Items are matched, and shown in Describe, by their ToString; a Picker's
                    // ItemDisplayBinding, which picks the text a real picker shows, is not read
                    // here.
                    picker.SelectedItem = picker.ItemsSource.Cast<object>().First(o => Same(o.ToString(), value));
                    break;
                case "check":
                    Find<CheckBox>(c => Same(LabelBeside(c), name)).IsChecked = value == "on";
                    break;
                case "switch":
                    Find<Switch>(s => Same(LabelBeside(s), name)).IsToggled = value == "on";
                    break;
                case "tap":
                    Tap(name);
                    break;
                case "swipe":
                    var carousel = Find<CarouselView>(c => true);
                    int count = carousel.ItemsSource.Cast<object>().Count();
                    carousel.Position = Math.Max(0, Math.Min(count - 1, carousel.Position + (name == "back" ? -1 : 1)));
                    break;
                case "back":
                    // Back pops the page directly, whereas a phone's back button first asks the
                    // page through OnBackButtonPressed. This host never calls that method, so a
                    // page override that cancels back has no effect here.
                    if (!(CurrentPage is WebContentsPage portal && portal.NavigateBack()))
                        App.MainPage.Navigation.PopAsync();
                    break;
                case "link":
                    App.OnAppLinkReceived(rest);
                    break;
                case "follow":
                    var web = webViews[Find<WebView>(w => true)];
                    var link = web.Links.First(l => Same(l.Key, name));
                    web.Navigate(new Uri(new Uri(web.Url), link.Value).ToString(), WebNavigationEvent.NewPage);
                    break;
                default:
                    output.WriteLine("unknown command: " + verb);
                    break;
            }
            return true;
        }

        void Tap(string name)
        {
            var button = FindOrDefault<Button>(b => Same(b.Text, name));
            if (button != null)
            {
                ((IButtonController)button).SendClicked();
                return;
            }
            var tab = FindOrDefault<TabButton>(t => Same(t.ClassId, name));
            if (tab != null)
            {
                ((IButtonController)tab).SendClicked();
                return;
            }
            var tappable = Find<View>(v => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any() && Same(TextOf(v), name));
            // Every tap recognizer fires once, whatever its NumberOfTapsRequired, whereas a phone
            // fires one only after that many taps.
            foreach (var tap in tappable.GestureRecognizers.OfType<TapGestureRecognizer>())
            {
                tap.SendTapped(tappable);
            }
        }

        T Find<T>(Func<T, bool> match) where T : Element
        {
            return FindOrDefault(match) ?? throw new InvalidOperationException("not on this page: " + typeof(T).Name);
        }

        T FindOrDefault<T>(Func<T, bool> match) where T : Element
        {
            return Visible(CurrentPage).OfType<T>().FirstOrDefault(match);
        }

        static bool Same(string a, string b) => string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);

        #endregion

        #region output

        static IEnumerable<Element> All(Element element)
        {
            yield return element;
            IEnumerable<Element> children = ((IElementController)element).LogicalChildren;
            if (element is NavigationPage navigation)
                children = navigation.Navigation.NavigationStack;
            foreach (var child in children)
                foreach (var descendant in All(child))
                    yield return descendant;
        }

        /// <summary>
        /// The visible elements of the page, in the order they stand.
        /// </summary>
        IEnumerable<Element> Visible(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                yield break;
            yield return element;
            IEnumerable<Element> children = ((IElementController)element).LogicalChildren;
            if (element is CarouselView carousel)
                children = new[] { CarouselItemView(carousel) };
            foreach (var child in children)
                foreach (var descendant in Visible(child))
                    yield return descendant;
        }

        /// <summary>
        /// Builds the view of the carousel's current item from its template, as a renderer does.
        /// </summary>
        View CarouselItemView(CarouselView carousel)
        {
            var key = (carousel, carousel.Position);
            if (!carouselViews.TryGetValue(key, out var view))
            {
                var item = carousel.ItemsSource.Cast<object>().ElementAt(carousel.Position);
                var template = carousel.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, carousel) : carousel.ItemTemplate;
                view = (View)template.CreateContent();
                view.BindingContext = item;
                carouselViews[key] = view;
            }
            return view;
        }

        public string Render()
        {
            var text = new StringBuilder();
            var page = CurrentPage;
            text.AppendLine("== " + page.GetType().Name + " ==");
            foreach (var element in Visible(page))
            {
                string line = Describe(element);
                if (line != null)
                    text.AppendLine("  " + line);
            }
            return text.ToString();
        }

        string Describe(Element element)
        {
            switch (element)
            {
                case Button button:
                    return "button [" + button.Text + "]";
                case View view when view.GestureRecognizers.OfType<TapGestureRecognizer>().Any():
                    return "tappable <" + TextOf(view) + ">";
                case Label label when InTappable(label):
                    return null;
                case Label label:
                    string text = TextOf(label);
                    return string.IsNullOrWhiteSpace(text) ? null : "label: " + text;
                case Entry entry:
                    return "entry \"" + entry.Placeholder + "\": " + (entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text);
                case Editor editor:
                    return "editor \"" + editor.Placeholder + "\": " + editor.Text;
                case Picker picker:
                    return "picker \"" + picker.Title + "\" (" + string.Join(", ", picker.ItemsSource.Cast<object>()) + "): " + picker.SelectedItem;
                case CheckBox checkBox:
                    return "check \"" + LabelBeside(checkBox) + "\": " + (checkBox.IsChecked ? "on" : "off");
                case Switch toggle:
                    return "switch \"" + LabelBeside(toggle) + "\": " + (toggle.IsToggled ? "on" : "off");
                case ActivityIndicator indicator:
                    return indicator.IsRunning ? "(loading...)" : null;
                case TabButton tab:
                    string icon = (tab.Source as FileImageSource)?.File;
                    return "tab [" + tab.ClassId + "] " + icon + (icon != null && !icon.Contains("_gray") ? " (selected)" : "");
                case WebView webView when webViews.TryGetValue(webView, out var web):
                    return "web view: " + web.Url + string.Concat(web.Links.Select(l => "\n    link <" + l.Key + "> " + l.Value));
                case CarouselView carousel:
                    return "carousel page " + (carousel.Position + 1) + " of " + carousel.ItemsSource.Cast<object>().Count();
                default:
                    return null;
            }
        }

        static string TextOf(View view)
        {
            if (!(view is Label label))
                return view is Layout layout ? string.Join(" ", layout.Children.OfType<View>().Select(TextOf).Where(t => t != null)) : null;
            string text = label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;
            if (label.TextType == TextType.Html && text != null)
                text = Regex.Replace(text, "<[^>]*>", "");
            return text?.Replace("\n", " ");
        }

        static bool InTappable(Element element) =>
            element.Parent is View parent && (parent.GestureRecognizers.OfType<TapGestureRecognizer>().Any() || InTappable(parent));

        static string PlaceholderOf(InputView view) => view is Entry entry ? entry.Placeholder : (view as Editor)?.Placeholder;

        /// <summary>
        /// A check box or switch is named by the label that stands beside it.
        /// </summary>
        static string LabelBeside(View view)
        {
            var siblings = ((IElementController)view.Parent).LogicalChildren;
            return siblings.OfType<Label>().Select(TextOf).FirstOrDefault();
        }

        #endregion
    }
}
