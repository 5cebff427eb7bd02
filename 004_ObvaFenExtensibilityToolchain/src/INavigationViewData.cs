namespace ObvaFen.Extensibility.Toolchain
{
    /// <summary>
    /// A class that defines information which displayed in a list view.
    /// </summary>
    public class LabelsNavigationViewData : INavigationViewData
    {
        /// <summary>
        /// Text displayed in the list view.
        /// </summary>
        public string Label
        {
            get;
            set;
        }

        /// <summary>
        /// First column of the list view.
        /// </summary>
        public string File
        {
            get;
            set;
        }

        /// <summary>
        /// Second column of the list view corresponsing to debug information. 
        /// </summary>
        public int Line
        {
            get;
            set;
        }

        /// <summary>
        /// This is FullPath of the file.
        /// </summary>
        public string AbsolutePath
        {
            get;
            set;
        }

        /// <summary>
        /// Two instances are equal when File, AbsolutePath and Label match ignoring case and Line
        /// matches exactly. Null matches null, but null does not match empty.
        /// </summary>
        public override bool Equals(object obj)
        {
            // If both refer to the same instance return true.
            if (object.ReferenceEquals(this, obj))
            {
                return true;
            }

            // If parameter cannot be cast, return false.
            LabelsNavigationViewData rhs = obj as LabelsNavigationViewData;
            if ((object)rhs == null)
            {
                return false;
            }

            // Return true if the fields match:
            if (string.Equals(this.File, rhs.File, System.StringComparison.OrdinalIgnoreCase)
                    && string.Equals(this.AbsolutePath, rhs.AbsolutePath, System.StringComparison.OrdinalIgnoreCase)
                    && string.Equals(this.Label, rhs.Label, System.StringComparison.OrdinalIgnoreCase)
                    && object.Equals(this.Line, rhs.Line))
            {
                return true;
            }

            return false;
        }

        public override int GetHashCode()
        {
            int i = 0;
            // Null and empty strings are skipped, so they add nothing to the hash.
            if (!string.IsNullOrEmpty(File))
            {
                // Upper-casing before hashing keeps the hash in step with the case-insensitive
                // Equals.
                i = i ^ File.ToUpperInvariant().GetHashCode();
            }
            if (!string.IsNullOrEmpty(AbsolutePath))
            {
                i = i ^ AbsolutePath.ToUpperInvariant().GetHashCode();
            }
            if (!string.IsNullOrEmpty(Label))
            {
                i = i ^ Label.ToUpperInvariant().GetHashCode();
            }
            // Line is added after the XORs. Equal File and AbsolutePath strings cancel each other:
            // "a.c" for both gives 0 before Line is added.
            i += Line.GetHashCode();
            return i;
        }
    }
    
    /// <summary>
    /// A class that defines information which displayed in a list view.
    /// </summary>
    public class OutputNavigationViewData : INavigationViewData
    {
        /// <summary>
        /// First column of the list view.
        /// </summary>
        public string File
        {
            get;
            set;
        }

        /// <summary>
        /// This is FullPath of the file.
        /// </summary>
        public string AbsolutePath
        {
            get;
            set;
        }

        /// <summary>
        /// Same rule as the label data, without Label or Line.
        /// </summary>
        public override bool Equals(object obj)
        {
            // If both refer to the same instance return true.
            if (object.ReferenceEquals(this, obj))
            {
                return true;
            }

            // If parameter cannot be cast, return false.
            OutputNavigationViewData rhs = obj as OutputNavigationViewData;
            if ((object)rhs == null)
            {
                return false;
            }

            // Return true if the fields match:
            if (string.Equals(this.File, rhs.File, System.StringComparison.OrdinalIgnoreCase)
                    && string.Equals(this.AbsolutePath, rhs.AbsolutePath, System.StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            return false;
        }

        public override int GetHashCode()
        {
            int i = 0;
            if (!string.IsNullOrEmpty(File))
            {
                // Upper-casing before hashing keeps the hash in step with the case-insensitive
                // Equals.
                i = i ^ File.ToUpperInvariant().GetHashCode();
            }
            if (!string.IsNullOrEmpty(AbsolutePath))
            {
                i = i ^ AbsolutePath.ToUpperInvariant().GetHashCode();
            }
            return i;
        }
    }

    /// <summary>
    /// A class that defines information which displayed in a list view.
    /// </summary>
    public class DependenciesNavigationViewData : INavigationViewData
    {
        /// <summary>
        /// First column of the list view.
        /// </summary>
        public string File
        {
            get;
            set;
        }

        /// <summary>
        /// This is FullPath of the file.
        /// </summary>
        public string AbsolutePath
        {
            get;
            set;
        }

        public FileType FileType
        {
            get;
            set;
        }

        /// <summary>
        /// FileType is compared by its name text. For a defined member this gives the same result
        /// as comparing the values.
        /// </summary>
        public override bool Equals(object obj)
        {
            // If both refer to the same instance return true.
            if (object.ReferenceEquals(this, obj))
            {
                return true;
            }

            // If parameter cannot be cast, return false.
            DependenciesNavigationViewData rhs = obj as DependenciesNavigationViewData;
            if ((object)rhs == null)
            {
                return false;
            }

            // Return true if the fields match:
            if (string.Equals(this.File, rhs.File, System.StringComparison.OrdinalIgnoreCase)
                    && string.Equals(this.AbsolutePath, rhs.AbsolutePath, System.StringComparison.OrdinalIgnoreCase)
                    && string.Equals(this.FileType.ToString(), rhs.FileType.ToString(), System.StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            return false;
        }

        public override int GetHashCode()
        {
            int i = 0;
            if (!string.IsNullOrEmpty(File))
            {
                i = i ^ File.ToUpperInvariant().GetHashCode();
            }
            if (!string.IsNullOrEmpty(AbsolutePath))
            {
                i = i ^ AbsolutePath.ToUpperInvariant().GetHashCode();
            }
            // Enum ToString never returns null or empty, so FileType always contributes to the
            // hash.
            if(!string.IsNullOrEmpty(this.FileType.ToString()))
            {
                i = i ^ this.FileType.ToString().GetHashCode();
            }
            return i;
        }
    }
}
