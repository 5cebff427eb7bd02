// Stand-in for the ELF library wrapper (outside code, not served by any registry): writes a 32-bit
// little-endian AVR ELF file with one allocated section and one loadable segment per memory given.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace ElfioWrapper
{
    public class Elfio
    {
        private const ushort EM_AVR = 83;
        private const int HeaderSize = 52, ProgramHeaderSize = 32, SectionHeaderSize = 40;

        private readonly SegmentInfo[] segments;

        /// <summary>
        /// A null or empty memory is left out of the file.
        /// </summary>
        public Elfio(TextSegmentInfo text, EepromSegmentInfo eeprom, FuseSegmentInfo fuse, LockBitsSegmentInfo lockBits,
            DeviceSignatureSegmentInfo signature, UserSignatureSegmentInfo userSignature)
        {
            segments = new SegmentInfo[] { text, eeprom, fuse, lockBits, signature, userSignature }
                .Where(s => s != null && s.Data.Length > 0).ToArray();
        }

        public void CreateElf(string path)
        {
            int count = segments.Length;
            // Section names: "", each memory's name, ".shstrtab".
            var names = new MemoryStream();
            names.WriteByte(0);
            var nameOffsets = new List<int>();
            foreach (string name in segments.Select(s => s.Name).Concat(new[] { ".shstrtab" }))
            {
                nameOffsets.Add((int)names.Length);
                byte[] bytes = Encoding.ASCII.GetBytes(name);
                names.Write(bytes, 0, bytes.Length);
                names.WriteByte(0);
            }

            var dataOffsets = new List<int>();
            int offset = HeaderSize + count * ProgramHeaderSize;
            foreach (var segment in segments)
            {
                dataOffsets.Add(offset);
                offset += segment.Data.Length;
            }
            int namesOffset = offset;
            int sectionHeadersOffset = (int)(namesOffset + names.Length + 3) & ~3;

            using (var writer = new BinaryWriter(File.Create(path)))
            {
                writer.Write(new byte[] { 0x7F, (byte)'E', (byte)'L', (byte)'F', 1, 1, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0 });
                writer.Write((ushort)2);            // ET_EXEC
                writer.Write(EM_AVR);
                writer.Write(1u);                   // EV_CURRENT
                writer.Write(0u);                   // entry
                writer.Write((uint)HeaderSize);     // program headers
                writer.Write((uint)sectionHeadersOffset);
                writer.Write(0u);                   // flags
                writer.Write((ushort)HeaderSize);
                writer.Write((ushort)ProgramHeaderSize);
                writer.Write((ushort)count);
                writer.Write((ushort)SectionHeaderSize);
                writer.Write((ushort)(count + 2));
                writer.Write((ushort)(count + 1));  // index of .shstrtab

                for (int i = 0; i < count; i++)
                {
                    bool text = segments[i] is TextSegmentInfo;
                    writer.Write(1u);               // PT_LOAD
                    writer.Write((uint)dataOffsets[i]);
                    writer.Write(segments[i].Address);
                    writer.Write(segments[i].Address);
                    writer.Write((uint)segments[i].Data.Length);
                    writer.Write((uint)segments[i].Data.Length);
                    writer.Write(text ? 5u : 4u);   // R+X or R
                    writer.Write(1u);
                }

                foreach (var segment in segments)
                    writer.Write(segment.Data);
                writer.Write(names.ToArray());
                while (writer.BaseStream.Position < sectionHeadersOffset)
                    writer.Write((byte)0);

                writer.Write(new byte[SectionHeaderSize]);
                for (int i = 0; i < count; i++)
                {
                    bool text = segments[i] is TextSegmentInfo;
                    WriteSectionHeader(writer, nameOffsets[i], 1, text ? 6u : 2u, segments[i].Address, dataOffsets[i], segments[i].Data.Length);
                }
                WriteSectionHeader(writer, nameOffsets[count], 3, 0, 0, namesOffset, (int)names.Length);
            }
        }

        /// <summary>
        /// type 1 = PROGBITS, 3 = STRTAB; flags 2 = ALLOC, 6 = ALLOC+EXECINSTR.
        /// </summary>
        private static void WriteSectionHeader(BinaryWriter writer, int name, uint type, uint flags, uint address, int offset, int size)
        {
            writer.Write((uint)name);
            writer.Write(type);
            writer.Write(flags);
            writer.Write(address);
            writer.Write((uint)offset);
            writer.Write((uint)size);
            writer.Write(0u);   // link
            writer.Write(0u);   // info
            writer.Write(1u);   // alignment
            writer.Write(0u);   // entry size
        }
    }
}
