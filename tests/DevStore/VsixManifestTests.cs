/*
 * Round-trips a VSIX manifest through a temporary file. It builds a Vsix in memory, saves it and
 * reads it back, then checks the name, the parsed identifier version and both prices. Finally it
 * rewrites the file with a non-numeric supported-product version and expects reading to fail.
 */
using System;
using System.IO;
using Eldalor.DevStore.VsixSchema;
using Xunit;

namespace Tests.DevStore
{
    public class VsixManifestTests
    {
        [Fact]
        public void AManifestIsWrittenAndReadBackWithItsPricesAndVersionChecked()
        {
            // A GUID file name keeps separate runs from sharing one file.
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".vsixmanifest");
            var vsix = new Vsix
            {
                Version = "1.0.0",
                Identifier = new VsixIdentifier { Name = "Kit Pack", Version = "1.2", SupportedProducts = new object[] { new VsixVisualStudio { Version = "10.0" } } },
                Content = new VsixContent
                {
                    Items = new object[] { new VsixCustomExtension { Type = Vsix.MarketFullPriceCustomType, Value = "25.50" } },
                    ItemsElementName = new[] { ItemsChoiceType.CustomExtension },
                },
            };

            vsix.Save(file);
            var read = Vsix.Read(file);

            Assert.Equal("Kit Pack", read.Identifier.Name);
            Assert.Equal(new Version(1, 2), read.Identifier.GetVersion());
            Assert.Equal(25.50m, read.FullPrice);
            // Only a full-price custom extension is written, so with no upgrade-price entry in the
            // file the read upgrade price is 0.
            Assert.Equal(0m, read.UpgradePrice);

            ((VsixVisualStudio)vsix.Identifier.SupportedProducts[0]).Version = "ten";
            vsix.Save(file);
            // The same object is saved over the same file, now with the product version "ten", and
            // Read must throw ArgumentException instead of returning a manifest.
            Assert.Throws<ArgumentException>(() => Vsix.Read(file));
            File.Delete(file);
        }
    }
}
