namespace Compression.PatchInformation
{
    /// <summary>
    /// One file of a manifest. Paths are relative to the install folder, with '/' separators.
    /// </summary>
    public class FileInformation
    {
        public string FilePathAndNameLocal { get; set; }

        /// <summary>Path of the file's download, relative to the patch host's URL.</summary>
        public string FilePathAndNameRemote { get; set; }

        /// <summary>Bytes to download for this file.</summary>
        public long Compressed { get; set; }

        /// <summary>Bytes of the file once unpacked.</summary>
        public long Size { get; set; }

        /// <summary>SHA-256 of the unpacked file, in lower-case hex.</summary>
        public string Hash { get; set; }
    }
}
