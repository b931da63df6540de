// Stand-in for Plugin.Settings 2.x: values persist in Settings.json in the app's data folder (BRINOLOR_DATA, else the current folder).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    /// <summary>
    /// Keeps settings as invariant-culture strings in a JSON file and turns them back into the
    /// asked type with Convert.ChangeType on each read.
    /// </summary>
    public interface ISettings
    {
        T GetValueOrDefault<T>(string key, T defaultValue);

        bool AddOrUpdateValue<T>(string key, T value);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new FileSettings();
    }

    /// <summary>
    /// Values are kept as invariant-culture text; the file is read again when the data folder
    /// changes.
    /// </summary>
    class FileSettings : ISettings
    {
        readonly object sync = new object();
        string loadedPath;
        Dictionary<string, string> values;

        static string FilePath
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable("BRINOLOR_DATA");
                if (string.IsNullOrEmpty(folder))
                    folder = Directory.GetCurrentDirectory();
                return Path.Combine(folder, "Settings.json");
            }
        }

        Dictionary<string, string> Load(string path)
        {
            if (path != loadedPath)
            {
                // The file is read again only when its path changes, so edits made to it by
                // another process are not seen.
                values = File.Exists(path)
                    ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path))
                    : new Dictionary<string, string>();
                loadedPath = path;
            }
            return values;
        }

        public T GetValueOrDefault<T>(string key, T defaultValue)
        {
            lock (sync)
            {
                string text;
                if (!Load(FilePath).TryGetValue(key, out text))
                    return defaultValue;
                return (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
            }
        }

        public bool AddOrUpdateValue<T>(string key, T value)
        {
            lock (sync)
            {
                var path = FilePath;
                var stored = Load(path);
                stored[key] = Convert.ToString(value, CultureInfo.InvariantCulture);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, JsonSerializer.Serialize(stored));
                return true;
            }
        }
    }
}
