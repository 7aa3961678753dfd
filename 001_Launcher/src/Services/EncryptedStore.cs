using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Launcher.Services
{
    /// <summary>
    /// Keeps values by key in a JSON file in the user's application-data folder, each value
    /// encrypted through the IEncryptionService. A key never stored reads back as null.
    /// </summary>
    public class EncryptedStore : IEncryptedStore
    {
        private readonly IEncryptionService _encryption = DependencyService.Get<IEncryptionService>();

        private static string FilePath => SettingsStore.DataPath("store.json");

        public void Store(string value, string key)
        {
            var values = Load();
            values[key] = _encryption.Encrypt(value);
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(values, Formatting.Indented));
        }

        public string Get(string key)
        {
            return Load().TryGetValue(key, out var value) ? _encryption.Decrypt(value) : null;
        }

        private static Dictionary<string, string> Load()
        {
            if (!File.Exists(FilePath))
                return new Dictionary<string, string>();

            return JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath))
                ?? new Dictionary<string, string>();
        }
    }
}
