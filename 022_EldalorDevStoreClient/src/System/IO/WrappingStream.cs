namespace System.IO
{
	/// <summary>
	/// A stream that passes every call on to an inner stream.
	/// </summary>
	public class WrappingStream : Stream
	{
		public WrappingStream(Stream innerStream)
		{
			this.InnerStream = innerStream;
		}

		protected Stream InnerStream { get; private set; }

		public override bool CanRead { get { return this.InnerStream.CanRead; } }

		public override bool CanSeek { get { return this.InnerStream.CanSeek; } }

		public override bool CanWrite { get { return this.InnerStream.CanWrite; } }

		public override long Length { get { return this.InnerStream.Length; } }

		public override long Position
		{
			get { return this.InnerStream.Position; }
			set { this.InnerStream.Position = value; }
		}

		public override void Flush()
		{
			this.InnerStream.Flush();
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			return this.InnerStream.Read(buffer, offset, count);
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			return this.InnerStream.Seek(offset, origin);
		}

		public override void SetLength(long value)
		{
			this.InnerStream.SetLength(value);
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			this.InnerStream.Write(buffer, offset, count);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				this.InnerStream.Dispose();

			base.Dispose(disposing);
		}
	}
}
