namespace Launcher.Services.Updater
{
    /// <summary>
    /// Host URL and patch file name handed to the patcher, and the account the host may ask for
    /// when it sends the patch list.
    /// </summary>
    public class PatchSource
    {
        public string PatchHostUrl { get; set; }
        public string PatchFileName { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
    }
}
