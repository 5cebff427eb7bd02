/*
 * Checks that a library service built over an empty path enumerates libraries without yielding
 * null entries.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Arduino.IDE.Library;

namespace ArduinoWrapper.Tests.Library.Service
{
    [TestClass]
    public class LibraryServiceTests
    {
        [TestMethod(), TestCategory("RequireInstallation")]
        public void Test_If_Library_Service_Enumerates_Libraries_Properly()
        {
			var service = new LibraryService(string.Empty);
			Assert.IsNotNull(service);
			// A run that finds no libraries still passes, because no assertion executes.
			foreach (var library in service.EnumerateLibraries())
			{
				Assert.IsNotNull(library);
			}
        }
    }
}
