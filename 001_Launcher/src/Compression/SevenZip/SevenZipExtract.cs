using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SharpCompress.Archives.SevenZip;
using SharpCompress.Readers;
using PercentDoneEventArgs = global::SevenZip.PercentDoneEventArgs;

namespace Compression.SevenZip
{
    /// <summary>
    /// Unpacks the first file entry of a 7z archive. The source stream is read from its start and
    /// disposed once the entry is out.
    /// </summary>
    public class SevenZipExtract
    {
        private readonly Stream _source;

        /// <summary>Raised as the entry is written; the arguments are PercentDoneEventArgs.</summary>
        public event EventHandler OnExtractProgress;

        public SevenZipExtract(byte[] data) : this(new MemoryStream(data))
        {
        }

        public SevenZipExtract(Stream source)
        {
            _source = source;
        }

        public async Task<MemoryStream> ExtractAsync(CancellationToken cancellationToken)
        {
            var output = new MemoryStream();
            await ExtractTo(output, cancellationToken);
            output.Position = 0;
            return output;
        }

        /// <summary>
        /// Writes the entry to path, which may use '\' or '/' separators, and returns the written
        /// file positioned at its start; the caller disposes it.
        /// </summary>
        public async Task<Stream> ExtractAsyncFile(string path, CancellationToken cancellationToken)
        {
            var output = new FileStream(path.Replace('\\', Path.DirectorySeparatorChar), FileMode.Create, FileAccess.ReadWrite);
            try
            {
                await ExtractTo(output, cancellationToken);
            }
            catch
            {
                output.Dispose();
                throw;
            }
            output.Position = 0;
            return output;
        }

        private async Task ExtractTo(Stream output, CancellationToken cancellationToken)
        {
            using (_source)
            {
                _source.Position = 0;
                using (var archive = SevenZipArchive.Open(_source, new ReaderOptions { LeaveStreamOpen = true }))
                {
                    var entry = archive.Entries.First(e => !e.IsDirectory);
                    using (var entryStream = await entry.OpenEntryStreamAsync(cancellationToken))
                    {
                        var buffer = new byte[81920];
                        long written = 0;
                        var lastPercent = -1;
                        int read;
                        while ((read = await entryStream.ReadAsync(buffer, 0, buffer.Length, cancellationToken)) > 0)
                        {
                            await output.WriteAsync(buffer, 0, read, cancellationToken);
                            written += read;
                            var percent = (int)(written * 100 / Math.Max(entry.Size, 1));
                            if (percent != lastPercent)
                            {
                                lastPercent = percent;
                                OnExtractProgress?.Invoke(this, new PercentDoneEventArgs((byte)percent));
                            }
                        }
                    }
                }
            }
        }
    }
}
