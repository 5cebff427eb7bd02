/*
 * Reads an AS4 project file's XML and turns its sections into typed settings objects for the
 * importer. GetProjectFileHandler reads the file, detects the project type from the MANAGEMENT
 * section and returns a handler that holds the parsed document. Each Parse method then fills one
 * settings object from that shared document without changing it, so they can be called in any
 * order. Every Parse method maps child element names to setter lambdas and passes them to
 * SetValue, which trims the text of each leaf child and calls the matching setter. Nested lists
 * such as build configurations, per-file options and memory segments are read from their own nodes
 * in the same way, and unknown leaf elements raise warnings instead of stopping the import.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using ObvaFen.Services;

namespace Teltarex.VsIde.AvrStudio.Project.AvrStudio4ProjectImporter.AvrStudio4
{
    /// <summary>
    /// One instance wraps one parsed project document; the static factory below is the usual way to
    /// obtain it together with the detected project type.
    /// </summary>
    public class Avr4ProjectFileHandler
    {
        /// <summary>
        /// Container elements that SetValue skips without a warning. Elements that hold child
        /// elements are already skipped by its leaf check, so this list matters for empty ones: an
        /// empty INCDIRS element has equal inner text and inner XML and would otherwise be reported
        /// as unknown. All but BREAKPOINTS are read by the per-config methods below.
        /// </summary>
        private static readonly IEnumerable<string> IgnoreNodeNames = new[]
        {
            "OPTIONS",
            "INCDIRS",
            "LIBDIRS",
            "LIBS",
            "LINKOBJECTS",
            "SEGMENTS",
            "BREAKPOINTS"
        };

        /// <summary>
        /// The parsed project shared by every Parse method; none of them modifies it, so one
        /// handler can serve several Parse calls.
        /// </summary>
        private readonly XmlDocument _projectDom = new XmlDocument();

        public Avr4ProjectFileHandler(string projectXml)
        {
            // LoadXml throws XmlException on malformed text, so a handler is never built over a
            // document that failed to parse.
            _projectDom.LoadXml(projectXml);
        }

        #region Static Members

        /// <summary>
        ///     Gets the project file handler specific to the type of project.
        /// </summary>
        /// <param name="projectFileName">AVR Studio 4 Project File Name</param>
        /// <param name="avr4ProjectType">Enum to indicate project type</param>
        /// <returns>Project file handler specific to the project type</returns>

        public static Avr4ProjectFileHandler GetProjectFileHandler(string projectFileName,
            out Avr4ProjectType avr4ProjectType)
        {
            // Stays NONE when the type element is missing or holds text that no case below
            // matches; a handler is returned in every case.
            avr4ProjectType = Avr4ProjectType.NONE;

            using (var sr = new StreamReader(projectFileName))
            {
                // The whole file is read into memory, parsed here only to find the type, and then
                // parsed again by the constructor from the same text.
                string projXml = sr.ReadToEnd();
                var dom = new XmlDocument();
                dom.LoadXml(projXml);
                // Selects every ProjectTypeName under AVRStudio/MANAGEMENT; when several exist,
                // the last one decides the type.
                XmlNodeList projectTypeNode = dom.SelectNodes("AVRStudio" + "/" + "MANAGEMENT" + "/" + "ProjectTypeName");
                if( projectTypeNode == null || projectTypeNode.Count < 1 )
                {
                    return new Avr4ProjectFileHandler(projXml);
                }

                // Line breaks, tabs and spaces are trimmed at both ends, as SetValue does, so a
                // name written on its own indented line still matches; matching after trimming is
                // exact and case-sensitive.
                char[] trimChars = {'\r', '\n', '\t', ' '};
                switch (projectTypeNode[projectTypeNode.Count - 1].InnerText.TrimStart(trimChars).TrimEnd(trimChars))
                {
                    case "Teltarex AVR Assembler":
                        avr4ProjectType = Avr4ProjectType.AVR_ASSEMBLER;
                        break;
                    case "AVR GCC":
                        avr4ProjectType = Avr4ProjectType.AVR_GCC8;
                        break;
                    case "AVRObjectFile":
                        avr4ProjectType = Avr4ProjectType.AVR_OBJECT;
                        break;
                }
                return new Avr4ProjectFileHandler(projXml);
            }
        }

        #endregion

        #region Parse nodes - Methods

        /// <summary>
        ///     Extract the code creation settings for the AVR Studio 4 Project File.
        /// </summary>
        /// <returns>structure containing code creation settings</returns>
        public CodeCreationInfo ParseCodeCreationInfo()
        {
            CodeCreationInfo codeCreationInfo = new CodeCreationInfo();
            // Keys are the child element names under CODE_CREATION. The lambdas capture
            // codeCreationInfo, so SetValue fills the same object that is returned; an element
            // that is absent leaves its property as the new object had it.
            var codeCreationFiledsDictionary = new Dictionary<string, System.Action<string>>
            {
                {"ObjectFile", objectFile => { codeCreationInfo.ObjectFile = objectFile; }},
                {"EntryFile", entryFile => { codeCreationInfo.EntryFile = entryFile; }},
                {"SaveFolder", saveFolder => { codeCreationInfo.SaveFolder = saveFolder; }}
            };
            // If the CODE_CREATION section is missing, nothing is set and an object with its
            // initial values is returned.
            PopulateFields("AVRStudio" + "/" + "CODE_CREATION", codeCreationFiledsDictionary);
            return codeCreationInfo;
        }

        /// <summary>
        ///     Extract the project management settings for the AVR Studio 4 Project File.
        /// </summary>
        /// <returns>structure containing project management settings</returns>
        public ManagementInfo ParseManagementInfo()
        {
            ManagementInfo managementInfo = new ManagementInfo();
            // Every setter here overwrites, so when an element appears more than once the last
            // value wins, the same choice GetProjectFileHandler makes for ProjectTypeName.
            var managementFieldsDictionary = new Dictionary<string, System.Action<string>>
            {
                {"ProjectName", projectName => { managementInfo.ProjectName = projectName; }},
                {"Created", created => { managementInfo.Created = created; }},
                {"LastEdit", lastEdit => { managementInfo.LastEdit = lastEdit; }},
                {"ICON", icon => { managementInfo.Icon = icon; }},
                {"ProjectType", projectType => { managementInfo.ProjectType = projectType; }},
                {"Version", version => { managementInfo.Version = version; }},
                {"Build", build => { managementInfo.Build = build; }},
                {
                    "ProjectTypeName", projectTypeName =>
                    {
                        managementInfo.ProjectTypeName = projectTypeName;
                    }
                }
            };
            PopulateFields("AVRStudio" + "/" + "MANAGEMENT", managementFieldsDictionary);
            return managementInfo;
        }

        /// <summary>
        ///     Extract the debug target settings for the AVR Studio 4 Project File.
        /// </summary>
        public DebugTargetInfo ParseDebugTargetInfo()
        {
            // One object is filled from four places in turn: the DEBUG_TARGET leaves, IO_EXPAND,
            // REGISTERNAMES and the WATCHNAMES panes.
            DebugTargetInfo debugTarget = new DebugTargetInfo();
            //Debug target fields.
            var debugTargetFieldsDictionary = new Dictionary<string, System.Action<string>>
            {
                {"CURRENT_TARGET", currentTarget => { debugTarget.CurrentTarget = currentTarget; }},
                {
                    "CURRENT_PART", currentPart =>
                    {
                        // Removes every occurrence of ".xml" in the text; for example "part.xml"
                        // becomes "part".
                        debugTarget.CurrentPart = currentPart.Replace(".xml", string.Empty);
                    }
                },
                {
                    "COM", com =>
                    {
                        debugTarget.Com = com;
                    }
                },
                {"COMType", comType => { debugTarget.ComType = comType; }},
                {"WATCHNUM", num => { debugTarget.WatchNum = num; }},
                {
                    "BreakOnTrcaeFull", breakOnTrcaeFull =>
                    {
                        debugTarget.BreakOnTrcaeFull = breakOnTrcaeFull;
                    }
                }
            };
            // Only leaf children are read at this level; IO_EXPAND, REGISTERNAMES and WATCHNAMES
            // are skipped silently when they hold child elements and are read by the calls that
            // follow, each from its own path.
            PopulateFields("AVRStudio" + "/" + "DEBUG_TARGET", debugTargetFieldsDictionary);
            //IO expand settings
            var ioExpandFieldsDictionary = new Dictionary<string, System.Action<string>>
            {
                {"HIDE", hide => { debugTarget.IoExpand.Hide = hide; }},
                {"Item", item => { debugTarget.IoExpand.ItemList.Add(item); }}
            };
            PopulateFields("AVRStudio" + "/" + "DEBUG_TARGET" + "/" + "IO_EXPAND", ioExpandFieldsDictionary);
            //register names
            var registerListfieldsDictionary = new Dictionary<string, System.Action<string>>
            {
                {"Register", register => { debugTarget.RegisterNames.Add(register); }}
            };
            PopulateFields("AVRStudio" + "/" + "DEBUG_TARGET" + "/" + "REGISTERNAMES", registerListfieldsDictionary);
            // This is null when WATCHNAMES is missing, and the pane list is then left empty.
            IEnumerable<PaneInfo> paneInfoEnumerable = ParsePaneFields();
            if (paneInfoEnumerable != null)
                debugTarget.PaneInfoList.AddRange(paneInfoEnumerable);
            return debugTarget;
        }

        /// <summary>
        ///     Extract the AVRGCC plugin settings for the AVR Studio 4 Project File.
        /// </summary>
        public AvrGccPluginInfo ParseAvrGccPluginInfo()
        {
            AvrGccPluginInfo avrgccPluginInfo = new AvrGccPluginInfo();
            var avrGccPluginfieldDictionary = new Dictionary<string, System.Action<string>>
            {
                {
                    "LASTCONFIG", lastConfig =>
                    {
                        avrgccPluginInfo.LastConfig = lastConfig;
                    }
                },
                {
                    "USES_WINAVR", usesWinAvr =>
                    {
                        avrgccPluginInfo.UsesWinAvr = usesWinAvr;
                    }
                },
                {"GCC_LOC", gccLoc => { avrgccPluginInfo.GccLoc = gccLoc; }},
                {"MAKE_LOC", makeLoc => { avrgccPluginInfo.MakeLoc = makeLoc; }}
            };
            // As with DEBUG_TARGET, the FILES and CONFIGS containers are skipped here when they
            // hold children and are read by the two calls below.
            PopulateFields("AVRStudio" + "/" + "AVRGCCPLUGIN", avrGccPluginfieldDictionary);

            //Files information
            PopulateFileFields(avrgccPluginInfo);
            //Build configurations under the plug in 
            IEnumerable<AvrStudio4GccProjectConfigProperties> avrStudio4GccProjectConfigPropertiesEnumerable =
                ParseConfigFields();
            // AddRange enumerates the lazy sequence from ParseConfigFields, and that is when each
            // CONFIG is actually parsed.
            avrgccPluginInfo.ConfigList.AddRange(avrStudio4GccProjectConfigPropertiesEnumerable);
            return avrgccPluginInfo;
        }

        /// <summary>
        ///     Extract the AVR Assembler settings for the AVR Studio 4 Project File.
        /// </summary>
        public AvrAssemblerInfo ParseAvrAssemblerInfo()
        {
            #region Initialize

            AvrAssemblerInfo avrAssemblerInfo = new AvrAssemblerInfo();
            // Every assembler value, SourceFiles included, is stored as one plain trimmed string;
            // a repeated element overwrites the earlier one.
            var fieldsDictionary = new Dictionary<string, System.Action<string>>
            {
                {
                    "Folder", folder =>
                    {
                        avrAssemblerInfo.Folder = folder;
                    }
                },
                {
                    "RelPath", relPath =>
                    {
                        avrAssemblerInfo.RelPath = relPath;
                    }
                },
                {
                    "EntryFile", entryFile =>
                    {
                        avrAssemblerInfo.EntryFile = entryFile;
                    }
                },
                {
                    "IncludePath", includePath =>
                    {
                        avrAssemblerInfo.IncludePath = includePath;
                    }
                },
                {
                    "V2IncludePath", v2IncludePath =>
                    {
                        avrAssemblerInfo.V2IncludePath = v2IncludePath;
                    }
                },
                {
                    "V2Parameters", v2Parameters =>
                    {
                        avrAssemblerInfo.V2Parameters = v2Parameters;
                    }
                },
                {
                    "FileType", fileType =>
                    {
                        avrAssemblerInfo.FileType = fileType;
                    }
                },
                {
                    "ObjectName", objectName =>
                    {
                        avrAssemblerInfo.ObjectName = objectName;
                    }
                },
                {
                    "Wrap", wrap =>
                    {
                        avrAssemblerInfo.Wrap = wrap;
                    }
                },
                {
                    "ErrorAsWarning", errorAsWarning =>
                    {
                        avrAssemblerInfo.ErrorAsWarning = errorAsWarning;
                    }
                },
                {
                    "MapFile", mapFile =>
                    {
                        avrAssemblerInfo.MapFile = mapFile;
                    }
                },
                {
                    "ListFile", listFile =>
                    {
                        avrAssemblerInfo.ListFile = listFile;
                    }
                },
                {
                    "Version1", version1 =>
                    {
                        avrAssemblerInfo.Version1 = version1;
                    }
                },
                {
                    "PreCompile", preCompile =>
                    {
                        avrAssemblerInfo.PreCompile = preCompile;
                    }
                },
                {
                    "PostCompile", postCompile =>
                    {
                        avrAssemblerInfo.PostCompile = postCompile;
                    }
                },
                {
                    "SourceFiles", sourceFiles =>
                    {
                        avrAssemblerInfo.SourceFiles = sourceFiles;
                    }
                }
            };

            #endregion

            // The section is the AvrAssembler child of the root element; when it is missing, the
            // returned object keeps its initial values.
            PopulateFields("AVRStudio" + "/" + "AvrAssembler", fieldsDictionary);

            return avrAssemblerInfo;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Sorts each leaf under AVRGCCPLUGIN/FILES into the source, header or other list by its
        /// element name, appending in document order.
        /// </summary>
        private void PopulateFileFields(AvrGccPluginInfo avrGccPluginInfo)
        {
            var avrGccPluginFilefieldsDictionary = new Dictionary<string, System.Action<string>>
            {
                {
                    "SOURCEFILE", sourceFile =>
                    {
                        avrGccPluginInfo.FilesInformation.SourceFileList.Add(sourceFile);
                    }
                },
                {
                    "HEADERFILE", headerFile =>
                    {
                        avrGccPluginInfo.FilesInformation.HeaderFileList.Add(headerFile);
                    }
                },
                {
                    "OTHERFILE", otherFile =>
                    {
                        avrGccPluginInfo.FilesInformation.OtherFileList.Add(otherFile);
                    }
                }
            };
            PopulateFields("AVRStudio" + "/" + "AVRGCCPLUGIN" + "/" + "FILES", avrGccPluginFilefieldsDictionary);
        }

        /// <summary>
        /// Returns a lazy sequence over the CONFIG elements; nothing is parsed until the caller
        /// enumerates it.
        /// </summary>
        private IEnumerable<AvrStudio4GccProjectConfigProperties> ParseConfigFields()
        {
            XmlNodeList nodes = _projectDom.SelectNodes("AVRStudio" + "/" + "AVRGCCPLUGIN" + "/" + "CONFIGS" + "/" + "CONFIG");
            int index = 0;
            return nodes?.Cast<XmlNode>().Select(configNode =>
            {
                XmlNode node = configNode;
                // The counter is captured by the lambda and advanced once per element, so configs
                // receive 0, 1, 2 in document order; enumerating the sequence a second time would
                // continue from where the first pass stopped.
                var innerIndex = index++;
                return CreateConfigInfoStructure(node, innerIndex);
            });
        }

        /// <summary>
        /// Builds one configuration from a CONFIG node: leaf settings first, then each nested list
        /// from its own child container.
        /// </summary>
        private static AvrStudio4GccProjectConfigProperties CreateConfigInfoStructure(XmlNode configNode, int index)
        {
            var configInfo = new AvrStudio4GccProjectConfigProperties();
            var configFieldsDictionary = new Dictionary<string, System.Action<string>>
            {
                {"NAME", name => { configInfo.Name = name; }},
                {
                    "USESEXTERNALMAKEFILE", usesExternalMake =>
                    {
                        // Only the exact text NO turns the external makefile off; YES, an empty
                        // value or lower-case no all count as enabled.
                        configInfo.UseExternalMakeFile = usesExternalMake != "NO";
                    }
                },
                {
                    "EXTERNALMAKEFILE", externalMakeFile =>
                    {
                        configInfo.ExternalMakeFile = externalMakeFile;
                    }
                },
                {"PART", part => { configInfo.Part = part; }},
                {"HEX", hex => { configInfo.Hex = hex; }},
                {"LIST", list => { configInfo.List = list; }},
                {"MAP", map => { configInfo.Map = map; }},
                {
                    "OUTPUTFILENAME", outputfileName =>
                    {
                        // Ensures the .elf extension: "app" becomes "app.elf" and "app.elf" is
                        // kept. The check is case-sensitive, so "app.ELF" becomes "app.ELF.elf".
                        configInfo.OutputFileName = outputfileName.EndsWith(".elf") ? outputfileName : $"{outputfileName}.elf";
                    }
                },
                {"OUTPUTDIR", outputDir => { configInfo.OutputDir = outputDir; }},
                {"ISDIRTY", isDirty => { configInfo.IsDirty = isDirty; }},
                {"OPTIONSFORALL", optionsForAll => { configInfo.OptionsForAll = optionsForAll; }},
                {
                    "LINKEROPTIONS", linkerOptions =>
                    {
                        configInfo.LinkerOptions = linkerOptions;
                    }
                }
            };

            // Leaf settings must be applied first, because PopulateMemorySettingsFields reads
            // LinkerOptions to find the stack address.
            SetValue(configNode, configFieldsDictionary);
            PopulateIncludeDirFields(configInfo, configNode);
            PopulateLibDirFields(configInfo, configNode);
            PopulateLibsFields(configInfo, configNode);
            PopulateLinkObjectsFields(configInfo, configNode);
            PopulateOptionsFields(configInfo, configNode);
            PopulateMemorySettingsFields(configInfo, configNode);
            return configInfo;
        }

        private static void PopulateIncludeDirFields(AvrStudio4GccProjectConfigProperties configInfo, XmlNode xmlConfigNode)
        {
            // The XPath is relative to this CONFIG node; a missing INCDIRS gives null, which
            // SetValue ignores, so the list stays empty. The library, library-directory and
            // link-object methods below follow the same pattern.
            XmlNode xmlNode = xmlConfigNode.SelectSingleNode("INCDIRS");
            var includeDirFieldsDictionary = new Dictionary<string, System.Action<string>>
            {
                {
                    "INCLUDE", include =>
                    {
                        configInfo.IncludeDirList.Add(include);
                    }
                }
            };
            SetValue(xmlNode, includeDirFieldsDictionary);
        }

        private static void PopulateLibDirFields(AvrStudio4GccProjectConfigProperties configInfo, XmlNode xmlConfigNode)
        {
            XmlNode xmlNode = xmlConfigNode.SelectSingleNode("LIBDIRS");
            var libDirFieldsDictionary = new Dictionary<string, System.Action<string>>
            {
                {
                    "LIBDIR", include =>
                    {
                        configInfo.LibDirList.Add(include);
                    }
                }
            };
            SetValue(xmlNode, libDirFieldsDictionary);
        }

        private static void PopulateLibsFields(AvrStudio4GccProjectConfigProperties configInfo, XmlNode xmlConfigNode)
        {
            XmlNode xmlNode = xmlConfigNode.SelectSingleNode("LIBS");
            var libsFieldsDictionary = new Dictionary<string, System.Action<string>>
            {
                {"LIB", include => { configInfo.LibList.Add(include); }}
            };
            SetValue(xmlNode, libsFieldsDictionary);
        }

        private static void PopulateLinkObjectsFields(AvrStudio4GccProjectConfigProperties configInfo, XmlNode xmlConfigNode)
        {
            XmlNode xmlNode = xmlConfigNode.SelectSingleNode("LINKOBJECTS");
            var linkObjectsFieldsDictionary = new Dictionary<string, System.Action<string>>
            {
                {
                    "LINKOBJECT", include =>
                    {
                        configInfo.LinkObjectsList.Add(include);
                    }
                }
            };
            SetValue(xmlNode, linkObjectsFieldsDictionary);
        }

        private static void PopulateOptionsFields(AvrStudio4GccProjectConfigProperties configInfo, XmlNode xmlConfigNode)
        {
            // Each OPTION under OPTIONS becomes one OptionsInfo, added in document order.
            XmlNodeList nodes = xmlConfigNode.SelectNodes("OPTIONS/OPTION");
            if (nodes != null)
                foreach (XmlNode xmlNode in nodes)
                {
                    OptionsInfo optionsInfo = CreateOptionsInfoStructure(xmlNode);
                    configInfo.OptionList.Add(optionsInfo);
                }
        }

        private static OptionsInfo CreateOptionsInfoStructure(XmlNode xmlNode)
        {
            var optionsInfo = new OptionsInfo();
            var orderFieldfieldsDictionary = new Dictionary<string, System.Action<string>>
            {
                {"FILE", file => { optionsInfo.File = file; }},
                {
                    "OPTIONLIST", optionList =>
                    {
                        // OPTIONLIST is kept as one trimmed string and is not split into separate
                        // options.
                        optionsInfo.OptionList = optionList;
                    }
                }
            };
            SetValue(xmlNode, orderFieldfieldsDictionary);

            return optionsInfo;
        }

        private static void PopulateMemorySettingsFields(AvrStudio4GccProjectConfigProperties configInfo, XmlNode xmlConfigNode)
        {
            // Each SEGMENT under SEGMENTS in this config becomes one SegmentInfo, added in
            // document order.
            XmlNodeList nodes = xmlConfigNode.SelectNodes("SEGMENTS/SEGMENT");
            if (nodes != null)
                foreach (XmlNode xmlNode in nodes)
                {
                    SegmentInfo segmentInfo = CreateSegmentInfoStructure(xmlNode);
                    configInfo.MemorySettings.SegmentInfoList.Add(segmentInfo);
                }

            // When the config had no LINKEROPTIONS tag, the initial stack address is left unset.
            SetInitialStackAdressInfo(configInfo, configInfo.MemorySettings);
        }

        private static SegmentInfo CreateSegmentInfoStructure(XmlNode xmlNode)
        {
            var segmentInfo = new SegmentInfo();
            var orderFieldfieldsDictionary = new Dictionary<string, System.Action<string>>
            {
                {"NAME", name => { segmentInfo.Name = name; }},
                {"SEGMENT", segment => { segmentInfo.Segment = segment; }},
                {"ADDRESS", address => { segmentInfo.Address = address; }}
            };
            SetValue(xmlNode, orderFieldfieldsDictionary);

            return segmentInfo;
        }

        /// <summary>
        /// Scans the space-separated linker options for tokens containing __stack and takes the
        /// text after the last '='. For example, "-Wl,--defsym=__stack=0x100" splits into
        /// "-Wl,--defsym", "__stack" and "0x100", which gives 0x100. If several tokens match, the
        /// last one wins.
        /// </summary>
        private static void SetInitialStackAdressInfo(AvrStudio4GccProjectConfigProperties configInfo,
            AvrStudio4GccMemorySettings memorySettingsInfo)
        {
            string linkerOptions = configInfo.LinkerOptions ?? string.Empty;
            char[] ignoreCharacters = {' '};
            string[] splitLinkerOptions = linkerOptions.Split(ignoreCharacters,
                System.StringSplitOptions.RemoveEmptyEntries);
            foreach (string option in splitLinkerOptions)
            {
                // Contains is case-sensitive and matches anywhere in the token.
                if (option.Contains("__stack"))
                {
                    char[] splittingChar = {'='};
                    //Getting initial stack address from linkeroptions
                    string[] initStackAddressArray = option.Split(splittingChar,
                        System.StringSplitOptions.RemoveEmptyEntries);
                    // Set only on a match, so without a __stack token both properties keep the
                    // values they already had.
                    memorySettingsInfo.SpecifyInitialStackAddress = true;
                    memorySettingsInfo.InitialStackAddress = initStackAddressArray.Last();
                }
            }
        }

        /// <summary>
        /// Yields one PaneInfo per child node of WATCHNAMES, lazily; the caller's AddRange is what
        /// runs the parsing.
        /// </summary>
        private IEnumerable<PaneInfo> ParsePaneFields()
        {
            XmlNode watchNode = _projectDom.SelectSingleNode("AVRStudio" + "/" + "DEBUG_TARGET" + "/" + "WATCHNAMES");
            return watchNode?.ChildNodes.Cast<XmlNode>().Select(panelNode => CreatePaneInfoStructure(panelNode));
        }

        /// <summary>
        /// Collects the trimmed text of every Variables leaf under one pane node into its
        /// VariableList, in document order.
        /// </summary>
        private static PaneInfo CreatePaneInfoStructure(XmlNode xmlNode)
        {
            var paneInfo = new PaneInfo();
            var paneFieldsfieldsDictionary = new Dictionary<string, System.Action<string>>
            {
                {"Variables", variable => { paneInfo.VariableList.Add(variable); }}
            };
            SetValue(xmlNode, paneFieldsfieldsDictionary);

            return paneInfo;
        }

        /// <summary>
        /// Resolves an absolute XPath from the document root and passes the first match to
        /// SetValue; a missing section yields null and sets nothing.
        /// </summary>
        private void PopulateFields(string xPath, Dictionary<string, System.Action<string>> dictionary)
        {
            SetValue(_projectDom.SelectSingleNode(xPath), dictionary);
        }

        /// <summary>
        /// Walks only the direct children of xmlNode and dispatches each leaf by its exact,
        /// case-sensitive element name to the matching setter.
        /// </summary>
        private static void SetValue(XmlNode xmlNode, Dictionary<string, System.Action<string>> dictionary)
        {
            if (xmlNode == null)
                return;

            char[] trimChars = {'\r', '\n', '\t', ' '};
            foreach (XmlNode node in xmlNode.ChildNodes)
            {
                //Make sure that there are no child nodes (tags) 
                if (node.InnerText != node.InnerXml)
                    continue;
                string nodeName = node.Name;
                if (dictionary.TryGetValue(nodeName, out var action))
                {
                    // Trims line breaks, tabs and spaces at both ends; for example "\n\t  main.c
                    // \n" becomes "main.c".
                    string nodeInnerText = node.InnerText.TrimStart(trimChars).TrimEnd(trimChars);
                    // Each matching child calls its setter, so scalar setters keep the last value
                    // of a repeated element and list setters add one entry per element.
                    action(nodeInnerText);
                }
                else
                {
                    //Skipping Ignoring node "OPTIONS", "INCDIRS", "LIBDIRS", "LIBS", "LINKOBJECTS", "SEGMENTS", "BREAKPOINTS" as they are parsed seperately.
                    if (IgnoreNodeNames.Any(name => name == node.Name))
                    {
                        continue;
                    }

                    // An unknown leaf is reported as a warning that names the parent and the
                    // child, and parsing continues with the next child.
                    ATServiceProvider.StatusService.ReportStatus(new Status(1000, StatusSeverity.Warning,
                        xmlNode.Name + " Contains an  additional node " + node.Name));
                }
            }
        }
        #endregion
    }

    #region structure - SegmentInfo

    /// <summary>
    /// Holds the trimmed NAME, SEGMENT and ADDRESS child element texts of one SEGMENT element,
    /// filled by CreateSegmentInfoStructure.
    /// </summary>
    public class SegmentInfo
    {
        /// <summary>
        ///     Name attribute of SEGMENT tag in the Memory Settings
        /// </summary>
        public string Name { get; internal set; }

        /// <summary>
        ///     Segment attribute of SEGMENT tag in the Memory Settings
        /// </summary>
        public string Segment { get; internal set; }

        /// <summary>
        ///     Address attribute of SEGMENT tag in the Memory Settings
        /// </summary>
        public string Address { get; internal set; }
    }

    #endregion
}
