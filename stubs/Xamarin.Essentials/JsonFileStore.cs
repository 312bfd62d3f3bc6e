// Stand-in helper for Xamarin.Essentials' storage: a string map kept in one JSON file in the data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Xamarin.Essentials
{
    /// <summary>
    /// A key/value map of strings read from and written to a JSON file in Platform.DataFolder.
    /// The file is read on first use after the folder changes and rewritten after every change.
    /// </summary>
    sealed class JsonFileStore
    {
        readonly object sync = new object();
        readonly string fileName;
        Dictionary<string, string> values;

        public JsonFileStore(string fileName)
        {
            this.fileName = fileName;
        }

        string FilePath => Path.Combine(Platform.DataFolder, fileName);

        /// <summary>
        /// Forgets what was read, so the next access reads the file again.
        /// </summary>
        public void Reload()
        {
            lock (sync)
            {
                values = null;
            }
        }

        Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, string>();
                    var path = FilePath;
                    if (File.Exists(path))
                    {
                        var text = File.ReadAllText(path);
                        if (!string.IsNullOrWhiteSpace(text))
                            values = JsonSerializer.Deserialize<Dictionary<string, string>>(text) ?? new Dictionary<string, string>();
                    }
                }
                return values;
            }
        }

        public bool TryGet(string key, out string value)
        {
            lock (sync)
            {
                return Values.TryGetValue(key, out value);
            }
        }

        public bool ContainsKey(string key)
        {
            lock (sync)
            {
                return Values.ContainsKey(key);
            }
        }

        public void Set(string key, string value)
        {
            lock (sync)
            {
                Values[key] = value;
                Save();
            }
        }

        public bool Remove(string key)
        {
            lock (sync)
            {
                var removed = Values.Remove(key);
                if (removed)
                    Save();
                return removed;
            }
        }

        public void Clear()
        {
            lock (sync)
            {
                Values.Clear();
                Save();
            }
        }

        void Save()
        {
            var path = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            var tmp = path + ".tmp";
            File.WriteAllText(tmp, JsonSerializer.Serialize(values, new JsonSerializerOptions { WriteIndented = true }));
            File.Move(tmp, path, true);
        }
    }
}
