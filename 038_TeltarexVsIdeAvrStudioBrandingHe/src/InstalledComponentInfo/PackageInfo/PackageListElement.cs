using System;
using System.Text;
using System.Diagnostics.CodeAnalysis;

namespace Teltarex.VsIde.AvrStudio.Branding.HelpAbout.InstalledComponentInfo.PackageInfo
{
    /// <summary>
    /// Installed product element
    /// </summary>
    public class PackageListElement
    {
        public PackageListElement(string name, string version, string company, string assembly, string guid)
        {
            Name = name;
            Version = version;
            Guid = guid;
            CompanyName = company;
            Assembly = assembly;
        }

        /// <summary>
        /// Name of the product
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Version of the product
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Name of the company that developed the product
        /// </summary>
        public string CompanyName { get; private set; }

        /// <summary>
        /// Product assembly
        /// </summary>
        public string Assembly { get; private set; }

        /// <summary>
        /// Package GUID
        /// </summary>
        public string Guid { get; private set; }

        /// <summary>
        /// Derives a display name for the package element.
        /// </summary>
        public string DisplayName
        {
            // List box text, e.g. Name "Foo" and Version "1.2" give "Foo (1.2)".
            get { return string.Format("{0} ({1})", Name, Version); }
        }

        /// <summary>
        /// Gets the description of the product for display to the user.
        /// </summary>
		[SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.Text.StringBuilder.AppendLine(System.String,System.Object)", Justification = "Site string will never contain having argument placeholders, so no need for format provider.")]
        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.Text.StringBuilder.AppendLine(System.String)", Justification = "Site string will never contain having argument placeholders, so no need for format provider.")]
        public override string ToString()
        {
            var sb = new StringBuilder();


            sb.AppendLine(Name);
            sb.AppendLine(string.Format("Version: {0}", Version ?? string.Empty));

            // The Assembly line is left out when the value is empty, as it is for extension
            // entries.
            if (!string.IsNullOrEmpty(Assembly))
            {
                sb.AppendLine(string.Format("Assembly: {0}", Assembly ?? string.Empty));
            }

            // Guid.ToString() throws if Guid is null.
            sb.AppendLine(string.Format("Package GUID: {0}", Guid.ToString()));
            sb.AppendLine(string.Format("Company: {0}", CompanyName ?? string.Empty));

            return sb.ToString();
        }

        /// <summary>
        /// Bound by the detail TextBlock in PackageInfoControl.xaml.
        /// </summary>
        public string DisplayText
        {
            get { return ToString(); }
        }
    }
}
