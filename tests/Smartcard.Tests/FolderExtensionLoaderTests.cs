using System;
using System.IO;
using GALBENO.SELRODEX.Smartcard;
using GALBENO.SELRODEX.Smartcard.Extension;
using Xunit;

namespace Smartcard.Tests
{
    public class FolderExtensionLoaderTests
    {
        [Fact]
        public void LoadsPluginFromSubfolderAndSkipsOtherFiles()
        {
            string baseFolder = Path.Combine(Path.GetTempPath(), "loader-" + Guid.NewGuid().ToString("N"));
            string sub = Path.Combine(baseFolder, "DATA");
            Directory.CreateDirectory(sub);
            try
            {
                string dataAssembly = typeof(GALBENO.SELRODEX.Smartcard.Data.SmartcardData).Assembly.Location;
                File.Copy(dataAssembly, Path.Combine(sub, "GALBENO.SELRODEX.Smartcard.dll"));
                File.WriteAllText(Path.Combine(sub, "GALBENO.SELRODEX.Smartcard.Broken.dll"), "not an assembly");
                // a matching file directly in the base folder is never loaded
                File.Copy(dataAssembly, Path.Combine(baseFolder, "GALBENO.SELRODEX.Smartcard.Top.dll"));

                var plugins = FolderExtensionLoader.GetPlugins<ISmartcardData>(baseFolder, "GALBENO.SELRODEX.Smartcard*.dll", true);

                Assert.Single(plugins);
                Assert.Equal("SmartcardData", plugins[0].GetType().Name);
            }
            finally
            {
                Directory.Delete(baseFolder, true);
            }
        }

        [Fact]
        public void MissingBaseFolderThrows()
        {
            Assert.Throws<DirectoryNotFoundException>(() =>
                FolderExtensionLoader.GetPlugins<IExtension>(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")), "*.dll", true));
        }
    }
}
