// Stand-in for Xamarin.Essentials.Preferences: typed values kept in preferences.json in Platform.DataFolder.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Simple typed settings. Every value is kept as invariant text in preferences.json (other
    /// shared names get preferences.NAME.json); a value that does not read back as the asked type
    /// gives the default.
    /// </summary>
    public static class Preferences
    {
        static readonly object sync = new object();
        static readonly Dictionary<string, JsonFileStore> stores = new Dictionary<string, JsonFileStore>();

        static JsonFileStore Store(string sharedName)
        {
            lock (sync)
            {
                var name = string.IsNullOrEmpty(sharedName) ? "" : sharedName;
                if (!stores.TryGetValue(name, out var store))
                {
                    store = new JsonFileStore(name.Length == 0 ? "preferences.json" : "preferences." + name + ".json");
                    stores[name] = store;
                }
                return store;
            }
        }

        internal static void Reload()
        {
            lock (sync)
            {
                foreach (var store in stores.Values)
                    store.Reload();
            }
        }

        public static bool ContainsKey(string key) => Store(null).ContainsKey(key);

        public static void Remove(string key) => Store(null).Remove(key);

        public static void Clear() => Store(null).Clear();

        public static string Get(string key, string defaultValue) => GetString(key, defaultValue, null);

        public static bool Get(string key, bool defaultValue) =>
            Store(null).TryGet(key, out var s) && bool.TryParse(s, out var v) ? v : defaultValue;

        public static int Get(string key, int defaultValue) =>
            Store(null).TryGet(key, out var s) && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : defaultValue;

        public static long Get(string key, long defaultValue) =>
            Store(null).TryGet(key, out var s) && long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : defaultValue;

        public static double Get(string key, double defaultValue) =>
            Store(null).TryGet(key, out var s) && double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : defaultValue;

        public static float Get(string key, float defaultValue) =>
            Store(null).TryGet(key, out var s) && float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : defaultValue;

        public static DateTime Get(string key, DateTime defaultValue) =>
            Store(null).TryGet(key, out var s) && DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var v) ? v : defaultValue;

        /// <summary>
        /// A null string removes the key, as on the phones.
        /// </summary>
        public static void Set(string key, string value) => SetString(key, value, null);

        public static void Set(string key, bool value) => Store(null).Set(key, value.ToString(CultureInfo.InvariantCulture));

        public static void Set(string key, int value) => Store(null).Set(key, value.ToString(CultureInfo.InvariantCulture));

        public static void Set(string key, long value) => Store(null).Set(key, value.ToString(CultureInfo.InvariantCulture));

        public static void Set(string key, double value) => Store(null).Set(key, value.ToString("R", CultureInfo.InvariantCulture));

        public static void Set(string key, float value) => Store(null).Set(key, value.ToString("R", CultureInfo.InvariantCulture));

        public static void Set(string key, DateTime value) => Store(null).Set(key, value.ToString("o", CultureInfo.InvariantCulture));

        /// <summary>
        /// Only these string helpers take a shared name here, and they are internal;
        /// Xamarin.Essentials has a public sharedName overload of every Get, Set, ContainsKey,
        /// Remove and Clear.
        /// </summary>
        internal static string GetString(string key, string defaultValue, string sharedName) =>
            Store(sharedName).TryGet(key, out var s) ? s : defaultValue;

        internal static void SetString(string key, string value, string sharedName)
        {
            if (value == null)
                Store(sharedName).Remove(key);
            else
                Store(sharedName).Set(key, value);
        }
    }
}
