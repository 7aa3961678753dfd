/*
 * Deserializes launcher.json from the application's base directory into the patch sources and
 * sign-in settings. Each Load reads the file again, and a missing file makes File.ReadAllText
 * throw.
 */
using System;
using System.IO;
using Launcher.Services.Updater;
using Newtonsoft.Json;

namespace Launcher.Models
{
    /// <summary>
    /// The launcher's own settings, read from launcher.json beside the binary.
    /// </summary>
    public class LauncherConfig
    {
        public PatchSource GamePatchSource { get; set; }
        public PatchSource LauncherPatchSource { get; set; }
        public string Authority { get; set; }
        public string ClientId { get; set; }
        public string Scope { get; set; }
        public int LoopbackPort { get; set; }
        public string EmbeddedRedirectUri { get; set; }

        public static LauncherConfig Load()
        {
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "launcher.json");
            return JsonConvert.DeserializeObject<LauncherConfig>(File.ReadAllText(path));
        }
    }
}
