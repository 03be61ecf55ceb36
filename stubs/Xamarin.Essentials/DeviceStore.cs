// Stand-in for the phone's own storage behind Xamarin.Essentials' Preferences and SecureStorage:
// one file in the stand-in device's folder (CLASSROOM_DEVICE_DIR, default ~/.classroom-device),
// so what the app stores lasts from one start to the next.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Xamarin.Essentials
{
    static class DeviceStore
    {
        static readonly object gate = new object();

        static string FilePath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("CLASSROOM_DEVICE_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".classroom-device");
                return Path.Combine(dir, "storage.txt");
            }
        }

        static Dictionary<string, string> Load()
        {
            var values = new Dictionary<string, string>();
            if (File.Exists(FilePath))
            {
                foreach (var line in File.ReadAllLines(FilePath))
                {
                    int tab = line.IndexOf('\t');
                    if (tab > 0)
                        values[Uri.UnescapeDataString(line.Substring(0, tab))] = Uri.UnescapeDataString(line.Substring(tab + 1));
                }
            }
            return values;
        }

        static void Save(Dictionary<string, string> values)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllLines(FilePath, values.Select(kv => Uri.EscapeDataString(kv.Key) + "\t" + Uri.EscapeDataString(kv.Value)));
        }

        public static string Get(string key)
        {
            lock (gate)
            {
                Load().TryGetValue(key, out string value);
                return value;
            }
        }

        public static void Set(string key, string value)
        {
            lock (gate)
            {
                var values = Load();
                if (value == null)
                    values.Remove(key);
                else
                    values[key] = value;
                Save(values);
            }
        }
    }
}
