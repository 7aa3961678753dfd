using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Compression.PatchInformation;

namespace PatcherLib
{
    /// <summary>
    /// Makes manifests: of the files in a folder, or of a set of file entries.
    /// </summary>
    public class ManifestFactory
    {
        private const string ManifestFileName = "manifest.json";
        private readonly List<string> _blacklist;

        public ManifestFactory() : this(new List<string>())
        {
        }

        /// <param name="blacklist">Paths, relative to the folder, that a folder's manifest leaves out.</param>
        public ManifestFactory(List<string> blacklist)
        {
            _blacklist = blacklist;
        }

        /// <summary>
        /// Lists every file under folder, less the blacklist and manifest.json, with its size and
        /// hash. Paths are relative to folder with '/' separators; the remote path is the same and
        /// the download size is the file's size. progress gets (files done, file count, path).
        /// </summary>
        public PatchManifest Create(string folder, Action<int, int, string> progress)
        {
            var paths = Directory.GetFiles(folder, "*", SearchOption.AllDirectories)
                .Select(path => Path.GetRelativePath(folder, path).Replace(Path.DirectorySeparatorChar, '/'))
                .Where(path => path != ManifestFileName && !_blacklist.Contains(path, StringComparer.OrdinalIgnoreCase))
                .ToList();

            var files = new List<FileInformation>();
            foreach (var path in paths)
            {
                var fullPath = Path.Combine(folder, path);
                files.Add(new FileInformation
                {
                    FilePathAndNameLocal = path,
                    FilePathAndNameRemote = path,
                    Size = new FileInfo(fullPath).Length,
                    Compressed = new FileInfo(fullPath).Length,
                    Hash = HashFile(fullPath)
                });
                progress?.Invoke(files.Count, paths.Count, path);
            }

            return Create(files);
        }

        /// <summary>A manifest of the given entries, keyed by local path.</summary>
        public PatchManifest Create(IEnumerable<FileInformation> files)
        {
            var manifest = new PatchManifest();
            foreach (var file in files)
                manifest.FileList[file.FilePathAndNameLocal] = file;
            return manifest;
        }

        private static string HashFile(string path)
        {
            using (var stream = File.OpenRead(path))
                return Convert.ToHexStringLower(SHA256.HashData(stream));
        }
    }
}
