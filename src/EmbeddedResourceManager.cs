using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Spotlight
{
    /// <summary>
    /// Writes the dlls that travel as resources to a folder of the program's own and loads them
    /// </summary>
    public static class EmbeddedResourceManager
    {
        private static readonly string _folder = Path.Combine(Path.GetTempPath(), App.AppName);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr LoadLibrary(string fileName);

        public static void ExtractEmbeddedDlls(string dllName, byte[] bytes)
        {
            Directory.CreateDirectory(_folder);
            File.WriteAllBytes(Path.Combine(_folder, dllName), bytes);
        }

        /// <summary>
        /// Loads an extracted dll, so that dlls loaded later find it. A name that was never
        /// extracted is skipped.
        /// </summary>
        public static void LoadDll(string dllName)
        {
            string path = Path.Combine(_folder, dllName);

            if (File.Exists(path))
            {
                LoadLibrary(path);
            }
        }
    }
}
