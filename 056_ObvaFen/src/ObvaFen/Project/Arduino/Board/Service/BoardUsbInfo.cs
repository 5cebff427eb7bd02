/*
 * Reads a board's USB identifiers and names from a properties reader, building each key from the
 * board prefix, and caches each value after its first non-null read.
 */
using System;

using Arduino.IDE.Board.Service;

namespace ObvaFen.Project.Arduino.Board.Service
{
	internal sealed class BoardUsbInfo
	{
		private IArduinoBoardPropertiesReader reader;
		private string boardPrefix;

		private string pid = null;
		private string vid = null;
		private string product = null;
		private string manufacturer = null;

		internal BoardUsbInfo(IArduinoBoardPropertiesReader reader, string boardPrefix)
		{
			this.boardPrefix = boardPrefix;
			this.reader = reader;
		}

		public string PID
		{
			get
			{
				if (pid == null)
				{
					// Tries the build key first, then the indexed key; for prefix "uno" that is
					// "uno.build.pid" and then "uno.pid.0". A null from both is not cached, so the
					// reader is asked again on the next access.
					pid = reader.GetPropertyValue(String.Format("{0}.build.pid", this.boardPrefix));
					if (pid == null)
					{
						pid = reader.GetPropertyValue(String.Format("{0}.pid.0", this.boardPrefix));
					}
				}

				return pid;
			}
		}

		public string VID
		{
			get
			{
				if (vid == null)
				{
					vid = reader.GetPropertyValue(String.Format("{0}.build.vid", this.boardPrefix));
					if (vid == null)
					{
						vid = reader.GetPropertyValue(String.Format("{0}.vid.0", this.boardPrefix));
					}
				}

				return vid;
			}
		}

		public string Product
		{
			get
			{
				if (product == null)
				{
					product = reader.GetPropertyValue(String.Format("{0}.build.usb_product", this.boardPrefix));
				}

				return product;
			}
		}

		public string Manufacturer
		{
			get
			{
				if (manufacturer == null)
				{
					// Falls back to a fixed manufacturer name, so after the first access this
					// value is never null.
					manufacturer = reader.GetPropertyValue(String.Format("{0}.build.usb_manufacturer", this.boardPrefix)) ?? "Arduino LLC";
				}

				return manufacturer;
			}
		}
	}
}
