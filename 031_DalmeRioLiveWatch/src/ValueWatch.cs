/*
 * Turns raw target memory bytes into display text for a watched variable.
 * ConvertHexStringToByteArray parses hex text into bytes. GetValue decodes bytes using the type
 * class and size in a TraceDataInfo, as decimal, hex or a character. When GetValue returns null,
 * it records the reason in a static field that all callers share and that GetLastError reads.
 */
using System;
using System.Linq;
using System.Globalization;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services;

namespace DalmeRio.LiveWatch
{
   public static class ValueWatch
    {
      /// <summary>
      /// Only GetValue sets this: it empties it on each call, then stores a message when a check
      /// fails.
      /// </summary>
      static string lastError = "";

      /// <summary>
      /// Returns null for odd-length input; otherwise one byte per two hex digits, ordered by
      /// islittleendian.
      /// </summary>
      public static byte[] ConvertHexStringToByteArray(string hexString, bool islittleendian)
      {

         if (hexString.Length % 2 != 0)
         {
            return null;
         }
         byte[] array = new byte[hexString.Length / 2];
         if (islittleendian)
         {
            // Keeps text order: "AB12" gives {0xAB, 0x12}.
            int count = 0;
            for (int index = 0; index < array.Length; index++)
            {
               var bytes = hexString.Substring(index * 2, 2);
               array[count] = byte.Parse(bytes, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
               count++;
            }
         }
         else
         {
            // Fills the array from its end, which reverses text order: "AB12" gives {0x12, 0xAB};
            // a pair that is not hex returns null.
            int count = hexString.Length/2;
            for (int index = 0; index < array.Length; index++)
            {
               var bytes = hexString.Substring(index * 2, 2);
               count--;
               try
               {
                  array[count] = byte.Parse(bytes, NumberStyles.HexNumber, CultureInfo.InvariantCulture);

               }
               catch (Exception)
               {
                  return null;
               }
            }
         }




         return array;
      }

      public static string GetValue(Byte[] bytes, TraceDataInfo tracedatainfo, bool displayhex, bool islittleendian)
      {
         // Reverses the caller's array in place, before any check runs, because BitConverter below
         // reads bytes in the machine's order; a null array skips this and fails the check below.
         if (!islittleendian && bytes != null)
         {
            Array.Reverse(bytes);
         }
         lastError = string.Empty;
         if (tracedatainfo == null)
         {
            lastError = "Traceinfo not set";
            return null;
         }

         if(bytes == null)
         {
            lastError = "Error in input bytes";
            return null; 
         }
         // The size must equal the byte count exactly; other sizes such as 3 pass here but match
         // no decoding branch below.
         if (tracedatainfo.Size != bytes.Length)
         {
            lastError = "Input bytes do not match size";
            return null;
         }
         string valuestring = string.Empty;
         switch (tracedatainfo.Typeclass)
         {
            case TypeClass.Int:
            case TypeClass.Enum:
               // One byte is read unsigned (0xFF gives "255"), while 2, 4 and 8 bytes are read
               // signed (0xFFFF gives "-1").
               if (tracedatainfo.Size == 1)
               {
                  valuestring = bytes[0].ToString(CultureInfo.InvariantCulture);
               }
               if (tracedatainfo.Size == 2)
               {
                  valuestring = (BitConverter.ToInt16(bytes, 0)).ToString(CultureInfo.InvariantCulture);
               }
               if (tracedatainfo.Size == 4)
               {
                  valuestring = (BitConverter.ToInt32(bytes, 0)).ToString(CultureInfo.InvariantCulture);
               }
               if (tracedatainfo.Size == 8)
               {
                  valuestring = (BitConverter.ToInt64(bytes, 0)).ToString(CultureInfo.InvariantCulture);
               }
            // The decimal text is parsed back (Int64 for 8-byte values, Int32 otherwise);
            // 300 becomes "0x12c".
            if (tracedatainfo.Formatspesifier == FormatSpecifiers.Hexadecimalinteger)
            {
               valuestring = "0x" + (tracedatainfo.Size == 8 ? Convert.ToString(Convert.ToInt64(valuestring, CultureInfo.InvariantCulture), 16) : Convert.ToString(Convert.ToInt32(valuestring), 16));
            }
            break;
            case TypeClass.Char:
               if (tracedatainfo.Size == 1)
               {
                  // A one-byte value whose Address text contains "bool" is shown as a number even
                  // when Singlechar is requested.
                  if (tracedatainfo.Address.Contains("bool"))
                  {
                     valuestring = bytes[0].ToString(CultureInfo.InvariantCulture) ;

                  }
                  else
                  {
                     // Singlechar maps the byte to its character, so 0x41 gives "A"; otherwise it
                     // gives the unsigned number, "65".
                     valuestring = tracedatainfo.Formatspesifier == FormatSpecifiers.Singlechar ? Convert.ToChar(bytes[0]).ToString(CultureInfo.InvariantCulture) : bytes[0].ToString(CultureInfo.InvariantCulture);
                  }
               }
               if (tracedatainfo.Size == 2)
               {
                  valuestring = (BitConverter.ToInt16(bytes, 0)).ToString(CultureInfo.InvariantCulture);
               }
               if (tracedatainfo.Size == 4)
               {
                  valuestring = (BitConverter.ToInt32(bytes, 0)).ToString(CultureInfo.InvariantCulture);
               }
               if (tracedatainfo.Size == 8)
               {
                  valuestring = (BitConverter.ToInt64(bytes, 0)).ToString(CultureInfo.InvariantCulture);
               }
               // Same hex conversion as for Int, so a one-byte 65 becomes "0x41"; Singlechar text
               // never reaches it because the specifier differs.
               if (tracedatainfo.Formatspesifier == FormatSpecifiers.Hexadecimalinteger)
               {
                  valuestring = "0x" + (tracedatainfo.Size == 8 ? Convert.ToString(Convert.ToInt64(valuestring, CultureInfo.InvariantCulture), 16) : Convert.ToString(Convert.ToInt32(valuestring), 16));
               }
               break;
            // Floats are decoded only as a 4-byte single or an 8-byte double, and the hexadecimal
            // specifier is ignored.
            case TypeClass.Float: 
               if (tracedatainfo.Size == 4)
               {
                  valuestring = (BitConverter.ToSingle(bytes, 0)).ToString(CultureInfo.InvariantCulture);
               }
               if (tracedatainfo.Size == 8)
               {
                  valuestring = (BitConverter.ToDouble(bytes, 0)).ToString(CultureInfo.InvariantCulture);
               }

               break;
         }
            // FormatValue returns its input unchanged, so the text built above is the result.
            valuestring = FormatValue(valuestring,tracedatainfo.Formatspesifier);
            return valuestring;
      }

      private static string FormatValue(string s, FormatSpecifiers formatspesifier)
      {
         return s;
      }

      /// <summary>
      /// Empty after any GetValue call that returned text.
      /// </summary>
      public static string GetLastError()
      {
         return lastError;
      }
   }
}
