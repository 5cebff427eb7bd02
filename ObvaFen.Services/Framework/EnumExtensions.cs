// Display texts of enumeration values.
using System;
using System.Reflection;

namespace ObvaFen.Framework
{
    /// <summary>
    /// The text an enumeration value is shown with.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TextValueAttribute : Attribute
    {
        public TextValueAttribute(string text)
        {
            Text = text;
        }

        public string Text { get; private set; }
    }

    public static class EnumExtensions
    {
        /// <summary>
        /// The value's TextValue, or its name when it has none.
        /// </summary>
        public static string GetText(this Enum value)
        {
            FieldInfo field = value.GetType().GetField(value.ToString());
            TextValueAttribute text = field == null ? null : (TextValueAttribute)Attribute.GetCustomAttribute(field, typeof(TextValueAttribute));
            return text != null ? text.Text : value.ToString();
        }
    }
}
