// Stand-in for Xamarin.Essentials.Preferences: the bool values the app keeps, in the device file.
namespace Xamarin.Essentials
{
    public static class Preferences
    {
        public static bool Get(string key, bool defaultValue)
        {
            string value = DeviceStore.Get("preference:" + key);
            return value == null ? defaultValue : bool.Parse(value);
        }

        public static void Set(string key, bool value)
        {
            DeviceStore.Set("preference:" + key, value.ToString());
        }
    }
}
