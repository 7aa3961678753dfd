// Stands in for the game's patch server (not shipped): packs each file of a game folder into its
// own 7z archive with the launcher's WriteStreamToArchive, writes the patch list (a PatchManifest)
// beside them, and serves both over HTTP on 127.0.0.1.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Launcher.Services.Updater;
using Newtonsoft.Json;
using PatcherLib;

namespace PatchHost
{
    public sealed class PatchServer : IDisposable
    {
        public const string DefaultPatchListName = "PatchList.7z";

        private readonly string _gameFolder;
        private readonly HttpListener _listener = new HttpListener();

        /// <summary>The patch host URL, ending in '/': http://127.0.0.1:PORT/.</summary>
        public string Url { get; }

        /// <summary>The patch list's name under Url; packed as 7z when it ends in ".7z", else plain JSON.</summary>
        public string PatchListName { get; }

        /// <summary>Where the packed files and the patch list are written; removed on Dispose.</summary>
        public string PublishFolder { get; } = Directory.CreateTempSubdirectory("patchhost").FullName;

        /// <param name="port">0 takes a free port.</param>
        public PatchServer(string gameFolder, int port, string patchListName = DefaultPatchListName)
        {
            _gameFolder = gameFolder;
            PatchListName = patchListName;
            Url = $"http://127.0.0.1:{(port == 0 ? FreePort() : port)}/";
            _listener.Prefixes.Add(Url);
        }

        /// <summary>Packs the game folder and starts answering requests.</summary>
        public void Start()
        {
            Publish();
            _listener.Start();
            _ = Serve();
        }

        /// <summary>
        /// Packs the game folder afresh: each file F as "F.7z" (its remote name), and the patch list
        /// with every file's local and remote name, size, hash and compressed size.
        /// </summary>
        public void Publish()
        {
            Directory.Delete(PublishFolder, true);
            Directory.CreateDirectory(PublishFolder);

            var manifest = new ManifestFactory().Create(_gameFolder, null);
            foreach (var file in manifest.FileList.Values)
            {
                file.FilePathAndNameRemote = file.FilePathAndNameLocal + ".7z";
                var archivePath = Path.Combine(PublishFolder, file.FilePathAndNameRemote);
                Directory.CreateDirectory(Path.GetDirectoryName(archivePath));
                using (var stream = File.OpenRead(Path.Combine(_gameFolder, file.FilePathAndNameLocal)))
                    new WriteStreamToArchive(archivePath).Write(stream, Path.GetFileName(file.FilePathAndNameLocal));
                file.Compressed = new FileInfo(archivePath).Length;
            }

            var list = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(manifest));
            var listPath = Path.Combine(PublishFolder, PatchListName);
            if (PatchListName.EndsWith(".7z", StringComparison.OrdinalIgnoreCase))
                new WriteStreamToArchive(listPath).Write(new MemoryStream(list), "PatchList.json");
            else
                File.WriteAllBytes(listPath, list);
        }

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    return;
                }
                _ = Task.Run(() => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var path = Path.Combine(PublishFolder, Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/'));
            using (var response = context.Response)
            {
                if (!File.Exists(path))
                {
                    response.StatusCode = 404;
                    return;
                }
                var data = File.ReadAllBytes(path);
                response.ContentLength64 = data.Length;
                response.OutputStream.Write(data, 0, data.Length);
            }
        }

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void Dispose()
        {
            _listener.Close();
            Directory.Delete(PublishFolder, true);
        }
    }
}
