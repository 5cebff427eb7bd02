/*
 * Registers a language's code-snippet settings under Languages\CodeExpansions\{LanguageStringId},
 * and Unregister removes that key again. The key's default value is the language GUID in braces
 * format, and it also stores the display name, the full escaped index path, the lowercased
 * language id, the package GUID and ShowRoots as 1 or 0. The ForceCreateDirs and Paths subkeys
 * both get the same semicolon-separated list: a snippet folder under the component path followed
 * by the user's Code Snippets folder under %MyDocs%. AllowMultiple lets one package register
 * several languages, each under its own key.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;

namespace Teltarex.VsIde.AvrStudio.LanguageServices.AvrGCCLanguage
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RegisterSnippetsAttribute : RegistrationAttribute
    {
        private Guid _languageGuid;
        private bool _showRoots;
        private short _displayName;
        private string _languageStringId;
        private string _indexPath;
        private string _forceCreateDirectories;
        private string _paths;

        public RegisterSnippetsAttribute(string languageGuid, bool showRoots, short displayName, string languageStringId, string indexPath, string forceCreateDirectories, string paths)
        {
            _languageGuid = new Guid(languageGuid);
            _showRoots = showRoots;
            _displayName = displayName;
            _languageStringId = languageStringId;
            _indexPath = indexPath;
            _forceCreateDirectories = forceCreateDirectories;
            _paths = paths;
        }

        public string LanguageGuid
        {
            // The "B" format writes the GUID inside braces, which is the form stored in the key's
            // default value.
            get { return _languageGuid.ToString("B"); }
        }

        public bool ShowRoots
        {
            get { return _showRoots; }
        }

        public short DisplayName
        {
            get { return _displayName; }
        }

        public string LanguageStringId
        {
            get { return _languageStringId; }
        }

        public string IndexPath
        {
            get { return _indexPath; }
        }

        public string ForceCreateDirectories
        {
            get { return _forceCreateDirectories; }
        }

        public string Paths
        {
            get { return _paths; }
        }

        private string LanguageName()
        {
            return string.Format(CultureInfo.InvariantCulture, @"Languages\CodeExpansions\{0}", LanguageStringId);
        }

        public override void Register(RegistrationContext context)
        {
            // Without a registration context there is nowhere to write, so the call does nothing.
            if (context == null)
            {
                return;
            }

            using (RegistrationAttribute.Key languageKey = context.CreateKey(LanguageName()))
            {
                languageKey.SetValue(string.Empty, LanguageGuid);

                string indexPath = context.ComponentPath;
                indexPath = Path.Combine(indexPath, IndexPath);
                // The index path is resolved against the component's folder and made absolute
                // before being escaped for the registry.
                indexPath = context.EscapePath(Path.GetFullPath(indexPath));

                languageKey.SetValue("DisplayName", DisplayName.ToString(CultureInfo.InvariantCulture));
                languageKey.SetValue("IndexPath", indexPath);
                languageKey.SetValue("LangStringId", LanguageStringId.ToLowerInvariant());
                languageKey.SetValue("Package", context.ComponentType.GUID.ToString("B"));
                // The flag is stored as the integer 1 or 0.
                languageKey.SetValue("ShowRoots", ShowRoots ? 1 : 0);

                string forceCreateDirsPath = context.ComponentPath;
                // A "bin\Debug" part is removed from the component path, so a component path
                // ending in "bin\Debug" resolves the snippet folder from the folder above it.
                forceCreateDirsPath = forceCreateDirsPath.Replace(@"bin\Debug", "");
                forceCreateDirsPath = Path.Combine(forceCreateDirsPath, ForceCreateDirectories);
                forceCreateDirsPath = context.EscapePath(Path.GetFullPath(forceCreateDirsPath));
                // The leading semicolon appends the user's Code Snippets folder as a second entry
                // after the component's snippet folder.
                string pathsAddon = ";%MyDocs%\\Code Snippets\\";
                using (RegistrationAttribute.Key forceCreateDirs = languageKey.CreateSubkey("ForceCreateDirs"))
                {
                    forceCreateDirs.SetValue(LanguageStringId, forceCreateDirsPath + pathsAddon);
                }

                using (RegistrationAttribute.Key paths = languageKey.CreateSubkey("Paths"))
                {
                    paths.SetValue(LanguageStringId, forceCreateDirsPath + pathsAddon);
                }
            }
        }

        public override void Unregister(RegistrationContext context)
        {
            if (context != null)
            {
                // The whole language key is removed, including its ForceCreateDirs and Paths
                // subkeys.
                context.RemoveKey(LanguageName());
            }
        }
    }
}
