/*
 * Exercises the patch library pieces on their own: writing and reading 7z archives, unpacking xz,
 * telling the two formats apart by their leading bytes, building and comparing file manifests,
 * downloading over HTTP with progress, and computing transfer speed. Each test uses its own
 * temporary folder or loopback listener, so none depends on another.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Compression;
using Compression.PatchInformation;
using Compression.SevenZip;
using Compression.XZ;
using Launcher.Services.Updater;
using PatcherLib;
using SharpCompress.Archives.SevenZip;
using SevenZip;
using Xunit;

namespace Launcher.Tests
{
    public class PatchLibraryTests
    {
        /// <summary>
        /// Creates a new unique folder under the system temp path on each call, so archives and
        /// manifests from different tests never mix.
        /// </summary>
        private static string TempFolder() => Directory.CreateTempSubdirectory("patchlib").FullName;
        private static MemoryStream Text(string text) => new MemoryStream(Encoding.UTF8.GetBytes(text));

        [Fact]
        public async Task WriteStreamToArchive_CreatesThenAppends_SevenZipExtractReadsBack()
        {
            var folder = TempFolder();
            var archivePath = Path.Combine(folder, "x.7z");
            new WriteStreamToArchive(archivePath).Write(Text("first"), "a.txt");
            // The second writer opens the existing archive and appends, so the archive ends up
            // with both entries in write order.
            new WriteStreamToArchive(archivePath).Write(Text("second"), "Data/b.txt");

            using (var archive = SevenZipArchive.Open(archivePath))
            {
                Assert.Equal(new[] { "a.txt", "Data/b.txt" }, archive.Entries.Select(e => e.Key));
                using var reader = new StreamReader(archive.Entries.Last().OpenEntryStream());
                Assert.Equal("second", reader.ReadToEnd());
            }

            var source = File.OpenRead(archivePath);
            // Built from a stream; the CanRead check further down shows the extractor closes that
            // stream when it is done.
            var extract = new SevenZipExtract(source);
            var percents = new List<byte>();
            extract.OnExtractProgress += (sender, args) => percents.Add(((PercentDoneEventArgs)args).PercentDone);
            // Extracts the first entry, 'first', both into the returned stream and to the given
            // file path, and the last progress value reported must be 100.
            using (var output = await extract.ExtractAsyncFile(Path.Combine(folder, "out.txt").Replace('/', '\\'), CancellationToken.None))
                Assert.Equal("first", new StreamReader(output).ReadToEnd());

            Assert.Equal("first", File.ReadAllText(Path.Combine(folder, "out.txt")));
            Assert.Equal(100, percents.Last());
            Assert.False(source.CanRead);
            // The byte-array constructor gives the same result without a file.
            var fromBytes = await new SevenZipExtract(File.ReadAllBytes(archivePath)).ExtractAsync(CancellationToken.None);
            Assert.Equal("first", Encoding.UTF8.GetString(fromBytes.ToArray()));
        }

        [Fact]
        public async Task XzExtract_UnpacksXzData()
        {
            var data = Convert.FromBase64String("/Td6WFoAAAFpIt42AgAhARoAAADMkDPpAQAEaGkgeHoAAAAAJF41RgABGQW86OzLkEKZDQEAAAAAAVla");
            // The result is a memory stream, read back as UTF-8 and compared with the expected
            // text.
            var output = await new XzExtract(data).ExtractAsync(CancellationToken.None);
            Assert.Equal("hi xz", Encoding.UTF8.GetString(output.ToArray()));
        }

        [Theory]
        [InlineData(new byte[] { 0x37, 0x7A, 0xBC, 0xAF, 0x27, 0x1C, 0, 4 }, FileTypeChecker.FileType.SevenZip)]
        [InlineData(new byte[] { 0xFD, 0x37, 0x7A, 0x58, 0x5A, 0, 0, 1 }, FileTypeChecker.FileType.Xz)]
        [InlineData(new byte[] { 0x7B, 0x22, 0x46, 0x69, 0x6C, 0x65, 0x22 }, FileTypeChecker.FileType.Unknown)]
        [InlineData(new byte[] { 0x37, 0x7A, 0xBC }, FileTypeChecker.FileType.Unknown)]
        public void FileTypeChecker_KnowsSevenZipAndXzBySignature_FromBytesAndFromAStreamAtItsEnd(byte[] data, FileTypeChecker.FileType expected)
        {
            // Writing leaves the stream at its end, so the checker must read from the start
            // itself; the position check shows it leaves the stream where it found it.
            var stream = new MemoryStream();
            stream.Write(data);

            // Both overloads must agree; the three-byte case shows that a cut-short signature is
            // not accepted.
            Assert.Equal(expected, new FileTypeChecker().GetFileType(data));
            Assert.Equal(expected, new FileTypeChecker().GetFileType(stream));
            Assert.Equal(data.Length, stream.Position);
        }

        [Fact]
        public void ManifestFactory_ListsAFolderLessBlacklistAndManifest_WithRelativePathsSizesHashes()
        {
            var folder = TempFolder();
            Directory.CreateDirectory(Path.Combine(folder, "Data"));
            foreach (var name in new[] { "Data/x.dat", "debug.log", "manifest.json", "abc.txt" })
                File.WriteAllText(Path.Combine(folder, name), "abc");
            var progress = new List<(int, int, string)>();

            // debug.log is blacklisted and manifest.json is left out as well, so of four files two
            // are listed, and progress is reported as (1, 2) and then (2, 2).
            var manifest = new ManifestFactory(new List<string> { "debug.log" }).Create(folder, (current, total, name) => progress.Add((current, total, name)));

            // Keys are relative paths with forward slashes; they are sorted because the
            // dictionary's order is not fixed.
            Assert.Equal(new[] { "Data/x.dat", "abc.txt" }, manifest.FileList.Keys.OrderBy(k => k, StringComparer.Ordinal));
            var file = manifest.FileList["Data/x.dat"];
            // The size is the byte count of "abc", which is 3; the hash is a fixed expected hex
            // digest of that content.
            Assert.Equal(("Data/x.dat", 3L), (file.FilePathAndNameLocal, file.Size));
            Assert.Equal("ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad", file.Hash);
            Assert.Equal(new[] { 1, 2 }, progress.Select(p => p.Item1));
            Assert.All(progress, p => Assert.Equal(2, p.Item2));
        }

        [Theory]
        [InlineData(null, null, ManifestFileStatus.DoesntExist)]
        [InlineData(5L, "h", ManifestFileStatus.Exists)]
        [InlineData(5L, "other", ManifestFileStatus.NeedsUpdate)]
        [InlineData(6L, "h", ManifestFileStatus.NeedsUpdate)]
        public void ManifestComparator_GivesEachServerFileItsStatus(long? ourSize, string ourHash, ManifestFileStatus expected)
        {
            var factory = new ManifestFactory();
            var serverFile = new FileInformation { FilePathAndNameLocal = "Data/x.dat", Size = 5, Hash = "h" };
            // A null size means the local side does not have the file at all.
            var ourFiles = ourSize == null
                ? new FileInformation[0]
                : new[] { new FileInformation { FilePathAndNameLocal = "Data/x.dat", Size = ourSize.Value, Hash = ourHash } };

            // Every case yields exactly one entry per server file, even DoesntExist, and it is
            // keyed by the same server FileInformation object.
            var status = Assert.Single(new ManifestComparator(factory.Create(new[] { serverFile }), factory.Create(ourFiles)).GetFileStatuses());

            Assert.Same(serverFile, status.Key);
            Assert.Equal(expected, status.Value);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public async Task HttpClientDownloadWithProgress_ReportsBytesAndPercentage_OnlyWithAContentLength(bool withLength)
        {
            var body = new byte[300_000];
            new Random(1).NextBytes(body);
            // Binding to port 0 makes the system pick a free port, which is then released and
            // handed to HttpListener.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            using var listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            var serving = Task.Run(async () =>
            {
                var context = await listener.GetContextAsync();
                // With a length, the client can report a total and a percentage; chunked transfer
                // sends no length, so both must come through as null.
                if (withLength)
                    context.Response.ContentLength64 = body.Length;
                else
                    context.Response.SendChunked = true;
                await context.Response.OutputStream.WriteAsync(body);
                context.Response.Close();
            });

            var output = new MemoryStream();
            byte[] completed = null;
            var reports = new List<(long?, long, double?)>();
            // The completion callback gets the output stream and copies its bytes for the
            // comparison below.
            using (var client = new HttpClientDownloadWithProgress(url, output, stream => completed = ((MemoryStream)stream).ToArray()))
            {
                client.ProgressChanged += (total, done, percent) => reports.Add((total, done, percent));
                await client.StartDownload(CancellationToken.None);
            }
            await serving;

            Assert.Equal(body, completed);
            // The last report is (300000, 300000, 100) with a length and (null, 300000, null)
            // without one.
            Assert.Equal((withLength ? body.Length : (long?)null, (long)body.Length, withLength ? 100 : (double?)null), reports.Last());
            // The output stream is closed by the time the client has been disposed.
            Assert.False(output.CanRead);
        }

        [Fact]
        public void SpeedCalculator_GivesSpeedInEachUnit_AndTimeLeftAtThatSpeed()
        {
            var calculator = new SpeedCalculator(10);
            // The sleeps make the time between snapshots non-zero, so the speed comes out positive
            // and finite.
            Thread.Sleep(20);
            calculator.AddSnapshot(1000, 10_000);
            Thread.Sleep(20);
            calculator.AddSnapshot(3000, 10_000);

            // Speed is bytes per millisecond (KB/s); 7000 bytes left take 7000 / speed ms.
            Assert.True(calculator.SpeedKBs > 0);
            // Dividing KB/s by 125 gives megabits per second, and dividing by 1000 gives megabytes
            // per second; for example, 1000 KB/s is 8 Mb/s and 1 MB/s.
            Assert.Equal(calculator.SpeedKBs / 125.0, calculator.SpeedMbs, 9);
            Assert.Equal(calculator.SpeedKBs / 1000.0, calculator.SpeedMBs, 9);
            // The extra division by 1000 turns milliseconds into seconds: at 100 bytes per ms, the
            // 7000 bytes left take 70 ms, or 0.07 s.
            Assert.Equal(7000 / calculator.SpeedKBs / 1000.0, calculator.RemainingTime, 6);
        }
    }
}
