using System.Collections.Generic;

namespace Compression.PatchInformation
{
    /// <summary>
    /// What one update does: the server's manifest, the files to fetch and their total download size.
    /// </summary>
    public class UpdateInformation
    {
        public PatchManifest PatchManifest { get; set; }
        public Queue<FileInformation> FilesToDownload { get; set; }
        public Queue<FileInformation> FilesToDelete { get; set; }
        public long TotalBytesToDownload { get; set; }
    }
}
