// Stand-in for the UnifiedIO file access asset: files and folders on this machine, under the
// engine's persistent data folder.
using System.IO;
using System.Linq;
using UnityEngine;

namespace UnifiedIO
{
    /// <summary>
    /// Files by a path under the persistent data folder (a path already there is taken as it is).
    /// </summary>
    public static class File
    {
        public static bool Exists(string path)
        {
            return System.IO.File.Exists(FullPath(path));
        }

        public static byte[] ReadBytes(string path)
        {
            return System.IO.File.ReadAllBytes(FullPath(path));
        }

        public static void WriteBytes(string path, byte[] data)
        {
            System.IO.File.WriteAllBytes(FullPath(path), data);
        }

        public static string ReadText(string path)
        {
            return System.IO.File.ReadAllText(FullPath(path));
        }

        public static void WriteText(string path, string text)
        {
            System.IO.File.WriteAllText(FullPath(path), text);
        }

        public static void Delete(string path)
        {
            System.IO.File.Delete(FullPath(path));
        }

        internal static string FullPath(string path)
        {
            string root = Application.persistentDataPath;
            return path.StartsWith(root) ? path : Path.Combine(root, path.TrimStart('/'));
        }
    }

    public static class Directory
    {
        public static void Create(string path)
        {
            System.IO.Directory.CreateDirectory(File.FullPath(path));
        }

        /// <summary>
        /// Deletes the files and folders in the folder, keeping the folder.
        /// </summary>
        public static void DeleteContents(string path)
        {
            DirectoryInfo folder = new DirectoryInfo(File.FullPath(path));
            if (folder.Exists)
            {
                foreach (FileSystemInfo entry in folder.GetFileSystemInfos())
                {
                    if (entry is DirectoryInfo subfolder)
                    {
                        subfolder.Delete(true);
                    }
                    else
                    {
                        entry.Delete();
                    }
                }
            }
        }

        /// <summary>
        /// The names of the files in the folder; none when it does not exist.
        /// </summary>
        public static string[] EnumerateFiles(string path)
        {
            string folder = File.FullPath(path);
            return System.IO.Directory.Exists(folder) ? System.IO.Directory.GetFiles(folder).Select(Path.GetFileName).ToArray() : new string[0];
        }
    }
}
