// Stand-in for the ELF library wrapper (outside code, not served by any registry): the contents of
// one device memory for a production ELF file, from bytes or from a file (Intel HEX, ELF or raw
// binary); an ELF file's loadable segments are read through the served ELFSharp.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using ELFSharp.ELF;
using ELFSharp.ELF.Segments;

namespace ElfioWrapper
{
    public abstract class SegmentInfo
    {
        /// <summary>
        /// Size of each memory's window in the ELF address space; flash is below the first one.
        /// </summary>
        private const uint Window = 0x10000;

        internal readonly string Name;
        internal uint Address;
        internal byte[] Data;

        protected SegmentInfo(string name, uint baseAddress, byte[] data, uint length)
        {
            Name = name;
            Address = baseAddress;
            Data = data.Take((int)length).ToArray();
        }

        protected SegmentInfo(string name, uint baseAddress, string filePath)
        {
            Name = name;
            byte[] bytes = File.ReadAllBytes(filePath);
            var chunks = new List<KeyValuePair<uint, byte[]>>();
            if (bytes.Length >= 4 && bytes[0] == 0x7F && bytes[1] == 'E' && bytes[2] == 'L' && bytes[3] == 'F')
            {
                // The segments loaded into this memory, at their load addresses.
                uint end = baseAddress == 0 ? 0x800000 : baseAddress + Window;
                using (var elf = ELFReader.Load<uint>(filePath))
                {
                    foreach (Segment<uint> segment in elf.Segments)
                    {
                        if (segment.Type == SegmentType.Load && segment.FileSize > 0 && segment.PhysicalAddress >= baseAddress && segment.PhysicalAddress < end)
                            chunks.Add(new KeyValuePair<uint, byte[]>(segment.PhysicalAddress - baseAddress, segment.GetFileContents()));
                    }
                }
            }
            else if (bytes.Length > 0 && bytes[0] == ':')
            {
                chunks = ReadHex(File.ReadAllLines(filePath));
            }
            else
            {
                chunks.Add(new KeyValuePair<uint, byte[]>(0, bytes));
            }

            // One block from the lowest to the highest address; gaps read as erased (0xFF).
            if (chunks.Count == 0)
            {
                Address = baseAddress;
                Data = new byte[0];
                return;
            }
            uint low = chunks.Min(c => c.Key);
            uint high = chunks.Max(c => c.Key + (uint)c.Value.Length);
            Data = Enumerable.Repeat((byte)0xFF, (int)(high - low)).ToArray();
            foreach (var chunk in chunks)
                Array.Copy(chunk.Value, 0, Data, chunk.Key - low, chunk.Value.Length);
            Address = baseAddress + low;
        }

        /// <summary>
        /// Data records of an Intel HEX file, with extended segment (02) and linear (04) addresses.
        /// </summary>
        private static List<KeyValuePair<uint, byte[]>> ReadHex(string[] lines)
        {
            var chunks = new List<KeyValuePair<uint, byte[]>>();
            uint upper = 0;
            foreach (string line in lines.Select(l => l.Trim()).Where(l => l.StartsWith(":")))
            {
                byte[] record = Enumerable.Range(0, (line.Length - 1) / 2)
                    .Select(i => byte.Parse(line.Substring(1 + i * 2, 2), NumberStyles.HexNumber)).ToArray();
                if (record.Length < 5 || record.Length != record[0] + 5 || record.Aggregate(0, (sum, b) => sum + b) % 256 != 0)
                    throw new InvalidDataException("Bad Intel HEX record: " + line);
                uint offset = (uint)(record[1] << 8 | record[2]);
                byte[] data = record.Skip(4).Take(record[0]).ToArray();
                switch (record[3])
                {
                    case 0:
                        chunks.Add(new KeyValuePair<uint, byte[]>(upper + offset, data));
                        break;
                    case 1:
                        return chunks;
                    case 2:
                        upper = (uint)(data[0] << 8 | data[1]) << 4;
                        break;
                    case 4:
                        upper = (uint)(data[0] << 8 | data[1]) << 16;
                        break;
                }
            }
            return chunks;
        }
    }

    public class TextSegmentInfo : SegmentInfo
    {
        public TextSegmentInfo(string filePath) : base(".text", 0, filePath) { }
    }

    public class EepromSegmentInfo : SegmentInfo
    {
        public EepromSegmentInfo(string filePath) : base(".eeprom", 0x810000, filePath) { }
    }

    public class FuseSegmentInfo : SegmentInfo
    {
        public FuseSegmentInfo(byte[] data, uint length) : base(".fuse", 0x820000, data, length) { }
    }

    public class LockBitsSegmentInfo : SegmentInfo
    {
        public LockBitsSegmentInfo(byte[] data, uint length) : base(".lock", 0x830000, data, length) { }
    }

    public class DeviceSignatureSegmentInfo : SegmentInfo
    {
        public DeviceSignatureSegmentInfo(byte[] data, uint length) : base(".signature", 0x840000, data, length) { }
    }

    public class UserSignatureSegmentInfo : SegmentInfo
    {
        public UserSignatureSegmentInfo(string filePath) : base(".user_signatures", 0x850000, filePath) { }
    }
}
