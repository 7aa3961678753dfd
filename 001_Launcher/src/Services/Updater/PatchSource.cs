namespace Launcher.Services.Updater
{
    /// <summary>
    /// Host URL and patch file name handed to the patcher.
    /// </summary>
    public class PatchSource
    {
        public string PatchHostUrl { get; set; }
        public string PatchFileName { get; set; }
    }
}
