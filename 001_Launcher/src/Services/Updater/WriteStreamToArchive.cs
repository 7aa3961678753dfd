/*
 * Adds each written stream as a named entry in one 7z archive file, creating the archive on first
 * write and appending afterwards. Write and WriteAsync both end in the same synchronous
 * compression.
 */
using System.IO;
using SevenZip;
using CompressionMode = SevenZip.CompressionMode;

namespace Launcher.Services.Updater
{
    public class WriteStreamToArchive : IWriteStream
    {
        private readonly string _archivePath;

        public WriteStreamToArchive(string archivePath)
        {
            _archivePath = archivePath;
        }

        private void InnerWrite(Stream stream, string fileName, bool async = false)
        {
            CompressionMode mode = File.Exists(_archivePath) ? CompressionMode.Append : CompressionMode.Create;

            var compressor = new SevenZipCompressor();
            compressor.CompressionMode = mode;
            compressor.ArchiveFormat = OutArchiveFormat.SevenZip;
            compressor.CompressionMethod = CompressionMethod.Lzma;
            compressor.CompressionLevel = CompressionLevel.Low;
            compressor.PreserveDirectoryRoot = true;
            compressor.DirectoryStructure = true;
            // A raw stream carries no name, so the entry is named from fileName.
            compressor.DefaultItemName = fileName;


            // OpenOrCreate with ReadWrite keeps the existing archive contents so append mode can
            // extend them.
            using (FileStream archiveStream = new FileStream(_archivePath, FileMode.OpenOrCreate, FileAccess.ReadWrite))
            {
                compressor.CompressStream(stream, archiveStream);
            }
        }

        public void Write(Stream stream, string fileName)
        {
            InnerWrite(stream, fileName);
        }

        public void WriteAsync(Stream stream, string fileName)
        {
            InnerWrite(stream, fileName, true);
        }
    }
}
