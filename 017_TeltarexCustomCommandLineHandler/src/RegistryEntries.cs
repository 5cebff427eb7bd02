/*
 * Builds fixed lists of Windows registry values, each with a key path, value name, data and kind,
 * grouped by purpose: file associations, COM class registration, application environment, help
 * catalog and per-user settings. Each group is a property that calls a private builder, and each
 * builder makes its array from string literals through the Add extension on string. So every read
 * of a property returns a fresh array and recomputes derived data such as the processor count.
 * Data is always held as text, even for DWord entries, and many values keep a {0} placeholder that
 * nothing here formats. Nothing here opens or writes the registry.
 */
using System;
using System.Linq;
using Microsoft.Win32;
using System.IO;
using Teltarex.VsIde.AvrStudio.Utils.Help;

namespace Teltarex.CustomCommandLineHandler
{
    /// <summary>
    /// Describes one registry value to be written; it has no behaviour and no validation, so any
    /// field may be null.
    /// </summary>
    internal class RegistryEntry
    {
        /// <summary>
        /// Full key path starting with a hive name, mostly the long form such as HKEY_CLASSES_ROOT;
        /// the FileExts entries use the short HKCU form.
        /// </summary>
        internal string Key;
        /// <summary>
        /// Item1 is the value name, where an empty string means the key's default (unnamed) value;
        /// Item2 is the data as text, e.g. "00000001" for a DWord of 1 or "{0}" awaiting a path.
        /// </summary>
        internal Tuple<string, string> Value;
        /// <summary>
        /// Tells the writer how to interpret Item2; String is the default when Add is called
        /// without a kind.
        /// </summary>
        internal RegistryValueKind ValueKind;
    }

    
    /// <summary>
    /// Public type with an internal constructor and internal members, so only code in the same
    /// assembly can create it or read its groups.
    /// </summary>
    public class RegistryEntries
    {

        /// <summary>
        /// These getters have no backing fields: each get rebuilds the whole array, so two reads
        /// give distinct arrays with equal contents. MaxConcurrentBuilds is re-read from the
        /// processor count on each get of Misc.
        /// </summary>
        internal RegistryEntry[] Shell { get { return createShellKeys(); } }
        internal RegistryEntry[] OptionalFileAssociations { get { return createOptionalFileAssociationKeys(); } }
        internal RegistryEntry[] DefaultFileAssociations { get { return createDefaultFileAssociationKeys(); } }
        internal RegistryEntry[] AppEnv { get { return createAppEnvKeys(); } }
        internal RegistryEntry[] Help { get { return createHelpKeys(); } }
        internal RegistryEntry[] Misc { get { return createMiscKeys(); } }
        internal RegistryEntry[] SendFeedBack { get { return CreateSendFeedBackKey(); } }
        internal RegistryEntry[] UserTemplateLocation { get { return UserTemplateLocationKeys(); }}
        internal RegistryEntry[] ExtensionManager { get { return createExtensionManagerKeys(); } }

        /// <summary>
        /// Holds no state; all data comes from the builder methods on demand.
        /// </summary>
        internal RegistryEntries()
        {
        }

        /// <summary>
        /// Maps project, solution and source extensions to ProgIDs and defines those ProgIDs. In
        /// "{0},7" the part before the comma is the icon file and 7 is the icon index inside it
        /// once {0} is replaced. The "{0} \"%1\"" commands quote %1 so a path containing spaces
        /// reaches the program as one argument. Source-file ProgIDs add /edit before it.
        /// </summary>
        private RegistryEntry[] createDefaultFileAssociationKeys()
        {
            // The obvafen.solution.7.0 default value is set here to a file description and again
            // in the shell group to an object name; whichever group is written later decides the
            // text that ends up in the registry.
            return new[]
                {
                    //Solutions
                    @"HKEY_CLASSES_ROOT\.atsln".Add("", "obvafen.solution.7.0", RegistryValueKind.String),
                    @"HKEY_CLASSES_ROOT\.cproj".Add("", "obvafen.cproj.7.0", RegistryValueKind.String),
                    @"HKEY_CLASSES_ROOT\.cppproj".Add("", "obvafen.cppproj.7.0", RegistryValueKind.String),
                    @"HKEY_CLASSES_ROOT\.asmproj".Add("", "obvafen.asmproj.7.0", RegistryValueKind.String),
                    @"HKEY_CLASSES_ROOT\.objproj".Add("", "obvafen.objproj.7.0", RegistryValueKind.String),
                    @"HKEY_CLASSES_ROOT\.atzip".Add("","obvafen.atzip.7.0",RegistryValueKind.String),
                    @"HKEY_CLASSES_ROOT\.atzip\OpenWithProgids".Add("obvafen.atzip.7.0",""),
                    @"HKEY_CLASSES_ROOT\.atsln\OpenWithProgids".Add("obvafen.solution.7.0",""),
                    @"HKEY_CLASSES_ROOT\.cproj\OpenWithProgids".Add("obvafen.cproj.7.0",""),
                    @"HKEY_CLASSES_ROOT\.cppproj\OpenWithProgids".Add("obvafen.cppproj.7.0",""),
                    @"HKEY_CLASSES_ROOT\.asmproj\OpenWithProgids".Add("obvafen.asmproj.7.0",""),
                    @"HKEY_CLASSES_ROOT\.objproj\OpenWithProgids".Add("obvafen.objproj.7.0",""),
                    @"HKEY_CLASSES_ROOT\obvafen.solution.7.0".Add("", "TELTAREX Studio 7.0 Solution File"),
                    @"HKEY_CLASSES_ROOT\obvafen.solution.7.0\DefaultIcon".Add("", "{0}, 0"),
                    @"HKEY_CLASSES_ROOT\obvafen.cproj.7.0".Add("", "TELTAREX Studio 7.0 C Project"),
                    @"HKEY_CLASSES_ROOT\obvafen.cproj.7.0\DefaultIcon".Add("", "{0},7"),
                    @"HKEY_CLASSES_ROOT\obvafen.cproj.7.0\shell\open\command".Add("", "{0} \"%1\""),
                    @"HKEY_CLASSES_ROOT\obvafen.atzip.7.0".Add("","Teltarex Start Project for Teltarex studio 7.0"),
                    @"HKEY_CLASSES_ROOT\obvafen.atzip.7.0\DefaultIcon".Add("","{0},0"),
                    @"HKEY_CLASSES_ROOT\obvafen.atzip.7.0\shell\open\command".Add("","{0} \"%1\""),
                    @"HKCU\SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\FileExts\.atzip\OpenWithList".Add("obvafen","obvafen.exe"),
                    @"HKCU\SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\FileExts\.atzip\OpenWithProgids".Add("obvafen","obvafen.atzip.7.0"),
                    @"HKCU\SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\FileExts\.atzip\OpenWithProgids".Add("obvafen.atzip.7.0","hex(0):"),
                    @"HKEY_CLASSES_ROOT\obvafen.cppproj.7.0".Add("", "TELTAREX Studio 7.0 C++ Project"),
                    @"HKEY_CLASSES_ROOT\obvafen.cppproj.7.0\DefaultIcon".Add("", "{0},7"),
                    @"HKEY_CLASSES_ROOT\obvafen.cppproj.7.0\shell\open\command".Add("", "{0} \"%1\""),
                    @"HKEY_CLASSES_ROOT\obvafen.asmproj.7.0".Add("","Assembler Project"),
                    @"HKEY_CLASSES_ROOT\obvafen.asmproj.7.0\DefaultIcon".Add("", "{0},8"),
                    @"HKEY_CLASSES_ROOT\obvafen.asmproj.7.0\shell\open\command".Add("", "{0} \"%1\""),
                    @"HKEY_CLASSES_ROOT\obvafen.objproj.7.0".Add("","Object Project"),
                    @"HKEY_CLASSES_ROOT\obvafen.objproj.7.0\DefaultIcon".Add("","{0}, 9"),
                    @"HKEY_CLASSES_ROOT\obvafen.objproj.7.0\shell\open\command".Add("","{0} \"%1\""),

                    //Source Files
                    @"HKEY_CLASSES_ROOT\obvafen.file.7.0\shell\open\command".Add("", "{0} /edit \"%1\""),

                    @"HKEY_CLASSES_ROOT\obvafen.solution.7.0\shell\open\command".Add("", "{0} \"%1\""),
                    @"HKEY_CLASSES_ROOT\.c\OpenWithProgids".Add("obvafen.file.7.0", ""),
                    @"HKEY_CLASSES_ROOT\.cpp\OpenWithProgids".Add("obvafen.file.7.0", ""),
                    @"HKEY_CLASSES_ROOT\.h\OpenWithProgids".Add("obvafen.file.7.0", ""),
                    @"HKEY_CLASSES_ROOT\.hpp\OpenWithProgids".Add("obvafen.file.7.0", ""),
                    @"HKEY_CLASSES_ROOT\.asm\OpenWithProgids".Add("obvafen.file.7.0", ""),
                    @"HKEY_CLASSES_ROOT\.s\OpenWithProgids".Add("obvafen.file.7.0", ""),
                    @"HKEY_CLASSES_ROOT\.x\OpenWithProgids".Add("obvafen.file.7.0", ""),
                    @"HKEY_CLASSES_ROOT\obvafen.c.7.0".Add("", "C Source File"),
                    @"HKEY_CLASSES_ROOT\obvafen.c.7.0\DefaultIcon".Add("", "{0},3"),
                    @"HKEY_CLASSES_ROOT\obvafen.c.7.0\shell".Add("", string.Empty),
                    @"HKEY_CLASSES_ROOT\obvafen.c.7.0\shell\open".Add("", string.Empty),
                    @"HKEY_CLASSES_ROOT\obvafen.c.7.0\shell\open\command".Add("", "{0} /edit \"%1\""),
                    @"HKEY_CLASSES_ROOT\obvafen.cpp.7.0".Add("", "C++ Source File"),
                    @"HKEY_CLASSES_ROOT\obvafen.cpp.7.0\shell".Add("", string.Empty),
                    @"HKEY_CLASSES_ROOT\obvafen.cpp.7.0\shell\open".Add("", string.Empty),
                    @"HKEY_CLASSES_ROOT\obvafen.cpp.7.0\shell\open\command".Add("", "{0} /edit \"%1\""),
                    @"HKEY_CLASSES_ROOT\obvafen.cpp.7.0\DefaultIcon".Add("", "{0},4"),
                    @"HKEY_CLASSES_ROOT\obvafen.h.7.0".Add("", "C Header File"),
                    @"HKEY_CLASSES_ROOT\obvafen.h.7.0\DefaultIcon".Add("", "{0},5"),
                    @"HKEY_CLASSES_ROOT\obvafen.h.7.0\shell".Add("", String.Empty),
                    @"HKEY_CLASSES_ROOT\obvafen.h.7.0\shell\open".Add("", String.Empty),
                    @"HKEY_CLASSES_ROOT\obvafen.h.7.0\shell\open\command".Add("", "{0} /edit \"%1\""),
                    @"HKEY_CLASSES_ROOT\obvafen.hpp.7.0".Add("", "C++ Header File"),
                    @"HKEY_CLASSES_ROOT\obvafen.hpp.7.0\DefaultIcon".Add("", "{0},5"),
                    @"HKEY_CLASSES_ROOT\obvafen.hpp.7.0\shell".Add("", String.Empty),
                    @"HKEY_CLASSES_ROOT\obvafen.hpp.7.0\shell\open".Add("", String.Empty),
                    @"HKEY_CLASSES_ROOT\obvafen.hpp.7.0\shell\open\command".Add("", "{0} /edit \"%1\""),
                    @"HKEY_CLASSES_ROOT\obvafen.asm.7.0".Add("", "Assembly Instruction File"),
                    @"HKEY_CLASSES_ROOT\obvafen.asm.7.0\DefaultIcon".Add("", "{0},2"),
                    @"HKEY_CLASSES_ROOT\obvafen.asm.7.0\shell".Add("", String.Empty),
                    @"HKEY_CLASSES_ROOT\obvafen.asm.7.0\shell\open".Add("", string.Empty),
                    @"HKEY_CLASSES_ROOT\obvafen.asm.7.0\shell\open\command".Add("", "{0} /edit \"%1\"")
                };
        }
        /// <summary>
        /// Writing the default value of an extension key such as .c makes that ProgID the
        /// extension's handler, replacing any existing one. The OpenWithProgids entries in the
        /// default group only add a choice to the Open With list, which is why these seven entries
        /// are kept in their own group.
        /// </summary>
        private RegistryEntry[] createOptionalFileAssociationKeys()
        {
            // The ProgIDs named here must match the obvafen.*.7.0 keys created in the default
            // association group.
            return new[]
                {
                    //Source Files
                    @"HKEY_CLASSES_ROOT\.c".Add("", "obvafen.c.7.0"),
                    @"HKEY_CLASSES_ROOT\.cpp".Add("", "obvafen.cpp.7.0"),
                    @"HKEY_CLASSES_ROOT\.h".Add("", "obvafen.h.7.0"),
                    @"HKEY_CLASSES_ROOT\.hpp".Add("", "obvafen.hpp.7.0"),
                    @"HKEY_CLASSES_ROOT\.asm".Add("", "obvafen.asm.7.0"),
                    @"HKEY_CLASSES_ROOT\.s".Add("", "obvafen.s.7.0"),
                    @"HKEY_CLASSES_ROOT\.x".Add("", "obvafen.x.7.0")
                };
        }
        /// <summary>
        /// Both values live under the same key, so they are two entries with the same Key and
        /// different value names; StubExePath keeps the {0} placeholder like the other path values.
        /// </summary>
        private RegistryEntry[] createAppEnvKeys()
        {
            return new[]
                {
                    @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\AppEnv\14.0\Apps\ObvaFen_7.0".Add("StubExePath","{0}",RegistryValueKind.String),
                    @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\AppEnv\14.0\Apps\ObvaFen_7.0".Add("AppName","ObvaFen",RegistryValueKind.String)
                };
        }
        /// <summary>
        /// Registers two COM classes, each with LocalServer32 pointing at the executable through
        /// {0}. Each CLSID's ProgID subkey names a ProgID whose own CLSID subkey names the same
        /// GUID back, so changing either GUID or ProgID means editing both sides. The App Paths
        /// entry lets the shell find obvafen.exe by bare name.
        /// </summary>
        private RegistryEntry[] createShellKeys()
        {
            // The FeatureControl entries are keyed by the process image name "ObvaFen.exe".
            // They only take effect for a process whose executable file has exactly that name.
            // Each DWord turns the named browser-control feature off (0) or on (1) for that
            // process only.
            return new[]
                {
                    //{9ae4eec7-a285-4b88-a265-98e55f87f843} is the UUID for obvafen;	the ide;	ie: this is an EXE fileserver                    
                    @"HKEY_CLASSES_ROOT\CLSID\{9ae4eec7-a285-4b88-a265-98e55f87f843}".Add("", "ObvaFen 7.0 DTE Object"),
                    @"HKEY_CLASSES_ROOT\CLSID\{9ae4eec7-a285-4b88-a265-98e55f87f843}\LocalServer32".Add("", "{0}"),
                    @"HKEY_CLASSES_ROOT\CLSID\{9ae4eec7-a285-4b88-a265-98e55f87f843}\ProgID".Add("", "obvafen.DTE.7.0"),
                    @"HKEY_CLASSES_ROOT\CLSID\{9ae4eec7-a285-4b88-a265-98e55f87f843}\VersionIndependentProgID".Add("", "obvafen.DTE"),
                    @"HKEY_CLASSES_ROOT\CLSID\{9ae4eec7-a285-4b88-a265-98e55f87f843}\Programmable".Add("", ""),
                    @"HKEY_CLASSES_ROOT\CLSID\{9ae4eec7-a285-4b88-a265-98e55f87f843}\TypeLib".Add("", "{80cc9f66-e7d8-4ddd-85b6-d9e6cd0e93e2}"), //Extensibility v2.2
                    @"HKEY_CLASSES_ROOT\CLSID\{9ae4eec7-a285-4b88-a265-98e55f87f843}\DefaultIcon".Add("", "{0},1200"),
                    @"HKEY_CLASSES_ROOT\CLSID\{9ae4eec7-a285-4b88-a265-98e55f87f843}\Version".Add("", "7.0"),
                    @"HKEY_CLASSES_ROOT\CLSID\{5559b919-6c54-41e2-8f63-86556c300c45}".Add("", "ObvaFen 7.0 Solution Object"),
                    @"HKEY_CLASSES_ROOT\CLSID\{5559b919-6c54-41e2-8f63-86556c300c45}\LocalServer32".Add("", "{0}"),
                    @"HKEY_CLASSES_ROOT\CLSID\{5559b919-6c54-41e2-8f63-86556c300c45}\ProgID".Add("", "obvafen.solution.7.0"),
                    @"HKEY_CLASSES_ROOT\CLSID\{5559b919-6c54-41e2-8f63-86556c300c45}\VersionIndependentProgID".Add("", "obvafen.Solution"),
                    @"HKEY_CLASSES_ROOT\CLSID\{5559b919-6c54-41e2-8f63-86556c300c45}\Programmable".Add("", ""),
                    @"HKEY_CLASSES_ROOT\CLSID\{5559b919-6c54-41e2-8f63-86556c300c45}\TypeLib".Add("", "{80cc9f66-e7d8-4ddd-85b6-d9e6cd0e93e2}"), //Extensibility v2.2
                    @"HKEY_CLASSES_ROOT\CLSID\{5559b919-6c54-41e2-8f63-86556c300c45}\DefaultIcon".Add("", "{0},1200"),
                    @"HKEY_CLASSES_ROOT\CLSID\{5559b919-6c54-41e2-8f63-86556c300c45}\Version".Add("", "7.0"),                    
                    @"HKEY_CLASSES_ROOT\obvafen.DTE.7.0".Add("", "ObvaFen 7.0 DTE Object"),
                    @"HKEY_CLASSES_ROOT\obvafen.DTE.7.0\CLSID".Add("", "{9ae4eec7-a285-4b88-a265-98e55f87f843}"),
                    @"HKEY_CLASSES_ROOT\obvafen.solution.7.0".Add("", "ObvaFen 7.0 Solution Object"),
                    @"HKEY_CLASSES_ROOT\obvafen.solution.7.0\CLSID".Add("", "{5559b919-6c54-41e2-8f63-86556c300c45}"),                    
                    @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\obvafen.exe".Add("", "{0}"),
                    //// HKLM registry setting for HTML and URL lockdown.Internet explorer configuration HKLM registry changes
                    @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Internet Explorer\MAIN\FeatureControl\FEATURE_ENABLE_SCRIPT_PASTE_URLACTION_IF_PROMPT".Add("ObvaFen.exe", "00000000", RegistryValueKind.DWord),
                    @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Internet Explorer\MAIN\FeatureControl\FEATURE_LOCALMACHINE_LOCKDOWN".Add("ObvaFen.exe", "00000001", RegistryValueKind.DWord),
                    @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Internet Explorer\MAIN\FeatureControl\FEATURE_RESTRICT_ABOUT_PROTOCOL_IE7".Add("ObvaFen.exe", "00000001", RegistryValueKind.DWord),
                    @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Internet Explorer\MAIN\FeatureControl\FEATURE_BLOCK_CROSS_PROTOCOL_FILE_NAVIGATION".Add("ObvaFen.exe", "00000001", RegistryValueKind.DWord),
                    @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Internet Explorer\MAIN\FeatureControl\FEATURE_IFRAME_MAILTO_THRESHOLD".Add("ObvaFen.exe", "00000001", RegistryValueKind.DWord),
                    @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Internet Explorer\MAIN\FeatureControl\FEATURE_SCRIPTURL_MITIGATION".Add("ObvaFen.exe", "00000001", RegistryValueKind.DWord),
                    @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Internet Explorer\MAIN\FeatureControl\FEATURE_SHOW_APP_PROTOCOL_WARN_DIALOG".Add("ObvaFen.exe", "00000001", RegistryValueKind.DWord),
                    @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Internet Explorer\MAIN\FeatureControl\FEATURE_VIEWLINKEDWEBOC_IS_UNSAFE".Add("ObvaFen.exe", "00000001", RegistryValueKind.DWord)
                };
        }
        /// <summary>
        /// Builds key paths from the help configuration. E.g. with registry key K, catalog C and
        /// locale L, the first entry writes LocationPath under K\C and the second writes
        /// CatalogName under K\C\L. The two help settings keys sit under different hives:
        /// UseOnlineHelp is per user and the other two are machine-wide.
        /// </summary>
        private RegistryEntry[] createHelpKeys()
        {
            // The string.Format call on the catalog display name has no arguments and no
            // placeholders, so it returns the text unchanged.
            return new[]
                {
                    (string.Format("{0}\\{1}", HelpManagerConfiguration.HelpManagerCatalogRegistryKey, HelpManagerConfiguration.CatalogName)).Add("LocationPath", string.Format("{0}\\{1}", HelpManagerConfiguration.HelpCatalogBase, HelpManagerConfiguration.CatalogName), RegistryValueKind.String),
                    (string.Format("{0}\\{1}\\{2}", HelpManagerConfiguration.HelpManagerCatalogRegistryKey, HelpManagerConfiguration.CatalogName, HelpManagerConfiguration.CatalogLocale)).Add("CatalogName", string.Format("Teltarex Studio Documentation"), RegistryValueKind.String),
                    (@"HKEY_CURRENT_USER\SOFTWARE\Teltarex\ObvaFen\7.0\Help").Add("UseOnlineHelp", "00000001",RegistryValueKind.DWord),
                    (@"HKEY_LOCAL_MACHINE\SOFTWARE\Teltarex\ObvaFen\7.0\Help").Add("NewContentAndUpdateService", string.Format("http://help-catalogs.example/catalogs/{0}/{1}", HelpManagerConfiguration.CatalogName, HelpManagerConfiguration.CatalogLocale), RegistryValueKind.String),
                     @"HKEY_LOCAL_MACHINE\SOFTWARE\Teltarex\ObvaFen\7.0\Help".Add("OverwriteDefaultContentSource", "1", RegistryValueKind.DWord)
                };
        }
        /// <summary>
        /// Per-user general settings. Both are DWord entries whose data is decimal text to be
        /// parsed.
        /// </summary>
        private RegistryEntry[] createMiscKeys()
        {
            // MaxConcurrentBuilds uses Math.Max with 1 so the value is never below one; on an
            // 8-processor machine the data is "8", stored as DWord 8. The value is fixed when Misc
            // is read, not when the entry is later applied.
            return new[]
                {
                @"HKEY_CURRENT_USER\SOFTWARE\Teltarex\ObvaFen\7.0\General".Add("SuppressUppercaseConversion", "00000001", RegistryValueKind.DWord),
                @"HKEY_CURRENT_USER\SOFTWARE\Teltarex\ObvaFen\7.0\General".Add("MaxConcurrentBuilds", Math.Max(Environment.ProcessorCount, 1).ToString(), RegistryValueKind.DWord)
                };
        }

        /// <summary>
        /// A single per-user DWord set to 0, turning automatic extension updates off.
        /// </summary>
        private RegistryEntry[] createExtensionManagerKeys()
        {
            return new[]
                {
                @"HKEY_CURRENT_USER\SOFTWARE\Teltarex\ObvaFen\7.0\ExtensionManager".Add("AutomaticallyUpdateExtensions", "00000000", RegistryValueKind.DWord)
                };
        }
        /// <summary>
        /// The data is a String, not a DWord: a star-separated text holding 1, the type name
        /// System.Boolean and True, kept exactly as written so the reader of this setting can parse
        /// it.
        /// </summary>
        private RegistryEntry[] CreateSendFeedBackKey()
        {
            return new[]
                {
                @"HKEY_CURRENT_USER\SOFTWARE\Teltarex\ObvaFen\7.0\ApplicationPrivateSettings\Teltarex\AVRStudio\Branding\UsageExperiencePackage\ASFeedbackOptionsPage".Add("SendFeedBack", "1*System.Boolean*True", RegistryValueKind.String)
                };
        }

        /// <summary>
        /// ExpandString keeps %USERPROFILE% literally in the registry and lets it be expanded when
        /// the value is read, so each user gets their own Documents path. The doubled backslashes
        /// are C# escapes, giving single backslashes in the data.
        /// </summary>
        private RegistryEntry[] UserTemplateLocationKeys()
        {
            return new[]
            {
                @"HKEY_CURRENT_USER\SOFTWARE\Teltarex\ObvaFen\7.0".Add("UserProjectTemplatesLocation", "%USERPROFILE%\\Documents\\Teltarex Studio\\7.0\\Templates\\ProjectTemplates", RegistryValueKind.ExpandString),
                @"HKEY_CURRENT_USER\SOFTWARE\Teltarex\ObvaFen\7.0".Add("UserItemTemplatesLocation", "%USERPROFILE%\\Documents\\Teltarex Studio\\7.0\\Templates\\ItemTemplates", RegistryValueKind.ExpandString),
                @"HKEY_CURRENT_USER\SOFTWARE\Teltarex\ObvaFen\7.0".Add("VisualStudioProjectsLocation", "%USERPROFILE%\\Documents\\Teltarex Studio\\7.0", RegistryValueKind.ExpandString)
            };
        }
    }
    /// <summary>
    /// Lets each entry be written as a key literal followed by its value, keeping the long tables
    /// readable.
    /// </summary>
    internal static class StringExtensions
    {
        /// <summary>
        /// Creates a new RegistryEntry rather than adding to any collection; the key string is only
        /// stored, never parsed or checked. Leaving out valueKind gives String, so DWord entries
        /// must pass their kind explicitly.
        /// </summary>
        public static RegistryEntry Add(this string key, string valueName, string valueObject,
                                    RegistryValueKind valueKind = RegistryValueKind.String)
        {
            return new RegistryEntry
            {
                Key = key,
                Value = Tuple.Create(valueName, valueObject),
                ValueKind = valueKind
            };
        }
    }
}
