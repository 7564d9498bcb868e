/*
 * Derives an upper-case key from a path's file name without its extension, so "dir/Words.dic"
 * gives "WORDS".
 */
using System;
using System.IO;

namespace Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine
{
    internal static class DictionaryTool
    {
        public static string GetDictionaryKey(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }
            string fileName;

            try
            {
                fileName = Path.GetFileNameWithoutExtension(path);
            }
            catch (Exception)
            {
                // A path the framework rejects yields null rather than an exception.
                return null;
            }

            if (string.IsNullOrEmpty(fileName))
            {
                return fileName;
            }

            // ToUpper uses the current culture's casing rules.
            return fileName.ToUpper();
        }
    }
}
