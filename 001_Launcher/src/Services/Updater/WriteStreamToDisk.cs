/*
 * Copies a stream to a file at the base directory joined with a relative name, creating parent
 * folders first and replacing any existing file.
 */
using System;
using System.IO;
using Serilog;

namespace Launcher.Services.Updater
{
    public class WriteStreamToDisk : IWriteStream
    {
        private readonly string _baseDirectory;

        public WriteStreamToDisk(string baseDirectory)
        {
            _baseDirectory = baseDirectory;
        }

        private void InnerWrite(Stream stream, string fileName, bool async = false)
        {
            // The path is joined by interpolation with one separator; e.g. base C:\g and name
            // data\a.pak give C:\g\data\a.pak, whose folder C:\g\data is created if missing.
            string folderName = Path.GetDirectoryName(
                $"{_baseDirectory}{Path.DirectorySeparatorChar}{fileName}");

            if (!Directory.Exists(folderName))
                Directory.CreateDirectory(folderName);

            // The async flag only sets useAsync on the FileStream; the copy itself is synchronous
            // either way.
            using (FileStream fileStream = new FileStream(
                $"{_baseDirectory}{Path.DirectorySeparatorChar}{fileName}",
                FileMode.Create, FileAccess.Write, FileShare.None, bufferSize: 8192, useAsync: async))
            {
                // CopyTo starts at the source's current position, so a stream already read to its
                // end writes an empty file.
                stream.CopyTo(fileStream);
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
