// Stand-in for the shell automation library (outside code, not served by any registry): settings
// classes whose public properties are kept for the user, one file for each class.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Clide
{
    /// <summary>A settings class that the environment creates and shares.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class SettingsAttribute : Attribute
    {
    }

    public interface ISettingsManager
    {
        /// <summary>Sets the properties to their saved values, else to their [DefaultValue].</summary>
        void Read(object settings);

        /// <summary>Saves the properties; with <paramref name="saveDefaults"/> false those at their default are left out.</summary>
        void Save(object settings, bool saveDefaults);
    }

    /// <summary>Base of the settings classes: reads its values when created.</summary>
    public abstract class Settings
    {
        protected Settings(ISettingsManager manager)
        {
            manager.Read(this);
        }
    }

    internal class SettingsManager : ISettingsManager
    {
        private static IEnumerable<PropertyInfo> Properties(object settings)
        {
            return settings.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public)
                .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0);
        }

        private static string FileOf(object settings)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Clide", settings.GetType().FullName + ".settings");
        }

        public void Read(object settings)
        {
            var file = FileOf(settings);
            var saved = File.Exists(file)
                ? File.ReadAllLines(file).Select(l => l.Split(new[] { '=' }, 2)).Where(l => l.Length == 2).ToDictionary(l => l[0], l => l[1])
                : new Dictionary<string, string>();

            foreach (var property in Properties(settings))
            {
                string value;
                if (saved.TryGetValue(property.Name, out value))
                    property.SetValue(settings, TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(value));
                else
                {
                    var defaultValue = property.GetCustomAttribute<DefaultValueAttribute>();
                    if (defaultValue != null)
                        property.SetValue(settings, defaultValue.Value);
                }
            }
        }

        public void Save(object settings, bool saveDefaults)
        {
            var lines = new List<string>();
            foreach (var property in Properties(settings))
            {
                var value = property.GetValue(settings);
                var defaultValue = property.GetCustomAttribute<DefaultValueAttribute>();
                if (!saveDefaults && defaultValue != null && Equals(defaultValue.Value, value))
                    continue;
                lines.Add(property.Name + "=" + TypeDescriptor.GetConverter(property.PropertyType).ConvertToInvariantString(value));
            }

            var file = FileOf(settings);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllLines(file, lines);
        }
    }
}
