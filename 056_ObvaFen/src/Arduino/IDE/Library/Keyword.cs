/*
 * Immutable key and value pair, constructed only within its assembly, which ToString shows as "key
 * = value".
 */
using System;

namespace Arduino.IDE.Library
{
	public sealed class Keyword
	{
		public string Key { get; private set; }
		public string Value { get; private set; }

		internal Keyword(string key, string value)
		{
			this.Key = key;
			this.Value = value;
		}

		public override string ToString()
		{
			return String.Format("{0} = {1}", this.Key, this.Value);
		}
	}
}
