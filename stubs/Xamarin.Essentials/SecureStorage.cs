// Stand-in for Xamarin.Essentials.SecureStorage: strings kept in securestorage.json in Platform.DataFolder (not encrypted).
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Key/value strings in their own file, apart from Preferences. Nothing here is encrypted:
    /// the file stands for the phone's key store.
    /// </summary>
    public static class SecureStorage
    {
        static readonly JsonFileStore store = new JsonFileStore("securestorage.json");

        internal static void Reload() => store.Reload();

        /// <summary>
        /// The stored value, or null when the key was never set.
        /// </summary>
        public static Task<string> GetAsync(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
                throw new ArgumentNullException(nameof(key));
            return Task.FromResult(store.TryGet(key, out var value) ? value : null);
        }

        public static Task SetAsync(string key, string value)
        {
            if (string.IsNullOrWhiteSpace(key))
                throw new ArgumentNullException(nameof(key));
            if (value == null)
                throw new ArgumentNullException(nameof(value));
            store.Set(key, value);
            return Task.CompletedTask;
        }

        public static bool Remove(string key) => store.Remove(key);

        public static void RemoveAll() => store.Clear();
    }
}
