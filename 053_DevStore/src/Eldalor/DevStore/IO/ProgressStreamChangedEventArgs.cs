/*
 * Event data for stream progress: bytes read so far and total length, both set only by the
 * constructor.
 */
using System;

namespace Eldalor.DevStore.IO
{
	public class ProgressStreamChangedEventArgs : EventArgs
	{
		public ProgressStreamChangedEventArgs(long bytesRead, long length)
		{
			BytesRead = bytesRead;
			Length = length;
		}

		public virtual long BytesRead { get; private set; }
        public virtual long Length { get; private set; }
	}
}
