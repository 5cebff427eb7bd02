/*
 * Declares an MSTest class, found by the runner through its TestClass attribute, with one method
 * marked as a test.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Arduino.IDE.Board.Service;
using Arduino.IDE;

namespace ObvaFen.Project.Arduino.tests.IDE.Service
{
    [TestClass]
    public class ArduinoInstallationTests
    {
        [TestMethod]
        public void PreferencesFileParsingTests()
        {

        }
    }
}
