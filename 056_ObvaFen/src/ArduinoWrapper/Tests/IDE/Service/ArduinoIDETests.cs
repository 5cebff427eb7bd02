using System;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Arduino.IDE.Info.Service;

namespace ArduinoWrapper.Tests.IDE.Service
{
    /// <summary>
    /// Test suite for <see cref="Arduino.IDE.Info.Service.ArduinoIDE"/> class.
    /// </summary>
	[TestClass]
    public sealed class ArduinoIDETests
	{
		#region Methods/methods

        /// <summary>
        /// Test <see cref="Arduino.IDE.Info.Service.ArduinoIDE"/> class.
        /// </summary>
		[TestMethod()]
		[TestCategory("RequireInstallation")]
		public void Test_If_The_IDE_Instance_Is_Created_Properly_And_All_Properties_Are_Are_Non_Null()
		{
			// An empty path is refused (see TestForUnexpectedEmptyString); the installation is the
			// test run's working directory, as in the library tests.
			var arduinoIDE = new ArduinoIDE(Environment.CurrentDirectory);

			Assert.IsNotNull(arduinoIDE);
			Assert.IsNotNull(arduinoIDE.Version);
		}

		/// <summary>
		/// Test for the proper handling of empty <see cref="string"/>.
		/// </summary>
		[TestMethod(), TestCategory("RequireInstallation"), ExpectedException(typeof(ArgumentException))]
		public void TestForUnexpectedEmptyString()
		{
			var arduinoIDE = new ArduinoIDE(string.Empty);
		}

		/// <summary>
		/// Test for the handling of null <see cref="string"/>.
		/// </summary>
		[TestMethod(), ExpectedException(typeof(ArgumentException))]
		public void TestForNull()
		{
			// ExpectedException matches the exact type by default, so an ArgumentNullException
			// here would fail the test rather than pass it.
			var arduinoIDE = new ArduinoIDE(null);
		}
		#endregion
    }
}
