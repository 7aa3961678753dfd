using System;
using System.IO;
using Launcher.Models;
using Newtonsoft.Json;

namespace Launcher.Services
{
    /// <summary>
    /// Keeps the SettingsModel as JSON in the user's application-data folder.
    /// </summary>
    public class SettingsStore : ISettings
    {
        private static string FilePath => DataPath("settings.json");

        /// <summary>
        /// Where the launcher keeps a file of its own: the user's application-data folder.
        /// </summary>
        public static string DataPath(string fileName) => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Launcher", fileName);

        public bool Save(SettingsModel settingsModel)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(settingsModel, Formatting.Indented));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public SettingsModel Load()
        {
            if (!File.Exists(FilePath))
                return new SettingsModel();

            return JsonConvert.DeserializeObject<SettingsModel>(File.ReadAllText(FilePath)) ?? new SettingsModel();
        }
    }
}
