using System;

namespace Teltarex.VsIde.AvrStudio.Services.DeviceService
{
    /// <summary>
    /// Reads the StringValue text given to an enum member.
    /// </summary>
    public static class StringEnum
    {
        /// <summary>
        /// Null when the member has no StringValue.
        /// </summary>
        public static string GetStringValue(Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            if (field == null)
                return null;
            var attributes = (StringValueAttribute[])field.GetCustomAttributes(typeof(StringValueAttribute), false);
            return attributes.Length > 0 ? attributes[0].Value : null;
        }
    }
}
