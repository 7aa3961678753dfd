/*
 * Brings an install directory up to date by comparing a master patch list against the local
 * manifest.json and downloading every file that is missing or out of date. Initialize resets
 * per-run state, scans the directory into a manifest first when none exists and verification is
 * on, then fetches each mirror's list and the master list and stores the diff. StartUpdating runs
 * Initialize and drains the download queue one file at a time on a background task, extracting 7z
 * payloads after each download. All progress goes through one shared ProgressData object raised
 * via ProgressEvent, and manifests are written through the injected IWriteStream, the full master
 * manifest on success or a merged partial one on cancellation or failure.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Compression;
using Compression.PatchInformation;
using Compression.SevenZip;
using Compression.XZ;
using Newtonsoft.Json;
using PatcherLib;
using SevenZip;
using Launcher.Services.Updater;

namespace UriPatcher
{
    /// <summary>
    /// One instance is shared by reference with every ProgressEvent handler and overwritten in
    /// place, so a handler that keeps it sees later values rather than a snapshot.
    /// </summary>
    public class ProgressData
    {
        public UpdateInformation UpdateInformation { get; set; }
        public long CompletedBytes { get; set; }
        /// <summary>
        /// Bytes received for the file in progress; reset to 0 once that file's download returns.
        /// </summary>
        public long CurrentBytes { get; set; }
        public FileInformation CurrentFile { get; set; }
        /// <summary>
        /// Per-file speed preformatted with two decimals and an " Mbps" suffix, whereas TotalSpeed
        /// and TimeRemaining are raw numbers from the whole-run calculator.
        /// </summary>
        public string Speed { get; set; }
        public double TotalSpeed { get; set; }
        public double TimeRemaining { get; set; }
        public int DownloadedFileCount { get; set; }
        public string CurrentTask { get; set; }
        public string CurrentFileName { get; set; }
        public double CurrentFilePercentage { get; set; }
    }

    /// <summary>
    /// Verify reads _progressData, which only Initialize creates, so Initialize (also called by
    /// StartUpdating) has to run before Verify is called directly.
    /// </summary>
    public class UriPatcher : IPatcher
    {
        public class InstallDirectoryException : Exception
        {
            public string Path { get; set; }

            public InstallDirectoryException(string path) : base($"Install directory does not exist! (path='{path})'")
            {
                Path = path;
            }
        }

        public class CouldNotDownloadFileException : Exception
        {
            public string FileName;

            public CouldNotDownloadFileException(string fileName, Exception exception)
                : base($"Could not download file {fileName}.", exception)
            {
                FileName = fileName;
            }
        }

        private Stopwatch _stopwatch = Stopwatch.StartNew();
        /// <summary>
        /// Files fully handled in the current run; SaveCurrentManifest turns them into a partial
        /// manifest when a download is cancelled or fails.
        /// </summary>
        private IList<FileInformation> _completedFiles;
        private ProgressData _progressData;
        /// <summary>
        /// Null means no pending update: GetMasterPatchInformation returns null when nothing needs
        /// downloading, and FinishUpdate clears it after writing the manifest.
        /// </summary>
        private UpdateInformation _currentUpdateInformation;
        public event EventHandler<ProgressData> ProgressEvent;

        private class CouldNotFetchPatchInformationException : Exception
        {
            public PatchSource PatchSource;

            public CouldNotFetchPatchInformationException(PatchSource patchSource, Exception exception)
                : base($"Could not fetch patch information from update server {patchSource.PatchHostUrl}.", exception)
            {
                PatchSource = patchSource;
            }
        }

        /// <summary>
        /// Filled per mirror by GetUpdateInformation; file downloads themselves take their URLs
        /// from the master source.
        /// </summary>
        private readonly IDictionary<PatchSource, PatchManifest> _mirrorPatchData;
        private readonly bool _shouldVerify;
        /// <summary>
        /// When true, downloaded files go under an updateTemp subfolder of the base directory
        /// instead of the base directory itself.
        /// </summary>
        private readonly bool _isLauncher;

        /// <summary>
        /// Only stores the arguments; no network or disk work happens until Initialize.
        /// </summary>
        public UriPatcher(PatchSource masterSource, IList<PatchSource> mirrors, string baseDirectory, IWriteStream writeStream,
            bool shouldVerify, bool isLauncher = false)
        {
            _masterSource = masterSource;
            _mirrors = mirrors;
            _mirrorPatchData = new Dictionary<PatchSource, PatchManifest>();
            _baseDirectory = baseDirectory;
            _writeStream = writeStream;
            _shouldVerify = shouldVerify;
            _isLauncher = isLauncher;
        }

        /// <summary>
        /// Calling this again discards the progress object and completed-file list from any earlier
        /// run before querying the servers.
        /// </summary>
        public async Task Initialize()
        {
            _mirrorPatchData.Clear();

            foreach (var source in _mirrors)
            {
                _mirrorPatchData.Add(source, new PatchManifest());
            }

            _currentUpdateInformation = null;

            _progressData = new ProgressData
            {
                CompletedBytes = 0,
                CurrentBytes = 0,
                CurrentFile = null,
                CurrentTask = "Checking for update..."
            };

            _completedFiles = new List<FileInformation>();

            // _currentUpdateInformation was just cleared, so Verify does not take its early return
            // and a full scan builds the manifest the diff below compares against.
            var localManifest = GetLocalManifestFile(_baseDirectory);
            if (localManifest == null && _shouldVerify)
            {
                await Verify(CancellationToken.None);
            }

            await CheckForUpdate();
        }

        /// <summary>
        /// Handlers run synchronously on whichever thread reports progress, including the
        /// background download task and download callbacks.
        /// </summary>
        private void FireProgressEvent()
        {
            ProgressEvent?.Invoke(this, _progressData);
        }

        /// <summary>
        /// Fetches a patch list, decompresses it when its content is 7z or xz, and parses the
        /// result as UTF-8 JSON; any failure, parse errors included, is rethrown wrapped in
        /// CouldNotFetchPatchInformationException.
        /// </summary>
        private async Task<PatchManifest> DownloadPatchList(PatchSource patchSource)
        {
            var fileName = patchSource.PatchFileName;
            var host = patchSource.PatchHostUrl;

            try
            {
                var listFileData = DownloadPListFile(fileName, host, patchSource);

                if (listFileData == null)
                {
                    return null;
                }

                // The format is sniffed from the bytes, not the file name; any other type falls
                // through and is parsed as raw JSON.
                var fileType = new FileTypeChecker().GetFileType(listFileData);

                switch (fileType)
                {
                    case FileTypeChecker.FileType.SevenZip:
                        listFileData = (await new SevenZipExtract(listFileData).ExtractAsync(CancellationToken.None)).ToArray();
                        break;
                    case FileTypeChecker.FileType.Xz:
                        listFileData = (await new XzExtract(listFileData).ExtractAsync(CancellationToken.None)).ToArray();
                        break;
                }

                using (var stream = new MemoryStream(listFileData))
                using (var sr = new StreamReader(stream, Encoding.UTF8))
                {
                    return JsonSerializer.Create().Deserialize(sr, typeof(PatchManifest)) as PatchManifest;
                }
            }
            catch (Exception e)
            {
                throw new CouldNotFetchPatchInformationException(patchSource, e);
            }
        }

        /// <summary>
        /// Mirrors are fetched one after another, so a failing mirror aborts the whole check before
        /// the master list is read.
        /// </summary>
        private async Task<UpdateInformation> GetUpdateInformation(CancellationToken? cancellationToken = null)
        {
            // Fails before any network request when the install directory is blank or missing.
            if (string.IsNullOrWhiteSpace(_baseDirectory) || !Directory.Exists(_baseDirectory))
            {
                throw new InstallDirectoryException(_baseDirectory);
            }

            foreach (var patchSource in _mirrors)
            {
                cancellationToken?.ThrowIfCancellationRequested();

                var data = await DownloadPatchList(patchSource);
                _mirrorPatchData[patchSource] = data;
            }

            cancellationToken?.ThrowIfCancellationRequested();

            return await GetMasterPatchInformation(_masterSource, cancellationToken);
        }

        private PatchManifest GetLocalManifestFile(string directory)
        {
            var manifestFilePath = Path.Combine(directory, "manifest.json");
            if (!File.Exists(manifestFilePath))
            {
                //manifest.json DOES NOT EXIST, PROBABLY NEW INSTALL
                return null;
            }


            using (var sr = File.OpenText(manifestFilePath))
            {
                return new JsonSerializer().Deserialize(sr, typeof(PatchManifest)) as PatchManifest;
            }
        }

        /// <summary>
        /// With no local manifest an empty one is substituted, so every file on the server counts
        /// as missing and is queued.
        /// </summary>
        private async Task<UpdateInformation> GetMasterPatchInformation(PatchSource source, CancellationToken? cancellationToken = null)
        {
            cancellationToken?.ThrowIfCancellationRequested();

            var masterPatchData = await DownloadPatchList(source);
            cancellationToken?.ThrowIfCancellationRequested();

            var ourPatchData = GetLocalManifestFile(_baseDirectory);

            if (ourPatchData == null)
            {
                ourPatchData = new PatchManifest();
                ourPatchData.FileList = new Dictionary<string, FileInformation>();
            }

            var files = GetUpdatedFiles(masterPatchData, ourPatchData, out var bytesToDownload,
                out var filesToDelete);

            // A diff with files to delete but none to download still returns null, so it is
            // reported as no update.
            if (files.Count == 0)
                return null;

            return new UpdateInformation
            {
                PatchManifest = masterPatchData,
                FilesToDownload = files,
                FilesToDelete = filesToDelete,
                TotalBytesToDownload = bytesToDownload
            };
        }

        /// <summary>
        /// Reads only the result of the last check and never contacts the server.
        /// </summary>
        public bool IsUpdateAvailable()
        {
            if (_currentUpdateInformation?.FilesToDownload != null)
            {
                return _currentUpdateInformation.FilesToDownload.Count > 0;
            }

            return false;
        }

        /// <summary>
        /// Re-fetches every mirror list and the master list before answering.
        /// </summary>
        public async Task<bool> CheckAndReturnIfUpdateAvailable()
        {
            await CheckForUpdate();

            if (_currentUpdateInformation?.FilesToDownload != null)
            {
                return _currentUpdateInformation.FilesToDownload.Count > 0;
            }

            return false;
        }

        private async Task CheckForUpdate()
        {
            var information = await GetUpdateInformation();
            _currentUpdateInformation = information;
        }

        /// <summary>
        /// Because Initialize re-checks, an earlier check's result is never reused; when nothing
        /// needs downloading the method returns without raising a progress event of its own.
        /// </summary>
        public async Task StartUpdating(CancellationToken cancellationToken)
        {
            try
            {
                await Initialize();

                if (_currentUpdateInformation == null)
                {
                    _progressData.UpdateInformation = null;
                    return;
                }
                _progressData.UpdateInformation = _currentUpdateInformation;
                FireProgressEvent();

                cancellationToken.ThrowIfCancellationRequested();

                _progressData.CurrentTask = "Downloading patch...";

                await BeginDownload(cancellationToken);
            }
            catch (EndOfStreamException e)
            {
                // Only EndOfStreamException is rewrapped; every other exception propagates
                // unchanged.
                throw new Exception("End of stream found. Host is likely using a pre version 1.1.0.0 patch system", e);
            }

        }

        /// <summary>
        /// The FilesToDownload queue is consumed by Dequeue, so after a run it is empty and the
        /// files are not downloaded twice.
        /// </summary>
        private async Task BeginDownload(CancellationToken cancellationToken)
        {
            var downloadList = _currentUpdateInformation?.FilesToDownload;
            if (downloadList == null)
            {
                return;
            }

            cancellationToken.ThrowIfCancellationRequested();
            var factory = new TaskFactory();

            var task = factory.StartNew(() =>
            {
                // totalDownloaded counts compressed sizes of finished files, so adding the current
                // file's received bytes gives run-wide progress; e.g. finished files of 300 and
                // 200 bytes plus 50 received of a third gives 550 out of TotalBytesToDownload.
                long totalBytesToDownload = _currentUpdateInformation.TotalBytesToDownload;
                var totalDownloadCalc = new SpeedCalculator(2000);
                var totalDownloaded = 0L;

                while (downloadList.Count > 0)
                {
                    var file = downloadList.Dequeue();
                    _progressData.CurrentFile = file;
                    FireProgressEvent();

                    Download(file, (totalFileSize, totalBytesDownloaded, progressPercentage) =>
                    {
                        var totalDownloadedBytes = totalDownloaded + totalBytesDownloaded;
                        
                        totalDownloadCalc.AddSnapshot(totalDownloadedBytes, totalBytesToDownload);

                        _progressData.TotalSpeed = totalDownloadCalc.SpeedMbs;
                        _progressData.TimeRemaining = totalDownloadCalc.RemainingTime;

                    }, cancellationToken);

                    // Adds the manifest's compressed size rather than the bytes actually received,
                    // keeping the running total on the same scale as TotalBytesToDownload.
                    totalDownloaded += file.Compressed;
                    
                    cancellationToken.ThrowIfCancellationRequested(); //if cancelled stop downloading.
                }
            }, cancellationToken);

            await task;

            // Reached only when the background task finishes without exception, so a cancelled or
            // failed run never writes the full master manifest.
            FinishUpdate();
        }

        /// <summary>
        /// Writing the master manifest as manifest.json makes the next diff treat every server file
        /// as current.
        /// </summary>
        private void FinishUpdate()
        {
            _progressData.CurrentTask = "Fetching manifest...";

            //Write patch list to disk...

            var manifestBytes = GetSerializedFileBytes(_currentUpdateInformation.PatchManifest);

            _writeStream.Write(new MemoryStream(manifestBytes), "manifest.json");

            _progressData.CurrentTask = "Cleaning up...";
            _progressData.CurrentFile = null;

            // Clearing both references makes IsUpdateAvailable return false until the next check.
            _currentUpdateInformation = _progressData.UpdateInformation = null;
        }

        /// <summary>
        /// Serializes to JSON and returns the text as bytes in StreamWriter's default UTF-8 without
        /// a byte order mark.
        /// </summary>
        private byte[] GetSerializedFileBytes<T>(T data)
        {
            var serializedData = JsonConvert.SerializeObject(data);

            byte[] bytes = null;

            using (var ms = new MemoryStream())
            {
                // The writer is never disposed, so Flush is what pushes the buffered text into ms
                // before ToArray copies it.
                var sw = new StreamWriter(ms);
                sw.Write(serializedData);
                sw.Flush();
                ms.Position = 0;
                bytes = ms.ToArray();
            }

            return bytes;
        }

        /// <summary>
        /// Deletes every file in FilesToDelete by its local path as stored, without joining it to
        /// the base directory.
        /// </summary>
        private void CleanUp(UpdateInformation updateInformation)
        {
            foreach (var file in updateInformation.FilesToDelete)
            {
                File.Delete(file.FilePathAndNameLocal);
            }
        }

        /// <summary>
        /// Streams one file into a .tmp file beside its target, blocking until the download
        /// completes or the token cancels it; cancellation is swallowed here after saving a partial
        /// manifest.
        /// </summary>
        private void Download(FileInformation info, HttpClientDownloadWithProgress.ProgressChangedHandler onProgress, CancellationToken cancellationToken)
        {
            // Separators are normalised and leading slashes dropped; e.g. a remote path
            // \data\a.pak becomes data/a.pak and is appended directly, so the host URL has to
            // supply the separating slash.
            var fileNameLocal = info.FilePathAndNameLocal.Replace("\\", "/").TrimStart('/');
            var fileNameRemote = info.FilePathAndNameRemote.Replace("\\", "/").TrimStart('/');
            var source = new Uri(_masterSource.PatchHostUrl + fileNameRemote);

            try
            {
                _progressData.CurrentFileName = info.FilePathAndNameLocal;
                _progressData.CurrentTask = "Downloading file...";

                FireProgressEvent();

                var directory = _baseDirectory;

                if (_isLauncher)
                {
                    //PUT FILES IN UPDATE TEMP DIRECTORY, SO WE CAN ROLL BACK IF NEED BE
                    directory = Path.Combine(directory, "updateTemp");
                }

                // The target keeps the local relative path under the chosen directory with .tmp
                // appended; e.g. local path maps\x.dat gives directory\maps\x.dat.tmp.
                string folderName = Path.Combine(directory, Path.GetDirectoryName(info.FilePathAndNameLocal));
                var fileName = folderName + Path.DirectorySeparatorChar + Path.GetFileName(info.FilePathAndNameLocal) + ".tmp";

                // Rejects local paths that resolve outside the directory, such as ones with ..
                // segments, before any folder or file is created.
                if (!IsInsideDirectory(directory, fileName))
                    throw new InvalidDataException($"File path '{info.FilePathAndNameLocal}' is outside the install directory.");

                if (!Directory.Exists(folderName))
                    Directory.CreateDirectory(folderName);

                // FileMode.Create truncates any leftover .tmp file from an earlier attempt.
                var dlStream = new FileStream(fileName, FileMode.Create);
                using (var client = new HttpClientDownloadWithProgress(source.ToString(), dlStream))
                {
                    // Subscribed first, so run-wide totals are updated before the per-file handler
                    // below raises the progress event.
                    client.ProgressChanged += onProgress;

                    var speedCalc = new SpeedCalculator();
                    client.ProgressChanged += (totalFileSize, totalBytesDownloaded, progressPercentage) =>
                    {
                        _progressData.CurrentBytes = totalBytesDownloaded;
                        // A null percentage, meaning the size is unknown, is reported as 0, and
                        // the speed calculator is only fed when the size is known.
                        _progressData.CurrentFilePercentage = progressPercentage ?? 0;
                        
                        if(totalFileSize != null)
                            speedCalc.AddSnapshot(_progressData.CurrentBytes, (long) totalFileSize);
                        
                        _progressData.Speed = $"{speedCalc.SpeedMbs.ToString("#,##0.00")} Mbps";

                        FireProgressEvent();
                    };

                    // The asynchronous extraction is blocked on, so it finishes inside this
                    // callback.
                    client.OnDownloadCompleted += (completedStream) =>
                    {
                        //Check if file is still compressed, if it is decompress it...
                        var decompressDataFeed = (FileStream) completedStream;
                        OnFileStreamDownloadComplete(fileName, info, fileNameLocal, decompressDataFeed, cancellationToken).GetAwaiter().GetResult();
                    };

                    _stopwatch = Stopwatch.StartNew();
                    // Wait with the token throws OperationCanceledException on cancellation
                    // instead of returning.
                    client.StartDownload(cancellationToken).Wait(cancellationToken); //Will await for all downloads to finish or it'll get cancelled.
                    _stopwatch.Stop();

                    // Counters move only after a completed download, so a failed file adds nothing
                    // to CompletedBytes or DownloadedFileCount.
                    _progressData.DownloadedFileCount++;
                    _progressData.CompletedBytes += info.Compressed;
                    _progressData.CurrentBytes = 0;

                    FireProgressEvent();
                }
            }
            catch (TaskCanceledException)
            {
                //User cancelled update, save manifest so it doesn't download the files again.
                SaveCurrentManifest(_completedFiles);
            }
            catch (Exception)
            {
                // Any other failure also records the files finished so far before rethrowing.
                SaveCurrentManifest(_completedFiles);
                throw;
            }
        }

        /// <summary>
        /// Appending a separator to the root stops a sibling such as C:\game2\a from matching
        /// C:\game; the ordinal comparison is case-sensitive, so a differently cased equivalent
        /// path is rejected.
        /// </summary>
        private static bool IsInsideDirectory(string directory, string path)
        {
            var root = Path.GetFullPath(directory)
                           .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
                       + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.Ordinal);
        }

        /// <summary>
        /// Only 7z payloads are extracted; every file, extracted or not, is then recorded as
        /// completed.
        /// </summary>
        private async Task OnFileStreamDownloadComplete(string filePath, FileInformation info, string fileNameLocal, FileStream dlStream, CancellationToken cancellationToken)
        {
            var fileType = new FileTypeChecker().GetFileType(dlStream);

            if (fileType == FileTypeChecker.FileType.SevenZip)
            {
                _progressData.CurrentTask = "Extracting file...";

                var extract = new SevenZipExtract(dlStream);
                extract.OnExtractProgress += (sender, args) =>
                {
                    _progressData.CurrentFilePercentage = ((PercentDoneEventArgs) args).PercentDone;
                    FireProgressEvent();
                };

                var filePathClean = filePath.Replace("/", "\\");
                // Drops the four-character .tmp suffix, e.g. C:\game\a.pak.tmp becomes
                // C:\game\a.pak, which is the extraction target.
                filePathClean = filePathClean.Substring(0, filePathClean.Length - 4);


                var task = extract.ExtractAsyncFile(filePathClean, cancellationToken);

                task.Wait(cancellationToken);

                var stream = task.Result;

                stream.Dispose();

                //Delete tmp file...
                if (dlStream.Name.EndsWith(".tmp"))
                    File.Delete(dlStream.Name);

                //Attempt to collect garbage since we downloaded files and extracted them...
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
            }

            _completedFiles.Add(info);
        }

        /// <summary>
        /// In-memory variant: a 7z buffer is extracted fully into memory and the result written
        /// through the write stream, with slashes turned into backslashes only on that path.
        /// </summary>
        private void OnMemoryStreamDownloadComplete(FileInformation info, string fileNameLocal, MemoryStream dlStream, CancellationToken cancellationToken)
        {
            // ToArray copies the whole stream regardless of its position, so type detection sees
            // the first bytes.
            var buffer = dlStream.ToArray();

            var fileType = new FileTypeChecker().GetFileType(buffer);

            if (fileType == FileTypeChecker.FileType.SevenZip)
            {
                _progressData.CurrentTask = "Extracting file...";

                var extract = new SevenZipExtract(dlStream);
                extract.OnExtractProgress += (sender, args) =>
                {
                    _progressData.CurrentFilePercentage = ((PercentDoneEventArgs) args).PercentDone;
                };

                var task = extract.ExtractAsync(cancellationToken);

                task.Wait(cancellationToken);
                var returnStream = task.Result;

                buffer = returnStream.ToArray();
                fileNameLocal = fileNameLocal.Replace("/", "\\");

                dlStream.Dispose();
                returnStream.Dispose();

                //Attempt to collect garbage since we downloaded files and extracted them...
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
            }

            _writeStream.Write(new MemoryStream(buffer), fileNameLocal);

            _completedFiles.Add(info);
        }

        /// <summary>
        /// Builds a manifest from the files finished this run and fills every other entry from the
        /// existing manifest.json; e.g. existing entries a and b with only a just completed yields
        /// the new a plus the old b.
        /// </summary>
        private void SaveCurrentManifest(IEnumerable<FileInformation> completedFiles)
        {
            var manifest = new ManifestFactory().Create(completedFiles);
            var current = GetLocalManifestFile(_baseDirectory);

            if (current != null)
            {
                foreach (var fileInformation in current.FileList)
                {
                    // A file completed in this run keeps its new entry.
                    if (!manifest.FileList.ContainsKey(fileInformation.Value.FilePathAndNameLocal))
                    {
                        manifest.FileList.Add(fileInformation.Value.FilePathAndNameLocal, fileInformation.Value);
                    }
                }
            }

            var manifestBytes = GetSerializedFileBytes(manifest);

            _writeStream.Write(new MemoryStream(manifestBytes), "manifest.json");
        }

        /// <summary>
        /// Downloads a file list from the patch mirror.
        /// Patch list is a .7z or .xz file.
        /// </summary>
        /// <returns>The byte data of the file.</returns>
        private byte[] DownloadPListFile(string fileName, string host, PatchSource patchSource)
        {
            // Backslashes become forward slashes for the URL; host and name are concatenated
            // directly, so the host needs its own trailing slash.
            fileName = fileName.Replace("\\", "/");

            using (var client = new WebClient())
            {
                // The mirror's user name and password are sent as credentials with the request.
                client.Credentials = new NetworkCredential(patchSource.UserName, patchSource.Password);

                return client.DownloadData(host + fileName);
            }
        }

        /// <summary>
        /// Builds the manifest file from the files in the install directory.
        /// </summary>
        public Task Verify(CancellationToken cancellationToken)
        {
            //Stop verifying clientside if an update is available.
            if (_currentUpdateInformation != null)
            {
                // Returns an already completed task, so an awaiting caller continues immediately
                // without a scan.
                return Task.FromResult(false);
            }

            // The token only stops the scan from starting, since the scan itself never checks it.
            var factory = new TaskFactory();
            return factory.StartNew(() =>
            {
                _progressData.CurrentTask = "Verifying files...";
                FireProgressEvent();

                var blacklistedFileHandler =
                    new ManifestFactory(new List<string> { "debug.log", "errors.txt" });

                var manifest = blacklistedFileHandler.Create(_baseDirectory, (current, total, name) =>
                {
                    // Percent is current over total times 100, e.g. 25 of 200 gives 12.5; with
                    // total and current both 0, float division yields NaN.
                    var percent = ((float) current / (float) total) * 100;
                    _progressData.CurrentFilePercentage = percent;
                    _progressData.CurrentFileName = name;
                    FireProgressEvent();
                });

                var manifestBytes = GetSerializedFileBytes(manifest);

                _writeStream.Write(new MemoryStream(manifestBytes), "manifest.json");
            }, cancellationToken);
        }
        private readonly IList<PatchSource> _mirrors;
        private readonly string _baseDirectory;
        private readonly IWriteStream _writeStream;
        /// <summary>
        /// Supplies the authoritative patch list and the base URL of every file download.
        /// </summary>
        private readonly PatchSource _masterSource;

        /// <summary>
        /// Gets the updated files between the server patch data and the client patch data.
        /// </summary>
        /// <param name="serverManifest">Data to compare against.</param>
        /// <param name="ourManifest">Our manifest data.</param>
        /// <param name="bytesToDownload">Total compressed bytes to download. (out)</param>
        /// <param name="filesToDelete">Files that must be deleted. (out)</param>
        /// <returns>A collection of files that must be updated.</returns>
        private Queue<FileInformation> GetUpdatedFiles(PatchManifest serverManifest, PatchManifest ourManifest, out long bytesToDownload,
            out Queue<FileInformation> filesToDelete)
        {
            bytesToDownload = 0L;
            var returnFiles = new Queue<FileInformation>();
            filesToDelete = new Queue<FileInformation>();

            var comparator = new ManifestComparator(serverManifest, ourManifest);
            var statuses = comparator.GetFileStatuses();

            // e.g. two queued files of 1,000 and 2,500 compressed bytes give a bytesToDownload of
            // 3,500.
            foreach (var status in statuses)
            {
                switch (status.Value)
                {
                    // Exists puts a file in the delete queue, DoesntExist and NeedsUpdate put it
                    // in the download queue, and any other status throws.
                    case ManifestFileStatus.Exists:
                        filesToDelete.Enqueue(status.Key);
                        break;
                    case ManifestFileStatus.DoesntExist:
                        returnFiles.Enqueue(status.Key);
                        bytesToDownload += status.Key.Compressed;
                        break;
                    case ManifestFileStatus.NeedsUpdate:
                        returnFiles.Enqueue(status.Key);
                        bytesToDownload += status.Key.Compressed;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            return returnFiles;
        }
    }
}
