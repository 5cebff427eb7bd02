/*
 * Lists the display formats a watched value can ask for; only Hexadecimalinteger and Singlechar
 * change what ValueWatch outputs.
 */
namespace DalmeRio.LiveWatch
{
   public enum FormatSpecifiers
   {
      None = 0,
      Signeddecimalinteger = 1,
      Usigneddecimalinteger = 2,
      Unsignedbinarynumber = 3,
      Unsignedoctalinteger = 4,
      Hexadecimalinteger = 5,
      Streng = 6,
      Signedfloatingpoint = 7,
      Signedscientificnotation = 8,
      Singlechar = 9
    }

}
