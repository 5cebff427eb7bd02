/*
 * Decodes named fields out of a raw user-page byte buffer according to a kit description.
 * GetAllParameters returns a header entry for the register, followed by its parameter. The
 * parameter's text value comes from the reader that matches its type: hex, signed or unsigned
 * big-endian integer, zero-terminated string, or bit string. Register offsets are byte positions
 * in the buffer, while parameter offsets and sizes count bits. Each typed read is preceded by an
 * upper-bound check that throws when the field runs past the buffer, and a null description yields
 * an empty list.
 */
using System;
using System.Collections.Generic;
using Teltarex.PelmeVikLib;
using EnvDTE80;

namespace Teltarex.PelmeVik
{
    /// <summary>
    /// One decoded field for display. Offset and size are bit counts parsed from the description,
    /// value is the decoded text, and isreg marks the register header entry, which carries only a
    /// name.
    /// </summary>
    public class UserPageParam
    {
        public string type;
        public string name;
        public string description;
        public int offset;
        public int size;
        public string value;
        public bool isreg;
    }

    public class UserPage
    {
        private byte[] _data;
        private KitsKitInfoKitSpecificUserPage _page;

        /// <summary>
        /// The array reference is kept as given, and every reader indexes into it directly.
        /// </summary>
        public UserPage(KitsKitInfoKitSpecificUserPage page, byte[] data)
        {
            _data = data;
            _page = page;
        }

        public List<UserPageParam> GetAllParameters()
        {
            if (_page != null)
            {
                return GetRegisters();
            }
            else
            {
                return new List<UserPageParam>();
            }
        }

        /// <summary>
        /// Runs only when _page is not null. The first entry is the register header, and the
        /// parameter entries follow it.
        /// </summary>
        private List<UserPageParam> GetRegisters()
        {
            List<UserPageParam> upps = new List<UserPageParam>(); ;
            // regstart is a byte index into _data; each parameter's bit offset is measured from
            // that byte.
            int regstart = GetAttributeOffset(_page.reg);
            string regname = _page.reg.name;
            upps.Add(new UserPageParam {name = regname, isreg = true});
            upps.AddRange(GetParams(_page.reg, regstart));
            return upps;
        }

        /// <summary>
        /// Reads only the single param of the register, so the returned list holds at most one
        /// entry.
        /// </summary>
        private IEnumerable<UserPageParam> GetParams(KitsKitInfoKitSpecificUserPageReg reg, int regstart)
        {
            List<UserPageParam> upps = new List<UserPageParam>();
            if (reg == null)
            {
                return upps;
            }
            string regname = reg.name;
            UserPageParam upp = new UserPageParam();

            upp.type = reg.parameters.param.type;
            upp.name = reg.parameters.param.name;
            upp.description = reg.parameters.param.description;
            // Offsets and sizes accept "0x" hex or decimal text: "0x1C" gives 28 and "12" gives
            // 12. Decimal text that does not parse throws.
            upp.offset = reg.parameters.param.offset.StartsWith("0x") ? Convert.ToInt32(reg.parameters.param.offset.Replace("0x", ""), 16) : int.Parse(reg.parameters.param.offset);
            upp.size = reg.parameters.param.size.StartsWith("0x") ? Convert.ToInt32(reg.parameters.param.size.Replace("0x", ""), 16) : int.Parse(reg.parameters.param.size);
            // The register name joined with itself; it is used only in the out-of-range message.
            string name = regname + "/" + regname;

            // CheckInsideRange throws rather than returning false, so an out-of-range field aborts
            // the whole read with an exception.
            switch (upp.type)
            {
                case "hex":
                    {
                        if (!CheckInsideRange(regstart, upp.offset, upp.size, name))
                        {
                            break;
                        }
                        upp.value = GetHex(regstart, upp.offset, upp.size);
                        break;
                    }
                case "int":
                    {
                        if (!CheckInsideRange(regstart, upp.offset, upp.size, name))
                        {
                            break;
                        }
                        upp.value = GetInt(regstart, upp.offset, upp.size);
                        break;
                    }
                case "uint":
                    {
                        if (!CheckInsideRange(regstart, upp.offset, upp.size, name))
                        {
                            break;
                        }
                        upp.value = GetUInt(regstart, upp.offset, upp.size);
                        break;
                    }
                case "string":
                    {
                        if (!CheckInsideRange(regstart, upp.offset, upp.size, name))
                        {
                            break;
                        }
                        upp.value = GetString(regstart, upp.offset, upp.size);
                        break;
                    }
                case "bit":
                    {
                        if (!CheckInsideRange(regstart, upp.offset, upp.size, name))
                        {
                            break;
                        }
                        upp.value = GetBit(regstart, upp.offset, upp.size);
                        break;
                    }
                // Unknown types skip the range check and get an empty value.
                default:
                    {
                        upp.value = "";
                        break;
                    }
            }
            upps.Add(upp);
            return upps;
        }

        /// <summary>
        /// Offset 12 and size 16 bits become byte offset 2 and length 2, so bytes 0x12 and 0x34 at
        /// regstart+2 and regstart+3 give "1234".
        /// </summary>
        private string GetHex(int regstart, int offset, int size)
        {
            size = size / 8;
            // The offset is rounded up to a whole byte here, while the size is rounded down by
            // integer division.
            offset = (int)Math.Ceiling(offset / 8.0f);
            string value = BitConverter.ToString(_data, regstart + offset, size).Replace("-", "");
            return value;
        }

        /// <summary>
        /// Reads big-endian: with offset 8, size 16 and bytes 0x01 and 0x02, the value goes 1 then
        /// 258. An 8-byte field with its top bit set comes out negative in a long.
        /// </summary>
        private string GetInt(int regstart, int offset, int size)
        {
            offset = offset / 8;
            size = size / 8;
            long value = 0;
            if (size > 8)
            {
                throw new Exception("Integer is too big");
            }
            for (int i = 0; i < size; i++)
            {
                value = (value << 8) + _data[regstart + offset + i];
            }
            return value.ToString();
        }

        /// <summary>
        /// Same big-endian read as GetInt, but into a ulong, so an 8-byte field never comes out
        /// negative.
        /// </summary>
        private string GetUInt(int regstart, int offset, int size)
        {
            offset = offset / 8;
            size = size / 8;
            ulong value = 0;
            if (size > 8)
            {
                throw new Exception("Integer is too big");
            }
            for (int i = 0; i < size; i++)
            {
                value = (value << 8) + _data[regstart + offset + i];
            }
            return value.ToString();
        }

        /// <summary>
        /// Each byte becomes the char with the same code, and reading stops at the first zero byte
        /// or after size/8 bytes.
        /// </summary>
        private string GetString(int regstart, int offset, int size)
        {
            offset = offset / 8;
            size = size / 8;
            string value = "";
            for (int i = 0; i < size; i++)
            {
                char li = (char)_data[regstart + offset + i];
                if (li == 0)
                {
                    return value;
                }
                value += li;
            }
            return value;
        }

        /// <summary>
        /// Bit positions count from the least significant bit of each byte, with offset measured
        /// from regstart. With offset 3, size 2 and a byte of 0x10, bit 4 then bit 3 are read,
        /// giving "10".
        /// </summary>
        private string GetBit(int regstart, int offset, int size)
        {
            string value = "";
            // Each pass reads the next bit, highest bit of the field first.
            for (int j = size; j > 0; j--)
            {
                int o = (offset + j - 1) / 8;
                int r = (offset + j - 1) % 8;
                byte b = (byte)((_data[regstart + o] >> r) & 1);
                value += (b > 0 ? '1' : '0');
            }
            return value;
        }

        /// <summary>
        /// Only the upper bound is checked: the last byte must lie within _data. Negative
        /// positions are not checked.
        /// </summary>
        private bool CheckInsideRange(int regstart, int offset, int size, string name)
        {
            // Rounds the bit span out to whole bytes. For example, 2 bits at offset 7 touch bytes 0 and 1.
            int last = regstart + (offset + size + 7) / 8 - 1;
            if (last >= _data.Length)
            {
                throw new IndexOutOfRangeException($"{name} index out of range");
            }
            return true;
        }

        /// <summary>
        /// Accepts "0x"-prefixed hex or decimal text after trimming, so " 0x10 " gives 16. Text
        /// that cannot be parsed gives 0, the start of _data.
        /// </summary>
        private static int GetAttributeOffset(KitsKitInfoKitSpecificUserPageReg param)
        {
                var o = param.offset.Trim();
                if (o.StartsWith("0x"))
                {
                    return Convert.ToInt32(o.Replace("0x", ""), 16);
                }
                int x;
                if (int.TryParse(o ,out x))
                {
                    return x;
                }
                return 0;
        }
    }
}
