/*
 * A web view that exposes a bindable Uri string and holds one replaceable string callback. Native
 * code can push data through InvokeAction, which reaches whatever callback RegisterAction last
 * stored, until Cleanup clears it.
 */
using System;
using Xamarin.Forms;

namespace classroom
{
    public class CustomWebView : WebView
    {
        private Action<string> action;

        public static readonly BindableProperty UriProperty = BindableProperty.Create(
            propertyName: "Uri",
            returnType: typeof(string),
            declaringType: typeof(CustomWebView),
            defaultValue: default(string),
            defaultBindingMode: BindingMode.OneWay);

        public string Uri
        {
            get { return (string)GetValue(UriProperty); }
            set { SetValue(UriProperty, value); }
        }

        public void RegisterAction(Action<string> callback)
        {
            action = callback;
        }

        public void Cleanup()
        {
            action = null;
        }

        public void InvokeAction(string data)
        {
            // Null data, or no registered callback, makes the call a no-op instead of throwing.
            if (action == null || data == null)
            { return; }
            action (data);
        }
    }
}
