/*
 * Forwards writes to a WriteStreamToDisk rooted at the same folder, creating that folder first
 * when it is missing.
 */
using System.IO;

namespace Launcher.Services.Updater
{
    public class WriteStreamToFolder : IWriteStream
    {
        private readonly string _folderPath;
        private readonly WriteStreamToDisk _fileWriter;

        public WriteStreamToFolder(string folderPath)
        {
            _folderPath = folderPath;
            _fileWriter = new WriteStreamToDisk(folderPath);
        }

        private void InnerWrite(Stream stream, string fileName, bool async = false)
        {
            if (!Directory.Exists(_folderPath))
            {
                Directory.CreateDirectory(_folderPath);
            }

            // Always calls the synchronous Write, so WriteAsync behaves exactly like Write here.
            _fileWriter.Write(stream, fileName);
        }

        public void Write(Stream stream, string fileName)
        {
            InnerWrite(stream, fileName, false);
        }

        public void WriteAsync(Stream stream, string fileName)
        {
            InnerWrite(stream, fileName, true);
        }
    }
}
