/*
 * Wraps a stream and reports a caller-supplied length in place of the inner one. SetLength changes
 * only that reported value and leaves the inner stream untouched.
 */
using System.IO;

namespace Eldalor.DevStore.Client.Infrastructure
{
    public class ExternalLengthStream : WrappingStream
    {
        private long length;

        public ExternalLengthStream(Stream innerStream, long length)
            : base(innerStream)
        {
            this.length = length;
        }

        public override void SetLength(long value)
        {
            this.length = value;
        }

        public override long Length
        {
            get { return this.length; }
        }
    }
}
