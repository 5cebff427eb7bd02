namespace ObvaFen.Library
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// Keeps the key=value pairs of one text file in memory. Keys are compared case-sensitively.
    /// </summary>
    public class PropertyFile
    {
        private Dictionary<string, string> list;
        private string fileName;

/// <summary>
/// Creates a Dictionary can be used for string manipulations, contructor accepts path to the file containing all properties
/// </summary>
/// <param name="fileName"></param>
        public PropertyFile(string fileName)
        {
            Reload(fileName);
        }

        /// <summary>
        /// Gets the value or returns default value is key in not found
        /// </summary>
        /// <param name="key">Key for Value</param>
        /// <param name="defValue">Value</param>
        /// <returns></returns>
        public string Get(string key, string defValue)
        {
            // An empty stored value is returned as is. defValue is used only when the key is
            // absent.
            if (Get(key) != null)
                return Get(key);
            return defValue;
        }

        /// <summary>
        /// Get the value for given key
        /// </summary>
        /// <param name="key">Key for Value</param>
        /// <returns></returns>
        public string Get(string key)
        {
            if (!(list.ContainsKey(key)))
                return null;
            return list[key];
        }

        /// <summary>
        /// Set the value for specific value for a Key
        /// </summary>
        /// <param name="key">Key for Value</param>
        /// <param name="value">Value</param>
        public void Set(string key, object value)
        {
            if (!(list.ContainsKey(key)))
            {
                // The value's ToString result is stored, so a null value throws.
                list.Add(key, value.ToString());
                return;
            }
            list[key] = value.ToString();
        }

        /// <summary>
        /// Save File with name used to create object
        /// </summary>
        public void Save()
        {
            Save(fileName);
        }

        /// <summary>
        /// Saves the file to new file and resets the file name
        /// </summary>
        /// <param name="fileName"></param>
        public void Save(string fileName)
        {
            // Save() and Reload() use this name from now on.
            this.fileName = fileName;

            if (!File.Exists(fileName))
                File.Create(fileName).Dispose();

            StreamWriter objSaveFile = new StreamWriter(fileName);

            foreach (string key in list.Keys.ToArray())
            {
                // Null, empty or whitespace values are not written, so a key set to "" is absent
                // after the next Save and Reload.
                if (!string.IsNullOrWhiteSpace(list[key]))
                    objSaveFile.WriteLine(key + "=" + list[key]);
            }

            objSaveFile.Close();
        }

        /// <summary>
        /// Reloaded the file with same name used for creation of object
        /// </summary>
        public void Reload()
        {
            Reload(fileName);
        }

        /// <summary>
        /// Reloads the File with the name and sets it, if no arguments are provided reloads the file with same name used while creation of object
        /// </summary>
        /// <param name="fileName"></param>
        public void Reload(string fileName)
        {
            this.fileName = fileName;
            // Earlier entries are always discarded. A missing file is created empty and leaves the
            // object with no entries.
            list = new Dictionary<string, string>();
            if (File.Exists(fileName))
                loadFromFile(fileName);
            else
                File.Create(fileName).Dispose();
        }

        private void loadFromFile(string file)
        {
            foreach (string line in File.ReadAllLines(file))
            {
                // The comment test looks at the untrimmed line, so ';', '#' or ''' marks a comment
                // only in the first column. Blank lines and lines without '=' are also skipped.
                if ((!string.IsNullOrEmpty(line)) && (!line.StartsWith(";", StringComparison.Ordinal))
                    && !line.StartsWith("#", StringComparison.Ordinal) && !line.StartsWith("'", StringComparison.Ordinal) && line.Contains('='))
                {
                    // The line splits at the first '=', so "a=b=c" gives key "a" and value "b=c".
                    int index = line.IndexOf('=');
                    string key = line.Substring(0, index).Trim();
                    string value = line.Substring(index + 1).Trim();

                    // One matching pair of outer double or single quotes is removed, so "a b" is
                    // read as a b. Save writes values without quotes, so they do not come back.
                    if ((value.StartsWith("\"", StringComparison.Ordinal) && value.EndsWith("\"", StringComparison.Ordinal)) ||
                        (value.StartsWith("'", StringComparison.Ordinal) && value.EndsWith("'", StringComparison.Ordinal)))
                    {
                        value = value.Substring(1, value.Length - 2);
                    }

                    // Add throws on a repeated key, so the first line with a given key wins and
                    // later lines are dropped.
                    try
                    {
                        //ignore dublicates
                        list.Add(key, value);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
    }
}
