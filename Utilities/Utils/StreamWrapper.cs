// Lets .NET serializers read and write a solution options stream of the shell.
using System;
using System.IO;
using Microsoft.VisualStudio.OLE.Interop;

namespace Teltarex.VsIde.AvrStudio.Utils
{
    public class StreamWrapper : Stream
    {
        private readonly IStream _stream;

        public StreamWrapper(IStream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }
            _stream = stream;
        }

        public override bool CanRead { get { return true; } }

        public override bool CanSeek { get { return true; } }

        public override bool CanWrite { get { return true; } }

        public override long Length
        {
            get
            {
                var stat = new STATSTG[1];
                // STATFLAG_NONAME asks Stat not to return the stream name, so no name string is
                // allocated.
                _stream.Stat(stat, 1 /* STATFLAG_NONAME */);
                return (long)stat[0].cbSize.QuadPart;
            }
        }

        public override long Position
        {
            // A zero-length seek from the current place returns the position without moving.
            get { return Seek(0, SeekOrigin.Current); }
            set { Seek(value, SeekOrigin.Begin); }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            // IStream.Read fills from index 0. With an offset, data goes into a temporary buffer
            // and is copied in.
            var data = offset == 0 ? buffer : new byte[count];
            uint read;
            // At the end of the stream fewer bytes, or none, are read. The count read is returned.
            _stream.Read(data, (uint)count, out read);
            if (offset != 0)
            {
                Array.Copy(data, 0, buffer, offset, (int)read);
            }
            return (int)read;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            var data = buffer;
            if (offset != 0)
            {
                data = new byte[count];
                Array.Copy(buffer, offset, data, 0, count);
            }
            uint written;
            _stream.Write(data, (uint)count, out written);
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            var move = new LARGE_INTEGER { QuadPart = offset };
            var position = new ULARGE_INTEGER[1];
            // SeekOrigin's Begin, Current and End equal the IStream seek origins 0, 1 and 2, so
            // the cast keeps their meaning.
            _stream.Seek(move, (uint)origin, position);
            return (long)position[0].QuadPart;
        }

        public override void SetLength(long value)
        {
            _stream.SetSize(new ULARGE_INTEGER { QuadPart = (ulong)value });
        }

        public override void Flush()
        {
            // 0 is the default commit mode.
            _stream.Commit(0);
        }
    }
}
