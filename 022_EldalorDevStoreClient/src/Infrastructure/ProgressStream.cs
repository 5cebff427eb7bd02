/*
 * Wraps a stream and raises Progress after every Read and Write, carrying the running total of
 * bytes read or written. Reads and writes are counted separately.
 */
using System.IO;

namespace Eldalor.DevStore.Client.Infrastructure
{
    public class ProgressStream : WrappingStream, IProgressStatus<int>
    {
        private int bytesRead = 0;
        private int bytesWrote = 0;
        public event System.EventHandler<ValueEventArgs<int>> Progress = delegate { };
        public ProgressStream(Stream innerStream)
            : base(innerStream)
        {
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            var read = base.Read(buffer, offset, count);
            this.bytesRead += read;
            // Fires even when a read returns 0 at end of stream, which repeats the last total.
            this.Progress(this, ValueEventArgs.Create<int>(this.bytesRead));
            
            return read;
        }
        
        public override void Write(byte[] buffer, int offset, int count)
        {
            base.Write(buffer, offset, count);
            
            this.bytesWrote += count;
            this.Progress(this, ValueEventArgs.Create<int>(this.bytesWrote));
        }

        public override long Length
        {
            get
            {
                // Returns 0 unless the inner stream can seek or is an ExternalLengthStream, whose
                // length is set from outside.
                if (this.InnerStream.CanSeek || this.InnerStream is ExternalLengthStream)
                    return base.Length;

                return 0;
            }
        }
    }
}
