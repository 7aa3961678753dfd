using System;
using System.IO;

namespace Compression
{
    /// <summary>
    /// Tells 7z and xz data apart by the signature at their start.
    /// </summary>
    public class FileTypeChecker
    {
        public enum FileType
        {
            Unknown,
            SevenZip,
            Xz
        }

        private static readonly byte[] SevenZipSignature = { 0x37, 0x7A, 0xBC, 0xAF, 0x27, 0x1C };
        private static readonly byte[] XzSignature = { 0xFD, 0x37, 0x7A, 0x58, 0x5A, 0x00 };

        public FileType GetFileType(byte[] data)
        {
            return GetFileType(data.AsSpan());
        }

        /// <summary>
        /// Reads the signature from the start of the stream, wherever its position is, and puts
        /// the position back, so a stream just written to can be checked and then read.
        /// </summary>
        public FileType GetFileType(Stream stream)
        {
            var position = stream.Position;
            var header = new byte[SevenZipSignature.Length];
            try
            {
                stream.Position = 0;
                var read = stream.ReadAtLeast(header, header.Length, false);
                return GetFileType(header.AsSpan(0, read));
            }
            finally
            {
                stream.Position = position;
            }
        }

        private static FileType GetFileType(ReadOnlySpan<byte> data)
        {
            if (data.StartsWith(SevenZipSignature))
                return FileType.SevenZip;
            if (data.StartsWith(XzSignature))
                return FileType.Xz;
            return FileType.Unknown;
        }
    }
}
