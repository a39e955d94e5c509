// Stand-in for the vendor's path helpers (TSPath), done with System.IO.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace NationalInstruments.TestStand.TSUtils
{
    public static class TSPath
    {
        private static readonly StringComparison PathComparison =
            Path.DirectorySeparatorChar == '\\' ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;

        private static string Normalize(string path)
        {
            if (string.IsNullOrEmpty(path))
                return string.Empty;
            string p = path.Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar);
            try
            {
                if (Path.IsPathRooted(p))
                    p = Path.GetFullPath(p);
            }
            catch (ArgumentException)
            {
            }
            catch (NotSupportedException)
            {
            }
            return p.TrimEnd(Path.DirectorySeparatorChar);
        }

        public static int PathCompare(string path1, string path2)
        {
            return string.Compare(Normalize(path1), Normalize(path2), PathComparison);
        }

        public static bool PathEquals(string path1, string path2)
        {
            return PathCompare(path1, path2) == 0;
        }

        public static bool HasExtension(string path, string extension)
        {
            if (string.IsNullOrEmpty(path) || string.IsNullOrEmpty(extension))
                return false;
            if (!extension.StartsWith("."))
                extension = "." + extension;
            return path.EndsWith(extension, StringComparison.OrdinalIgnoreCase);
        }

        public static bool HasInvalidPathChars(string path)
        {
            return path == null || path.IndexOfAny(Path.GetInvalidPathChars()) >= 0;
        }

        public static bool UsesUNC(string path)
        {
            return path != null && (path.StartsWith(@"\\") || path.StartsWith("//"));
        }

        // A usable path: no invalid characters; when it is relative and relative paths are not allowed, it is invalid.
        public static bool IsValidPath(string path, bool allowRelative, out string absolutePath)
        {
            absolutePath = string.Empty;
            if (string.IsNullOrEmpty(path) || HasInvalidPathChars(path))
                return false;
            string p = path.Replace('\\', Path.DirectorySeparatorChar);
            if (!Path.IsPathRooted(p) && !UsesUNC(path))
            {
                if (!allowRelative)
                    return false;
                p = Path.Combine(Environment.CurrentDirectory, p);
            }
            try
            {
                absolutePath = Path.GetFullPath(p);
                return true;
            }
            catch (Exception e) when (e is ArgumentException || e is NotSupportedException || e is PathTooLongException)
            {
                return false;
            }
        }

        // A file not yet saved (no path) has no time.
        public static DateTime GetFileModificationTime(string path)
        {
            if (string.IsNullOrEmpty(path))
                return DateTime.MinValue;
            return File.GetLastWriteTime(path);
        }

        public static string SetFileName(string path, string fileName)
        {
            string dir = string.IsNullOrEmpty(path) ? string.Empty : Path.GetDirectoryName(path);
            return string.IsNullOrEmpty(dir) ? fileName : Path.Combine(dir, fileName);
        }

        public static string RemoveFileComponent(string path)
        {
            return Path.GetDirectoryName(path) ?? string.Empty;
        }

        // A path like C:\dir\lib.llb\vi.vi names a file inside a LabVIEW library file.
        public static bool IsPathAndInAnLLB(string path)
        {
            if (string.IsNullOrEmpty(path))
                return false;
            string dir = Path.GetDirectoryName(path);
            return !string.IsNullOrEmpty(dir) && HasExtension(dir, ".llb") && !Directory.Exists(dir);
        }

        // Drops leading folders (replacing them by "...") until the path fits the width in the control's font.
        public static string GetAbbreviatedNameToFit(Control control, string path, int width)
        {
            if (string.IsNullOrEmpty(path) || TextRenderer.MeasureText(path, control.Font).Width <= width)
                return path;
            char sep = path.IndexOf('\\') >= 0 ? '\\' : '/';
            string[] parts = path.Split(sep);
            for (int skip = 1; skip < parts.Length - 1; skip++)
            {
                string candidate = parts[0] + sep + "..." + sep + string.Join(sep.ToString(), parts, skip + 1, parts.Length - skip - 1);
                if (TextRenderer.MeasureText(candidate, control.Font).Width <= width)
                    return candidate;
            }
            return "..." + sep + parts[parts.Length - 1];
        }
    }
}
