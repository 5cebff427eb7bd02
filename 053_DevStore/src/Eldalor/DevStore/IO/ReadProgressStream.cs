/*
 * Wraps a readable stream and raises Progress after each Read with the running byte count and a
 * total length, while writing, SetLength and setting Position throw.
 */
using System;
using System.IO;
using System.IO.Compression;

namespace Eldalor.DevStore.IO
{
	public class ReadProgressStream : Stream
	{
		/// <summary>
		/// Starts as an empty delegate so Read can invoke it without a null check.
		/// </summary>
		public virtual event EventHandler<ProgressStreamChangedEventArgs> Progress = (sender, args) => { };

		System.IO.Stream innerStream;
		long bytesRead;
		/// <summary>
		/// The total reported in progress events, taken from the inner stream's Length or given by
		/// the caller.
		/// </summary>
		long length;

		public ReadProgressStream(System.IO.Stream innerStream)
		{
			this.innerStream = innerStream;
			this.bytesRead = 0;

			length = this.innerStream.Length;
		}

		public ReadProgressStream(System.IO.Stream innerStream, long length)
		{
			this.innerStream = innerStream;
			this.bytesRead = 0;

			this.length = length;
		}

		#region Read-Only Members

		public override int Read(byte[] buffer, int offset, int count)
		{
			var result = innerStream.Read(buffer, offset, count);
			bytesRead += result;

			// Raised even when Read returns 0 at end of stream.
			Progress(this, new ProgressStreamChangedEventArgs(bytesRead, length));

			return result;
		}

		public override bool CanRead
		{
			get { return innerStream.CanRead; }
		}

		public override bool CanSeek
		{
			get { return innerStream.CanSeek; }
		}

		public override bool CanWrite
		{
			get { return false; }
		}

		public override void Flush() { }

		public override long Length
		{
			get { return length; }
		}

		public override long Position
		{
			get { return bytesRead; }
			set { throw new InvalidOperationException(); }
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			// Moves the inner stream only; bytesRead, and so Position, stays unchanged.
			return innerStream.Seek(offset, origin);
		}

		public override void SetLength(long value)
		{
			throw new InvalidOperationException();
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			throw new InvalidOperationException();
		}

		#endregion
	}
}
