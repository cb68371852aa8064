/*
 * Static read helpers over the stager's tree manager. ReadBytes resolves a path to a blob id and
 * copies that blob's content into a byte array. ReadFiles and ReadSubfolders list a folder's
 * direct entries, keeping only leaves or only branches, and return their names.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Quanotra.Tools.ImmutableStorage.Storage.GitTree;

using LibGit2Sharp;

using System.IO;

namespace Quanotra.Tools.ImmutableStorage.Storage
{
    /// <summary>
    /// Class to read a git storage
    /// </summary>
    class GitStorageReader
    {
        public static byte[] ReadBytes(Repository repo, GitTreeManager manager, string path)
        {
            var blob = repo.Lookup<Blob>(manager.GetBlodId(path));
            using (var ms = new MemoryStream())
            {
                blob.GetContentStream().CopyTo(ms);
                return ms.ToArray();
            }
        }

        public static IEnumerable<string> ReadFiles(GitTreeManager manager, string folderPath)
        {
            // Names only, not full paths; the empty .gitignore placeholder added by folder
            // creation appears here as an ordinary file.
            return manager.ListSubEntries(folderPath)
                .Where(e => e.Type == GitTreeEntryTypes.Leaf)
                .Select(e => e.Name)
                .ToList();
        }

        public static IEnumerable<string> ReadSubfolders(GitTreeManager manager, string folderPath)
        {
            return manager.ListSubEntries(folderPath)
                .Where(e => e.Type == GitTreeEntryTypes.Branch)
                .Select(e => e.Name)
                .ToList();
        }
    }
}
