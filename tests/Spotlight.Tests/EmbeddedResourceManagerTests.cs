/*
 * Checks that extraction writes a resource's bytes unchanged to disk, and that loading a dll that
 * was never extracted does not throw.
 */
using System.IO;
using Xunit;

namespace Spotlight.Tests
{
    public class EmbeddedResourceManagerTests
    {
        [Fact]
        public void ExtractsALibraryThatTravelsInsideSpotlightExe()
        {
            // App.LoadDLLResource names the resource "Spotlight." + key + ".dll".
            byte[] bytes;
            using (Stream stream = typeof(EmbeddedResourceManager).Assembly.GetManifestResourceStream("Spotlight.SpotlightLib.dll"))
            {
                bytes = new byte[stream.Length];
                stream.Read(bytes, 0, bytes.Length);
            }

            EmbeddedResourceManager.ExtractEmbeddedDlls("SpotlightLib.dll", bytes);

            // The expected path assumes the extraction folder under the temp path is named
            // Spotlight.
            Assert.Equal(bytes, File.ReadAllBytes(Path.Combine(Path.GetTempPath(), "Spotlight", "SpotlightLib.dll")));
        }

        [Fact]
        public void LoadDllSkipsANameNeverExtracted()
        {
            // This passes when no exception escapes, because the file is absent and the load is
            // skipped.
            EmbeddedResourceManager.LoadDll("NeverExtracted.dll");
        }
    }
}
