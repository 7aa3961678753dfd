// Stands in for the SevenZipSharp library (not served here): its compressor, with only the members
// the launcher calls. The archive is written by Debian's 7zz command (package 7zip).
using System.Diagnostics;
using System.IO;

namespace SevenZip
{
    public enum CompressionMode
    {
        Create,
        Append
    }

    public enum OutArchiveFormat
    {
        SevenZip
    }

    public enum CompressionMethod
    {
        Lzma
    }

    /// <summary>Values are 7zz's -mx levels.</summary>
    public enum CompressionLevel
    {
        Low = 3
    }

    public class SevenZipCompressor
    {
        public CompressionMode CompressionMode { get; set; } = CompressionMode.Create;
        public OutArchiveFormat ArchiveFormat { get; set; } = OutArchiveFormat.SevenZip;
        public CompressionMethod CompressionMethod { get; set; } = CompressionMethod.Lzma;
        public CompressionLevel CompressionLevel { get; set; } = CompressionLevel.Low;

        /// <summary>
        /// Whether a packed folder keeps its own name as the root of its entries. A stream has no
        /// folder, so CompressStream only carries the setting.
        /// </summary>
        public bool PreserveDirectoryRoot { get; set; }

        /// <summary>When false, the entry keeps only the file name of DefaultItemName.</summary>
        public bool DirectoryStructure { get; set; } = true;

        /// <summary>The entry name CompressStream gives the stream's data.</summary>
        public string DefaultItemName { get; set; } = "default";

        /// <summary>
        /// Packs inStream as one entry named DefaultItemName and writes the archive over outStream.
        /// In Append mode outStream holds an archive already: the entry is added to it, replacing
        /// one of the same name.
        /// </summary>
        public void CompressStream(Stream inStream, Stream outStream)
        {
            var folder = Directory.CreateTempSubdirectory("sevenzip").FullName;
            var archivePath = Path.Combine(folder, "archive.7z");
            try
            {
                if (CompressionMode == CompressionMode.Append && outStream.Length > 0)
                {
                    outStream.Position = 0;
                    using (var existing = File.Create(archivePath))
                        outStream.CopyTo(existing);
                }

                RunSevenZip(inStream, archivePath);

                outStream.Position = 0;
                outStream.SetLength(0);
                using (var written = File.OpenRead(archivePath))
                    written.CopyTo(outStream);
                outStream.Flush();
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        private void RunSevenZip(Stream inStream, string archivePath)
        {
            var itemName = DefaultItemName.Replace('\\', '/');
            if (!DirectoryStructure)
                itemName = Path.GetFileName(itemName);

            var info = new ProcessStartInfo("7zz")
            {
                RedirectStandardInput = true,
                RedirectStandardError = true,
                UseShellExecute = false
            };
            // ArchiveFormat has one value, SevenZip, hence -t7z.
            foreach (var argument in new[] { "a", "-t7z", "-m0=" + CompressionMethod, "-mx=" + (int)CompressionLevel,
                         "-si" + itemName, "-y", "-bso0", "-bsp0", archivePath })
                info.ArgumentList.Add(argument);

            using (var process = Process.Start(info))
            {
                var errors = process.StandardError.ReadToEndAsync();
                inStream.CopyTo(process.StandardInput.BaseStream);
                process.StandardInput.Close();
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new IOException($"7zz could not write {archivePath} (exit code {process.ExitCode}): {errors.Result}");
            }
        }
    }
}
