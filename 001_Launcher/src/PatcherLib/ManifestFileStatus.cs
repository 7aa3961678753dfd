namespace PatcherLib
{
    /// <summary>
    /// A server file's state against our manifest.
    /// </summary>
    public enum ManifestFileStatus
    {
        DoesntExist,
        NeedsUpdate,
        Exists
    }
}
