// Stand-in for Xamarin.Essentials.Browser: the device has no browser, so it prints the address
// that the external browser was asked to open.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum BrowserLaunchMode
    {
        SystemPreferred,
        External
    }

    public static class Browser
    {
        public static Task<bool> OpenAsync(string uri, BrowserLaunchMode launchMode)
        {
            Console.WriteLine("[browser] " + launchMode + ": " + uri);
            return Task.FromResult(true);
        }
    }
}
