/*
 * Streams one HTTP download into a caller-supplied stream while reporting progress. StartDownload
 * creates the client and waits only for headers, DownloadFileFromHttpResponseMessage checks the
 * status and reads the declared length, and ProcessContentStream copies the body in 8,192-byte
 * chunks, raising ProgressChanged periodically and once at the end, then hands the stream to
 * OnDownloadCompleted. The output stream is disposed once the copy ends, so an instance serves one
 * download.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Launcher.Services.Updater
{
    public class HttpClientDownloadWithProgress : IDisposable
    {
        private readonly string _downloadUrl;
        private readonly Stream _outStream;
        private HttpClient _httpClient;
        /// <summary>
        /// Stored by StartDownload so the later steps can check it between reads.
        /// </summary>
        private CancellationToken _cancellationToken;

        public delegate void ProgressChangedHandler(long? totalFileSize, long totalBytesDownloaded, double? progressPercentage);

        public event ProgressChangedHandler ProgressChanged;
        public event Action<Stream> OnDownloadCompleted;

        public HttpClientDownloadWithProgress(string downloadUrl, Stream outStream, Action<Stream> onDownloadCompleted = null)
        {
            _downloadUrl = downloadUrl;
            _outStream = outStream;
            OnDownloadCompleted = onDownloadCompleted;
        }

        public async Task StartDownload(CancellationToken cancellationToken)
        {
            _cancellationToken = cancellationToken;
            // A new client per call, and Dispose releases the latest one; the one-day timeout
            // replaces HttpClient's 100-second default for long downloads.
            _httpClient = new HttpClient { Timeout = TimeSpan.FromDays(1) };
            // ResponseHeadersRead returns once headers arrive, so the body is streamed rather than
            // buffered; the token is checked only after this returns.
            using (var response = await _httpClient.GetAsync(_downloadUrl, HttpCompletionOption.ResponseHeadersRead))
            {
                _cancellationToken.ThrowIfCancellationRequested();
                await DownloadFileFromHttpResponseMessage(response);
            }
        }

        private async Task DownloadFileFromHttpResponseMessage(HttpResponseMessage response)
        {
            response.EnsureSuccessStatusCode();

            // Null when no Content-Length is sent, which leaves the percentage null in every
            // report.
            var totalBytes = response.Content.Headers.ContentLength;

            using (var contentStream = await response.Content.ReadAsStreamAsync())
            {
                _cancellationToken.ThrowIfCancellationRequested();
                await ProcessContentStream(totalBytes, contentStream);
            }
        }

        private async Task ProcessContentStream(long? totalDownloadSize, Stream contentStream)
        {
            var totalBytesRead = 0L;
            var readCount = 0L;
            var buffer = new byte[8192];
            var isMoreToRead = true;

            // The caller's stream is disposed here, after OnDownloadCompleted runs or when a read,
            // write or cancellation throws.
            using (_outStream)
            {
                do
                {
                    _cancellationToken.ThrowIfCancellationRequested();
                    var bytesRead = await contentStream.ReadAsync(buffer, 0, buffer.Length, _cancellationToken);
                    // Zero bytes marks end of stream; the final report fires here even if no data
                    // came, and continue goes to the loop test, which now ends the loop.
                    if (bytesRead == 0)
                    {
                        isMoreToRead = false;
                        TriggerProgressChanged(totalDownloadSize, totalBytesRead);
                        continue;
                    }

                    await _outStream.WriteAsync(buffer, 0, bytesRead, _cancellationToken);

                    totalBytesRead += bytesRead;
                    readCount += 1;

                    // At most one report per 819,200 bytes; e.g. 250 chunks give reports after
                    // chunks 100 and 200 plus the final one.
                    if (readCount % 100 == 0)
                        TriggerProgressChanged(totalDownloadSize, totalBytesRead);
                }
                while (isMoreToRead);

                OnDownloadCompleted?.Invoke(_outStream);
            }
        }

        private void TriggerProgressChanged(long? totalDownloadSize, long totalBytesRead)
        {
            if (ProgressChanged == null)
                return;

            double? progressPercentage = null;
            if (totalDownloadSize.HasValue)
                progressPercentage = Math.Round((double)totalBytesRead / totalDownloadSize.Value * 100, 2);

            ProgressChanged(totalDownloadSize, totalBytesRead, progressPercentage);
        }

        public void Dispose()
        {
            _httpClient?.Dispose();
        }
    }
}
