/*
 * Maps an Arduino build variant name to the variant it builds on, using a fixed table; Dependency
 * returns a new instance for that variant, or null.
 */
using System.Collections.Generic;

namespace Arduino.IDE.Board.Service
{
	public class ArduinoBuildVariant
	{
		private static readonly Dictionary<string, string> DependencyTable = new Dictionary<string, string>()
		{
			// First variant					Actual/has dependency name
			{ "eightanaloginputs",				"standard" },
			{ "ethernet",						null },
			{ "gemma",							null },
			{ "leonardo",						null },
			{ "mega",							null },
			{ "micro",							"leonardo" },
			{ "robot_control",					null },
			{ "robot_motor",					null },
			{ "standard",						null },
			{ "yun",							"leonardo" },
			{ "arduino_zero",					null },
			{ "arduino_due_x",					null },
		};

		public string Name { get; private set; }

		public ArduinoBuildVariant(string name)
		{
			this.Name = name;
		}

		public ArduinoBuildVariant Dependency
		{
			get
			{
				string dependencyName = null;
				// For example "micro" yields "leonardo", while "leonardo", which has a null entry,
				// and any name not in the table yield null.
				if (DependencyTable.TryGetValue(this.Name, out dependencyName))
				{
					if (dependencyName != null)
					{
						return new ArduinoBuildVariant(dependencyName);
					}
				}

				return null;
			}
		}
	}
}
