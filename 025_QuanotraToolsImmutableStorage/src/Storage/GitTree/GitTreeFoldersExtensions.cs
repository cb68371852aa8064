using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Quanotra.Tools.ImmutableStorage.Storage.GitTree
{
    static class GitTreeFoldersExtensions
    {
        /// <summary>
        /// Get the list of folder that make up the path
        /// </summary>
        /// <param name="path">
        /// The path tho the file. It is assumed to be relative to the root git repo
        /// </param>
        /// <returns>The list where each element is a subfolder</returns>
        public static List<string> SplitIntoFolders(this string path)
        {
            // The empty path stands for the root and gives no segments, not one empty segment.
            if (path == "") { return new List<string>(); }


            // Splits only on the platform separator, so callers on Windows must use backslashes.
            return new List<string>(path.Split(Path.DirectorySeparatorChar));
        }

        /// <summary>
        /// Get a subset of folders composted of all folders from the first up to 
        /// the one before the last one
        /// </summary>
        /// <param name="folders">
        /// The list of folder to mutate
        /// </param>
        /// <returns>The subset of the first n-1 folders</returns>
        public static List<string> Parent(this List<string> folders)
        {
            // An empty list throws here, because the count would be -1. Example: [a, b, c] gives
            // [a, b].
            return folders.GetRange(0, folders.Count - 1);
        }

        /// <summary>
        /// Get the last folder of the list
        /// </summary>
        /// <param name="folders">
        /// The list of folder to mutate
        /// </param>
        /// <returns>The last folder of the list</returns>
        public static string Element(this List<string> folders)
        {
            // Example: [a, b, c] gives c; an empty list throws.
            return folders.GetRange(folders.Count - 1, 1).ElementAt(0);
        }


        /// <summary>
        /// Get a subset of folders composted of all folders from the second up to 
        /// the  last one
        /// </summary>
        /// <param name="folders">
        /// The list of folder to mutate
        /// </param>
        /// <returns>The subset of the folders aside the first one</returns>
        public static List<string> Subfolder(this List<string> folders)
        {

            // Example: [a, b, c] gives [b, c]; an empty list throws.
            return folders.GetRange(1, folders.Count - 1);
        }


    }
}
