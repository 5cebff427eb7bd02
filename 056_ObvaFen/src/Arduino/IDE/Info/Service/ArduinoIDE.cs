using System;
using System.IO;

namespace Arduino.IDE.Info.Service
{
	/// <summary>
	/// An Arduino IDE installation; its version is the one lib\version.txt gives.
	/// </summary>
	public sealed class ArduinoIDE
	{
		public string Path { get; private set; }

		public ArduinoIDE(string path)
		{
			if (string.IsNullOrEmpty(path))
			{
				throw new ArgumentException("The Arduino IDE path is not set", "path");
			}
			this.Path = path;
		}

		public string Version
		{
			get
			{
				return File.ReadAllText(System.IO.Path.Combine(this.Path, "lib", "version.txt")).Trim();
			}
		}
	}
}
