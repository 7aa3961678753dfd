/*
 * Classifies each file in the server's manifest against our manifest by its local-path key. Files
 * that are only in our manifest are not reported.
 */
using System.Collections.Generic;
using Compression.PatchInformation;

namespace PatcherLib
{
    /// <summary>
    /// Compares the server's manifest with ours, file by file, on local path, size and hash.
    /// </summary>
    public class ManifestComparator
    {
        private readonly PatchManifest _serverManifest;
        private readonly PatchManifest _ourManifest;

        public ManifestComparator(PatchManifest serverManifest, PatchManifest ourManifest)
        {
            _serverManifest = serverManifest;
            _ourManifest = ourManifest;
        }

        /// <summary>The status of each of the server's files.</summary>
        public Dictionary<FileInformation, ManifestFileStatus> GetFileStatuses()
        {
            // The keys are the server's FileInformation objects, compared by reference because the
            // class has no equality override.
            var statuses = new Dictionary<FileInformation, ManifestFileStatus>();

            foreach (var serverFile in _serverManifest.FileList)
            {
                // A file that is missing from our list is reported as DoesntExist, whatever its
                // size or hash.
                if (!_ourManifest.FileList.TryGetValue(serverFile.Key, out var ourFile))
                    statuses[serverFile.Value] = ManifestFileStatus.DoesntExist;
                else if (ourFile.Size != serverFile.Value.Size || ourFile.Hash != serverFile.Value.Hash)
                    statuses[serverFile.Value] = ManifestFileStatus.NeedsUpdate;
                else
                    statuses[serverFile.Value] = ManifestFileStatus.Exists;
            }

            return statuses;
        }
    }
}
