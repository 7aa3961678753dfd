/*
 * Holds launcher settings: an installation directory, an integer resolution value, and boolean
 * display, camera, instance and login options.
 */
namespace Launcher.Models
{
    public class SettingsModel
    {
        public string InstallationDirectory { get; set; }
        public int Resolution { get; set; }
        public bool Fullscreen { get; set; }
        public bool Borderless { get; set; }
        public bool SmoothCamera { get; set; }
        public bool AllowMultipleInstances { get; set; }
        public bool UseNewLoginMethod { get; set; }
    }
}
