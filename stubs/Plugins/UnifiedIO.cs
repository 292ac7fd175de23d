// Stand-in for the UnifiedIO plug-in: real files and folders under Application.persistentDataPath.
using System.IO;
using System.Linq;
using UnityEngine;

namespace UnifiedIO
{
    public static class File
    {
        private static string Full(string path) { return Path.Combine(Application.persistentDataPath, path); }
        public static bool Exists(string path) { return System.IO.File.Exists(Full(path)); }
        public static byte[] ReadBytes(string path) { return System.IO.File.ReadAllBytes(Full(path)); }
        public static void WriteBytes(string path, byte[] bytes) { System.IO.File.WriteAllBytes(Full(path), bytes); }
        public static void CreateEmpty(string path) { System.IO.File.WriteAllBytes(Full(path), new byte[0]); }
        public static Stream GetWriteStream(string path) { return System.IO.File.Open(Full(path), FileMode.Create); }
        public static Stream GetReadStream(string path) { return System.IO.File.OpenRead(Full(path)); }
    }

    public static class Directory
    {
        private static string Full(string path) { return Path.Combine(Application.persistentDataPath, path); }
        public static bool Exists(string path) { return System.IO.Directory.Exists(Full(path)); }
        public static void Create(string path) { System.IO.Directory.CreateDirectory(Full(path)); }

        /// <summary>The bare names of the files in the folder.</summary>
        public static string[] EnumerateFiles(string path)
        {
            return System.IO.Directory.GetFiles(Full(path)).Select(Path.GetFileName).OrderBy(n => n).ToArray();
        }
    }
}
