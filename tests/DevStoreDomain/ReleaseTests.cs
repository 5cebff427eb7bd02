/*
 * Checks how a Release files named blobs in ExtraBlobs and tags each by its role. It also checks
 * how EntityVersion converts to and from System.Version, compares numerically and prints inside a
 * release's full name.
 */
using System;
using System.Collections.Generic;
using Eldalor.DevStore.Domain;
using Xunit;

namespace Tests.DevStoreDomain
{
    public class ReleaseTests
    {
        [Fact]
        public void NamedBlobsAreFoundByTagAndReplacedOrRemoved()
        {
            var release = new Release { ExtraBlobs = new List<Blob>() };
            var licence = new Blob { Name = "eula.rtf" };
            var icon = new Blob { Name = "icon.png", Tags = "License" };

            release.License = licence;
            Assert.Same(licence, release.License);
            // Assigning through the License property stamps the blob's Tags with "License".
            Assert.Equal("License", licence.Tags);

            release.Icon = icon;
            Assert.Same(icon, release.Icon);
            // The icon was created already tagged "License", yet License still returns the licence
            // blob after Icon is assigned.
            Assert.Same(licence, release.License);

            release.License = null;
            Assert.Null(release.License);
            // Setting License to null removes the licence from ExtraBlobs, leaving a single entry.
            Assert.Single(release.ExtraBlobs);
        }

        [Fact]
        public void VersionsCompareAndPrintWithoutUndefinedParts()
        {
            var release = new Release { Name = "Kit Pack", Version = new EntityVersion("1.2") };

            Assert.Equal("Kit Pack 1.2", release.FullName);
            Assert.True(new EntityVersion("1.2") == (EntityVersion)new Version(1, 2));
            // 1.10 ranks above 1.9, so the parts compare as numbers, not as text.
            Assert.True(new EntityVersion("1.10").CompareTo(new EntityVersion("1.9")) > 0);
            Assert.Equal(new Version(1, 2, 3), (Version)new EntityVersion("1.2.3"));
        }
    }
}
