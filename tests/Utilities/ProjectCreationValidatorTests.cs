/*
 * Checks which project names and folder paths the static validator accepts. Plain names with
 * letters, digits, underscore and dot pass. Empty names, names with a leading space or a trailing
 * dot, slashes, '#' and reserved device names fail.
 */
using System.IO;
using Teltarex.VsIde.AvrStudio.Utils;
using Xunit;

namespace Tests.Utilities
{
    public class ProjectCreationValidatorTests
    {
        /// <summary>
        /// "com1.txt" shows that a reserved device name is refused even when it carries an
        /// extension.
        /// </summary>
        [Theory]
        [InlineData("GccApplication1", true)]
        [InlineData("Blink_v1.2", true)]
        [InlineData("", false)]
        [InlineData(" Leading", false)]
        [InlineData("Trailing.", false)]
        [InlineData("a/b", false)]
        [InlineData("C#Project", false)]
        [InlineData("CON", false)]
        [InlineData("com1.txt", false)]
        public void ProjectNames(string name, bool accepted)
        {
            Assert.Equal(accepted, ProjectCreationValidator.ValidateProjectName(name));
        }

        [Fact]
        public void LocationsMustBeRootedAndHoldNoRefusedFolder()
        {
            var root = Path.GetTempPath();
            Assert.True(ProjectCreationValidator.ValidateProjectLocation(Path.Combine(root, "Projects", "Blink")));
            // Every part of this path is valid, so it fails only because it is not rooted.
            Assert.False(ProjectCreationValidator.ValidateProjectLocation(Path.Combine("Projects", "Blink")));
            // A reserved device name used as a folder inside an otherwise valid rooted path makes
            // the whole location fail.
            Assert.False(ProjectCreationValidator.ValidateProjectLocation(Path.Combine(root, "NUL", "Blink")));
            Assert.False(ProjectCreationValidator.ValidateProjectLocation(Path.Combine(root, "Pro|jects")));
        }
    }
}
