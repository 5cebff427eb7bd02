/*
 * Turns one option XML node from an AVR32 Studio project into an AVR32ToolChainItemProperty. The
 * valueType attribute picks the converter type, and the value comes either from a single value
 * attribute or from the node's listOptionValue children. When a CProject with conversion settings
 * is passed, include-path and library-path lists are rewritten from project-relative or
 * workspace-macro form into paths relative to the output folder, written with forward slashes.
 * Parse returns null for any node it cannot map, so callers have to skip null results.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;

using Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter.Eclipse;
using ObvaFen.Library.Toolchain;


namespace Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter.Avr32
{
    public static class AVR32StudioToolOptionParser
    {
        #region Constants
        private const string nameAttributeName = "name";
        private const string superClassAttributeName = "superClass";
        private const string idAttributeName = "id";
        private const string valueAttributeName = "value";
        private const string valueTypeAttributeName = "valueType";
        private const string listOptionValueTag = "listOptionValue";
        #endregion
        private const string enumeratedValueTypeName = "enumerated";
        private const string booleanValueTypeName = "boolean";
        private const string stringValueTypeName = "string";
        /// <summary>
        /// These valueType names mark options that carry listOptionValue children instead of a
        /// single value attribute.
        /// </summary>
        private static List<string> listValueTypeNames = new List<string> { "includePath", "undefDefinedSymbols", "definedSymbols", "libs", "libPaths", "stringList", "userObjs" };
        /// <summary>
        /// Both constants are matched as substrings of the superclass, so gnu compiler ids and
        /// avr32 assembler or preprocessor debug-level ids all hit the first one.
        /// </summary>
        private const string enumeratedDebugLevelType = "option.debugging.level";
        private const string enumeratedOptimizationLevelType = "option.optimization.level";

        /// <summary>
        /// Returns null for a node with no attributes, with a missing or empty superClass or
        /// valueType, for an enumerated option other than debug or optimization level, for an
        /// enumerated option with no value attribute, and for an unknown valueType. Boolean and
        /// string options must carry a value attribute, or reading it throws.
        /// </summary>
        public static AVR32ToolChainItemProperty Parse(XmlNode optionNode, string outputFolder = null, CProject cProject = null)
        {
            if (0 == optionNode.Attributes.Count)
                return null;

            AVR32ToolChainItemProperty optionToolChainItemProperty = new AVR32ToolChainItemProperty();
            var nameAttribute = optionNode.Attributes[nameAttributeName];
            var superClassAttribute = optionNode.Attributes[superClassAttributeName];
            var valueTypeAttribute = optionNode.Attributes[valueTypeAttributeName];
            if (superClassAttribute == null || valueTypeAttribute == null ||
                string.IsNullOrEmpty(superClassAttribute.Value) || string.IsNullOrEmpty(valueTypeAttribute.Value))
            {
                return null;
            }
            else
            {
                // The superclass is stored untruncated, and matching against defaults happens
                // later through the normalized key in AVR32StudioToolChainProperties.
                optionToolChainItemProperty.SuperClass = superClassAttribute.Value.ToString();
                string valueType = valueTypeAttribute.Value.ToString();
                switch (valueType)
                {
                    case booleanValueTypeName:
                        optionToolChainItemProperty.Type = typeof(AVR32ToolChainBooleanType);
                        optionToolChainItemProperty.StringValue = optionNode.Attributes[valueAttributeName].Value.ToString();
                        break;

                    case stringValueTypeName:
                        optionToolChainItemProperty.Type = typeof(AVR32ToolChainStringType);
                        optionToolChainItemProperty.StringValue = optionNode.Attributes[valueAttributeName].Value.ToString();
                        break;

                    case enumeratedValueTypeName:
                        optionToolChainItemProperty.Type = typeof(AVR32ToolChainEnumerationType);
                        // EnumeratedType tells the enumeration converter which enum the stored
                        // string names, so only these two families of enumerated options can be
                        // imported.
                        if (optionToolChainItemProperty.SuperClass.Contains(enumeratedDebugLevelType))
                            optionToolChainItemProperty.EnumeratedType = typeof(DebugLevel);
                        else if (optionToolChainItemProperty.SuperClass.Contains(enumeratedOptimizationLevelType))
                            optionToolChainItemProperty.EnumeratedType = typeof(OptimizationLevel);
                        else
                            return null;
                        if (optionNode.Attributes[valueAttributeName] == null)
                            return null;
                        optionToolChainItemProperty.StringValue = optionNode.Attributes[valueAttributeName].Value.ToString();
                        break;
                    default:
                        if (listValueTypeNames.Contains(valueType))
                        {
                            optionToolChainItemProperty.Type = typeof(AVR32ToolChainListType);

                            // The XPath is relative to the option node, so only direct
                            // listOptionValue children are collected, in document order, and each
                            // of them must have a value attribute.
                            XmlNodeList listOptionValueNodes = optionNode.SelectNodes(listOptionValueTag);
                            if (listOptionValueNodes != null)
                            {
                                foreach (XmlNode dNode in listOptionValueNodes)
                                {
                                    string value = dNode.Attributes[valueAttributeName].Value.ToString();
                                    // Only include-path and library-path lists are rewritten, and
                                    // only when project conversion settings exist. Every other
                                    // list keeps its raw strings.
                                    value = IsPathOption(valueType) && cProject != null && cProject.ConversionSettings != null ? GetStudio5RelativePath(value, cProject.ConversionSettings.ProjectPath, outputFolder) : value;
                                    optionToolChainItemProperty.ListValues.Add(value);
                                }
                            }
                        }
                        else
                            return null;

                        break;
                }

                return optionToolChainItemProperty;
            }
        }
        public static bool IsPathOption(string valueType)
        {
            return (valueType == "includePath" || valueType == "libPaths");
        }

        /// <summary>
        /// Quotes are stripped first so that a quoted rooted path is still recognized as rooted and
        /// returned as it is. A relative input is resolved against outputFolder, then made relative
        /// to that folder again, which is passed with a trailing backslash. The result uses forward
        /// slashes.
        /// </summary>
        public static string GetStudio5RelativePath(string directoryPath, string projectPath, string outputFolder)
        {
            directoryPath = directoryPath.Replace("\"", "");
            if (Path.IsPathRooted(directoryPath))
            {
                return directoryPath;
            }
            return CProject.GetRelativePath(GetAbsolutePath(directoryPath, outputFolder), PathConverter.NormalizePath(outputFolder) + "\\").Replace("\\", "/");
        }

        /// <summary>
        /// Example with the workspace macro: "${workspace_loc:/Lib/inc}" loses its prefix and
        /// becomes "Lib\inc}". It is cut at the last "}" to "Lib\inc" and resolves to
        /// outputFolder\..\..\Lib\inc, two levels above the output folder. The macro form needs a
        /// closing brace: without one, LastIndexOf returns -1 and Substring throws.
        /// </summary>
        public static string GetAbsolutePath(string directoryPath, string outputFolder)
        {
            if (directoryPath.Contains("${workspace_loc:/"))
            {
                directoryPath = directoryPath.Replace("${workspace_loc:/", "");
                directoryPath = directoryPath.Replace("/", @"\");
                var length = directoryPath.LastIndexOf("}");
                var index = directoryPath.Substring(0, length);
                return PathConverter.NormalizePath(outputFolder + @"\..\..\" + index);
            }
            // A plain relative path is taken as relative to outputFolder, so "../src" becomes
            // outputFolder\..\src before normalizing.
            directoryPath = directoryPath.Replace("/", @"\");
            return PathConverter.NormalizePath(outputFolder + @"\" + directoryPath);
        }
    }
}
