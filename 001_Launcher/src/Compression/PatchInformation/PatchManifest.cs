using System.Collections.Generic;

namespace Compression.PatchInformation
{
    /// <summary>
    /// The files of an install or of a patch, keyed by their local path. Saved as manifest.json
    /// and served as the patch list.
    /// </summary>
    public class PatchManifest
    {
        public Dictionary<string, FileInformation> FileList { get; set; } = new Dictionary<string, FileInformation>();
    }
}
