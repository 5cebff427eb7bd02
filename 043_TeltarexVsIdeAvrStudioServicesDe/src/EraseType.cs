/*
 * Pairs an EraseTypes value with the text shown for it; ToString returns that text, so lists of
 * these objects display the description.
 */
using System.Diagnostics.CodeAnalysis;
namespace Teltarex.VsIde.AvrStudio.Services.DeviceService
{
    [ExcludeFromCodeCoverage]
    public class EraseType
    {
        #region "Constructors"
        public EraseType(EraseTypes v)
        {
            Value = v;
            // Takes the description from the string attached to the enum value; the second
            // constructor lets the caller supply it instead.
            Description = StringEnum.GetStringValue(v);
        }
        public EraseType(EraseTypes erasetype,string eraseDescription)
        {
            Value = erasetype;
            Description = eraseDescription;
        }
        #endregion "Constructors"
        #region "Public Members"
         /// <summary>
        /// Erase type 
        /// </summary>
        public EraseTypes Value {get;set; }
        /// <summary>
        /// Erase Description
        /// </summary>
        public string Description { get; set; }
        public override string ToString()
        {
            return Description;
        }
        #endregion "Public Members"
    }
}
