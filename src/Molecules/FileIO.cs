using System;
using System.Collections.Generic;
using System.IO;

namespace IxviDor.Molecules
{
    /// <summary>
    /// Reading column files and naming files.
    /// </summary>
    public class FileIO
    {
        /// <summary>
        /// The non-empty lines of a text file, each split into its columns. With null separators
        /// the columns are separated by tabs.
        /// </summary>
        public static List<string[]> ReadColumns(string filename, char[] separators)
        {
            List<string[]> res = new List<string[]>();
            foreach (string line in File.ReadAllLines(filename))
            {
                if (line.Trim().Length == 0)
                    continue;
                res.Add(line.Split(separators ?? new char[] { '\t' }));
            }
            return res;
        }

        /// <summary>
        /// One form for a file however its path is given: relative to the current folder when the
        /// file lies below it, else the full path.
        /// </summary>
        public static string GetShortRelativePath(string path)
        {
            string full = Path.GetFullPath(path);
            string current = Directory.GetCurrentDirectory().TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            if (full.StartsWith(current, StringComparison.OrdinalIgnoreCase))
                return full.Substring(current.Length);
            return full;
        }
    }
}
