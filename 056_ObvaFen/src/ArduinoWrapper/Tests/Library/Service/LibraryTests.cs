/*
 * Walks every folder under a relative libraries directory and checks that each loaded library has
 * non-null accessors, at least one compilation unit, and keywords with non-null keys and values.
 */
using System.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Arduino.IDE.Library;
using System.IO;

namespace ArduinoWrapper.Tests.Library.Service
{
    /// <summary>
    /// Test suite for <see cref="ArduinoLibrary"/> class.
    /// </summary>
	[TestClass]
    public sealed class LibraryTests
	{
        [TestMethod(), TestCategory("RequireInstallation")]
        public void Test_If_Library_Accessors_Works_Without_Exceptions()
        {
			// Path.Combine with an empty first part yields just libraries, so this resolves
			// against the test run's working directory.
			foreach (var lib in Directory.EnumerateDirectories(Path.Combine(string.Empty, "libraries")))
			{
				var library = new ArduinoLibrary(lib);
				Assert.IsNotNull(library);
				Assert.IsNotNull(library.Path);
				Assert.IsNotNull(Path.GetFullPath(library.Path));
				Assert.IsNotNull(library.CompilationUnits);
				Assert.IsTrue(library.CompilationUnits.Any());
				Assert.IsNotNull(library.IncludeFiles);
				Assert.IsNotNull(library.Name);

				foreach (var word in library.Keywords)
				{
					Assert.IsNotNull(word);
					Assert.IsNotNull(word.Key);
					Assert.IsNotNull(word.Value);
				}
			}
		}
	}
}
