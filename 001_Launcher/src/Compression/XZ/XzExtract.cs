/*
 * Decompresses a whole xz byte array into a new memory stream and rewinds it to zero so it can be
 * read at once. The caller owns the returned stream.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using SharpCompress.Compressors.Xz;

namespace Compression.XZ
{
    /// <summary>
    /// Unpacks xz data.
    /// </summary>
    public class XzExtract
    {
        private readonly byte[] _data;

        public XzExtract(byte[] data)
        {
            _data = data;
        }

        public async Task<MemoryStream> ExtractAsync(CancellationToken cancellationToken)
        {
            var output = new MemoryStream();
            // Disposing the XZStream here ends the input side only; the output stream is returned
            // open.
            using (var xz = new XZStream(new MemoryStream(_data)))
            {
                await xz.CopyToAsync(output, cancellationToken);
            }
            output.Position = 0;
            return output;
        }
    }
}
