// Stand-in for Xamarin.Essentials.SecureStorage: the device's key store, kept in the device file.
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        public static Task<string> GetAsync(string key)
        {
            return Task.FromResult(DeviceStore.Get("secure:" + key));
        }

        public static Task SetAsync(string key, string value)
        {
            DeviceStore.Set("secure:" + key, value);
            return Task.CompletedTask;
        }

        public static bool Remove(string key)
        {
            bool had = DeviceStore.Get("secure:" + key) != null;
            DeviceStore.Set("secure:" + key, null);
            return had;
        }
    }
}
