/*
 * Holds editor settings as objects in one static dictionary keyed by name, shared by the whole
 * process. CustomEditorSettingsPage fills the three constant keys. Readers choose between a
 * throwing lookup and a TryGet.
 */
using System;
using System.Collections.Generic;

namespace Teltarex.VsIde.AvrStudio.Project
{
    public static class CustomEditorSettingsContainer
    {
        private static IDictionary<string, object> _properties = new Dictionary<string, object>();

        private static object _syncLock;
        
        public const string RemoveTrailingWhiteSpace = "RemoveTrailingWhiteSpace";

        public const string SupportEncodingConversion = "SupportEncodingConversion";

        public const string ShowErrorListbyDefault = "ShowErrorListbyDefault";
        
        static CustomEditorSettingsContainer()
        {
            _syncLock = new object();
        }

        /// <summary>
        /// Throws when the key was never set, for example before the options page has loaded or
        /// applied its values.
        /// </summary>
        public static object GetPropertyValue(string propertyName)
        {
            if (_properties.ContainsKey(propertyName))
            {
                return _properties[propertyName];
            }

            throw new Exception(string.Format("Property not found in the MakeFileExecutablePath", propertyName));
        }
    
        public static bool TryGetPropertyValue(string propertyName, out object propertyValue)
        {
            return _properties.TryGetValue(propertyName, out propertyValue);
        }

        /// <summary>
        /// Overwrites any existing value and adds the key if it is missing.
        /// </summary>
        public static void SetPropertyValue(string propertyName, object propertyValue)
        {
            _properties[propertyName] = propertyValue;
        }
    }
}
