// Stand-in for the phone's web view (Android's WebView under Xamarin.Forms' renderer): loads a
// WebView's address over HTTP, raises Navigating (honouring Cancel) for each address it is sent to
// and Navigated for the page it shows, runs the page's inline scripts in Jint, answers
// EvaluateJavaScriptAsync as Android does and gives page scripts invokeCSharpAction, the bridge a
// phone's renderer injects into a CustomWebView. Like a hosts file, it sends the portal's host names
// (*.example) to the address in CLASSROOM_PORTAL.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using classroom;
using Jint;
using Jint.Native;
using Xamarin.Forms;

namespace PhoneHost
{
    public class HostWebView
    {
        static readonly HttpClient http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = new CookieContainer() });

        readonly WebView view;
        readonly IWebViewController controller;
        readonly List<string> history = new List<string>();
        Task loading = Task.CompletedTask;
        Engine engine = new Engine();
        bool showing;

        public string Url { get; private set; }

        public List<KeyValuePair<string, string>> Links { get; private set; } = new List<KeyValuePair<string, string>>();

        public bool IsLoading => !loading.IsCompleted;

        public HostWebView(WebView view)
        {
            this.view = view;
            controller = view;
            controller.EvaluateJavaScriptRequested += Evaluate;
            controller.GoBackRequested += (sender, e) =>
            {
                history.RemoveAt(history.Count - 1);
                Navigate(history.Last(), WebNavigationEvent.Back);
            };
            view.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == WebView.SourceProperty.PropertyName && !showing && view.Source is UrlWebViewSource source)
                    Navigate(source.Url, WebNavigationEvent.NewPage);
            };
            if (view.Source is UrlWebViewSource first)
                Navigate(first.Url, WebNavigationEvent.NewPage);
        }

        /// <summary>
        /// A tap on a link of the page, or a new address: loads go one after another.
        /// </summary>
        public void Navigate(string url, WebNavigationEvent kind)
        {
            lock (history)
                loading = loading.ContinueWith(_ => Load(url, kind));
        }

        void Load(string url, WebNavigationEvent kind)
        {
            try
            {
                string html = "";
                while (true)
                {
                    var navigating = new WebNavigatingEventArgs(kind, new UrlWebViewSource { Url = url }, url);
                    controller.SendNavigating(navigating);
                    if (navigating.Cancel)
                        return;
                    if (url == "about:blank")
                        break;
                    var response = http.Send(Request(url));
                    if ((int)response.StatusCode >= 300 && (int)response.StatusCode < 400)
                    {
                        url = new Uri(new Uri(url), response.Headers.Location).ToString();
                        continue;
                    }
                    html = response.Content.ReadAsStringAsync().Result;
                    break;
                }
                Show(url, html, kind);
            }
            catch (Exception ex)
            {
                Console.WriteLine("[web view] " + url + ": " + ex.Message);
                controller.SendNavigated(new WebNavigatedEventArgs(kind, new UrlWebViewSource { Url = url }, url, WebNavigationResult.Failure));
            }
        }

        void Show(string url, string html, WebNavigationEvent kind)
        {
            Url = url;
            if (kind != WebNavigationEvent.Back)
                history.Add(url);
            controller.CanGoBack = history.Count > 1;
            Links = Regex.Matches(html, "<a href=\"([^\"]*)\">(.*?)</a>", RegexOptions.Singleline)
                .Select(m => new KeyValuePair<string, string>(WebUtility.HtmlDecode(m.Groups[2].Value), WebUtility.HtmlDecode(m.Groups[1].Value)))
                .ToList();
            engine = new Engine();
            engine.SetValue("invokeCSharpAction", new Action<string>(data => (view as CustomWebView)?.InvokeAction(data)));
            foreach (Match script in Regex.Matches(html, "<script>(.*?)</script>", RegexOptions.Singleline))
            {
                try
                {
                    engine.Execute(script.Groups[1].Value);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("[web view] script error on " + url + ": " + ex.Message);
                }
            }
            // The renderer tells the element the address it shows, then that the page has loaded.
            var source = new UrlWebViewSource { Url = url };
            showing = true;
            view.Source = source;
            showing = false;
            controller.SendNavigated(new WebNavigatedEventArgs(kind, source, url, WebNavigationResult.Success));
        }

        static HttpRequestMessage Request(string url)
        {
            var uri = new Uri(url);
            string portal = Environment.GetEnvironmentVariable("CLASSROOM_PORTAL");
            if (portal == null || !uri.Host.EndsWith(".example"))
                return new HttpRequestMessage(HttpMethod.Get, uri);
            var request = new HttpRequestMessage(HttpMethod.Get, new Uri(new Uri(portal), uri.PathAndQuery));
            request.Headers.Host = uri.Host;
            return request;
        }

        /// <summary>
        /// As Android's evaluateJavascript: the value's JSON, or "null" for undefined and errors.
        /// </summary>
        Task<string> Evaluate(string script)
        {
            try
            {
                var value = new Jint.Native.Json.JsonSerializer(engine).Serialize(engine.Evaluate(script), JsValue.Undefined, JsValue.Undefined);
                return Task.FromResult(value.IsUndefined() ? "null" : value.AsString());
            }
            catch (Exception)
            {
                return Task.FromResult("null");
            }
        }
    }
}
