namespace Teltarex.VsIde.AvrStudio.Debugging.DebugCommands
{
    using global::ObvaFen.Framework;
    using global::ObvaFen.Services;
    using global::ObvaFen.Services.Device;
    using global::ObvaFen.Services.Tool;
    using global::ObvaFen.Extensibility.Toolchain;
    using Teltarex.VsIde.AvrStudio.Project;
    using Teltarex.VsIde.AvrStudio.Project.Management;
    using Teltarex.VsIde.AvrStudio.Services.TargetService;
    using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services;
    using Teltarex.VsIde.AvrStudio.Utils;
    using EnvDTE;
    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.Shell;
    using Microsoft.VisualStudio.Shell.Interop;
    using Microsoft.Win32;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel.Design;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Resources;
    using System.Runtime.InteropServices;
    using System.Text.RegularExpressions;
    using System.Windows.Forms;
    using System.Windows.Threading;
    using System.Xml;
    using CoreNotificationProvider = Teltarex.AVRStudio.Branding.CoreNotificationProvider;

    /// <summary>
    /// This is the class that implements the package exposed by this assembly.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The minimum requirement for a class to be considered a valid package for Visual Studio
    /// is to implement the IVsPackage interface and register itself with the shell.
    /// This package uses the helper classes defined inside the Managed Package Framework (MPF)
    /// to do it: it derives from the Package class that provides the implementation of the 
    /// IVsPackage interface and uses the registration attributes defined in the framework to
    /// register itself and its components with the shell.
    /// </para>
    /// </remarks>
    // This attribute tells the registration utility (regpkg.exe) that this class needs
    // to be registered as package.
    [PackageRegistration(UseManagedResourcesOnly = true)]

    [Microsoft.VisualStudio.Shell.ProvideAutoLoad("{ADFC4E64-0397-11D1-9F4E-00A0C911004F}")]

    // This attribute is used to register the informations needed to show the this package
    // in the Help/About dialog of Visual Studio.
    [InstalledProductRegistration("#110", "#112", "1.0", IconResourceID = 400)]
    // This attribute is needed to let the shell know that this package exposes some menus.
    [ProvideMenuResource("Menus.ctmenu", 1)]
    [Guid("313c9f1f-c32b-4096-b95a-a25cee0c7f51")]
    public sealed partial class DebugCommandsPackage : Package
    {
        #region ==========Fields==========


        object _animateicon;
        Dispatcher MainThreadDispatcher;
        

        #region Service components

        private readonly IVsStatusbar _statusBar = GetGlobalService(typeof(SVsStatusbar)) as IVsStatusbar;

        private ITargetService _targetService;        
        #endregion

        public List<string> listDevices = new List<string>();
        public List<Target> listTargets = new List<Target>();
        
        private DTE dte;
        private DTEEvents dteEvents;

        /// <summary>
        /// Indices of Memory Segment ComboBox lists I know about
        /// </summary>
        private int currentIndexComboChoice1 = -1;
        private int currentIndexComboChoice2 = -1;
        private int currentIndexComboChoice3 = -1;
        private int currentIndexComboChoice4 = -1;

        #endregion

        #region ==========Initialization==========
        public DebugCommandsPackage()
        {

                // Inside this method you can place any initialization code that does not require any Visual Studio service. 
                Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Entering constructor for: {0}", this.ToString()));
        }

        protected override void Initialize()
        {
            base.Initialize();
            AppendShellFolderToPathVariableAtProcessLevel();
            this.dte = (DTE)GetGlobalService(typeof(DTE));
            this.dteEvents = this.dte.Events.DTEEvents;
            this.dteEvents.OnStartupComplete += this.DoitWhenGUIloaded;
        }

        private ITargetService TargetServiceObj
        {
            get
            {
                return _targetService ??
                       (_targetService = GetGlobalService(typeof(STargetService)) as ITargetService);
            }
        }

        private static string GetShellInstallPath()
        {
            const string sRegPath = @"SOFTWARE\Microsoft\AppEnv\14.0\";
            const string sAdditionalDllsFolder = "AdditionalDllsFolder";

            string installPath = string.Empty;

            using (RegistryKey rootKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            {
                if (rootKey == null)
                {
                    return installPath;
                }

                using (RegistryKey subKey = rootKey.OpenSubKey(sRegPath))
                {
                    if (subKey == null)
                    {
                        return installPath;
                    }

                    object value = subKey.GetValue(sAdditionalDllsFolder);

                    if (value != null && !string.IsNullOrEmpty(value.ToString()))
                    {
                        installPath = value.ToString();
                    }
                }
            }

            return installPath;
        }

        private void AppendShellFolderToPathVariableAtProcessLevel()
        {
            try
            {
                const string sEnvironmentVariableToAppend = "PATH";
                string currentPathValue = Environment.GetEnvironmentVariable(sEnvironmentVariableToAppend);
                string sInstallationPath = GetShellInstallPath();
                string sNewPathValue = string.Format(currentPathValue + Path.PathSeparator + sInstallationPath);

                string sSearchPattern = sInstallationPath + Path.PathSeparator;

                if (!currentPathValue.Contains(string.Format(sSearchPattern)) && !string.IsNullOrEmpty(sInstallationPath))
                {
                    Environment.SetEnvironmentVariable(sEnvironmentVariableToAppend, sNewPathValue);
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine(string.Format("Failed to Modify the environment path variable with exception: {0}", e.Message));
            }
        }

        private void DoitWhenGUIloaded()
        {
            // Run rest of initialization on a separate thread to be able to update GUI while doing it
            System.Threading.Thread thrd = new System.Threading.Thread(this.InitializeAtThread);
            thrd.Start();
        }
            
        private void InitializeAtThread()
        {
            try
            {
                GetService(typeof(STargetService));
            }
            catch  (Exception e)
            {
                Trace.WriteLine("Exception in initialization of Target service:" + e.ToString());
            }
            _animateicon = (short)0;
            Guid guid1 = new Guid(0x5EFC7975, 0x14BC, 0x11CF, 0x9B, 0x2B, 0x00, 0xAA, 0x00, 0x57, 0x38, 0x19);

            OleMenuCommandService mcs = GetService(typeof(IMenuCommandService)) as OleMenuCommandService;
            if (null != mcs)
            {
                CommandID idSetStart = new CommandID(guid1, 246);
                OleMenuCommand menuItem = new OleMenuCommand(this.OnSetStart, idSetStart);
                mcs.AddCommand(menuItem);

                // Add debugging toolbar memory type user-listed-choice callbacks
                Debug.WriteLine("MemToolbar:Adding memory type commands...");
                CommandID CID_dummy = new CommandID(GuidList.guidDebugCommandsCmdSet, 257);
                OleMenuCommand MC_dummy = new OleMenuCommand(this.OnMenuMemoryTypeCombo1, CID_dummy);
                MC_dummy.ParametersDescription = "$";
                mcs.AddCommand(MC_dummy);

                CommandID CID_dummy2 = new CommandID(GuidList.guidDebugCommandsCmdSet, 258);
                OleMenuCommand MC_dummy2 = new OleMenuCommand(this.OnMenuMemoryTypeCombo2, CID_dummy2);
                MC_dummy2.ParametersDescription = "$";
                mcs.AddCommand(MC_dummy2);

                CommandID CID_dummy3 = new CommandID(GuidList.guidDebugCommandsCmdSet, 259);
                OleMenuCommand MC_dummy3 = new OleMenuCommand(this.OnMenuMemoryTypeCombo3, CID_dummy3);
                MC_dummy3.ParametersDescription = "$";
                mcs.AddCommand(MC_dummy3);

                CommandID CID_dummy4 = new CommandID(GuidList.guidDebugCommandsCmdSet, 260);
                OleMenuCommand MC_dummy4 = new OleMenuCommand(this.OnMenuMemoryTypeCombo4, CID_dummy4);
                MC_dummy4.ParametersDescription = "$";
                mcs.AddCommand(MC_dummy4);

                CommandID CID_dummy5 = new CommandID(GuidList.guidDebugCommandsCmdSet, 273);
                OleMenuCommand MC_dummy5 = new OleMenuCommand(this.OnMenuMemoryTypeComboGetList1, CID_dummy5);
                mcs.AddCommand(MC_dummy5);

                CommandID CID_dummy7 = new CommandID(GuidList.guidDebugCommandsCmdSet, 275);
                OleMenuCommand MC_dummy7 = new OleMenuCommand(this.OnMenuMemoryTypeComboGetList3, CID_dummy7);
                mcs.AddCommand(MC_dummy7);

                CommandID CID_dummy6 = new CommandID(GuidList.guidDebugCommandsCmdSet, 274);
                OleMenuCommand MC_dummy6 = new OleMenuCommand(this.OnMenuMemoryTypeComboGetList2, CID_dummy6);
                mcs.AddCommand(MC_dummy6);

                CommandID CID_dummy8 = new CommandID(GuidList.guidDebugCommandsCmdSet, 276);
                OleMenuCommand MC_dummy8 = new OleMenuCommand(this.OnMenuMemoryTypeComboGetList4, CID_dummy8);
                mcs.AddCommand(MC_dummy8);


                Debug.WriteLine("MemToolbar:...Added memory type commands");

                CommandID CID_dummy10 = new CommandID(GuidList.guidDebugCommandsCmdSet, 308);
                OleMenuCommand MC_dummy10 = new OleMenuCommand(this.OnMenuCommandPrompt, CID_dummy10);
                mcs.AddCommand(MC_dummy10);

         

                CommandID bidDebugReset = new CommandID(GuidList.guidDebugCommandsCmdSet, 291);
                MenuCommand ResetCommand = new OleMenuCommand(OnMenuDebugReset, bidDebugReset);
                mcs.AddCommand(ResetCommand);
                ((OleMenuCommand)ResetCommand).BeforeQueryStatus += new EventHandler(this.Reset_BeforeQueryStatus);

                CommandID bidOcDisDW = new CommandID(GuidList.guidDebugCommandsCmdSet, 297);
                MenuCommand cmdoc10 = new OleMenuCommand(OnMenuDebugDisableDW, bidOcDisDW);
                mcs.AddCommand(cmdoc10);
                ((OleMenuCommand)cmdoc10).BeforeQueryStatus += new EventHandler(this.ocdisableDWEN_BeforeQueryStatus);

                CommandID bidOcExeStimuli = new CommandID(GuidList.guidDebugCommandsCmdSet, 311);
                MenuCommand cmdoc12 = new OleMenuCommand(OnMenuExecuteStimuliFile, bidOcExeStimuli);
                mcs.AddCommand(cmdoc12);
                ((OleMenuCommand)cmdoc12).BeforeQueryStatus += new EventHandler(this.exeStimuli_BeforeQueryStatus);

                CommandID bidOcSetStimuli = new CommandID(GuidList.guidDebugCommandsCmdSet, 313);
                MenuCommand cmdoc11 = new OleMenuCommand(OnMenuSetStimuliFile, bidOcSetStimuli);
                mcs.AddCommand(cmdoc11);
                ((OleMenuCommand)cmdoc11).BeforeQueryStatus += new EventHandler(this.setStimuli_BeforeQueryStatus);

                CommandID bidOcGoandBreak = new CommandID(GuidList.guidDebugCommandsCmdSet, 304);
                MenuCommand cmdoc4 = new OleMenuCommand(OnMenuDebugGoandBreak, bidOcGoandBreak);
                mcs.AddCommand(cmdoc4);
                ((OleMenuCommand)cmdoc4).BeforeQueryStatus += new EventHandler(this.ocGoandBreak_BeforeQueryStatus);

                CommandID bidOcAttach = new CommandID(GuidList.guidDebugCommandsCmdSet, 314);
                MenuCommand cmdoc5 = new OleMenuCommand(OnMenuDebugAttach, bidOcAttach);
                mcs.AddCommand(cmdoc5);
                ((OleMenuCommand)cmdoc5).BeforeQueryStatus += new EventHandler(this.ocAttach_BeforeQueryStatus);

                CommandID bidOcProgramProject = new CommandID(GuidList.guidDebugCommandsCmdSet, 307);
                MenuCommand cmdoc7 = new OleMenuCommand(OnMenuProgramProject, bidOcProgramProject);
                mcs.AddCommand(cmdoc7);
                ((OleMenuCommand)cmdoc7).BeforeQueryStatus += new EventHandler(this.ocProgramProject_BeforeQueryStatus);

                CommandID bidOcProgramEeprom = new CommandID(GuidList.guidDebugCommandsCmdSet, 306);
                MenuCommand cmdoc6 = new OleMenuCommand(OnMenuProgramWriteEeprom, bidOcProgramEeprom);
                mcs.AddCommand(cmdoc6);
                ((OleMenuCommand)cmdoc6).BeforeQueryStatus += new EventHandler(this.ocWriteEeprom_BeforeQueryStatus);

                CommandID idOCdevice = new CommandID(GuidList.guidDebugCommandsCmdSet, 292);
                MenuCommand cmdOC1 = new OleMenuCommand(OnMenuDevice, idOCdevice);
                mcs.AddCommand(cmdOC1);
                ((OleMenuCommand)cmdOC1).BeforeQueryStatus += new EventHandler(this.Device_BeforeQueryStatus);

                CommandID idOCtool = new CommandID(GuidList.guidDebugCommandsCmdSet, 293);
                MenuCommand cmdOC2 = new OleMenuCommand(OnMenuTool, idOCtool);
                mcs.AddCommand(cmdOC2);
                ((OleMenuCommand)cmdOC2).BeforeQueryStatus += new EventHandler(this.Tool_BeforeQueryStatus);

                CommandID idOCtoolhelp = new CommandID(GuidList.guidDebugCommandsCmdSet, 295);
                MenuCommand cmdOCth = new OleMenuCommand(OnMenuToolHelp, idOCtoolhelp);
                mcs.AddCommand(cmdOCth);
                ((OleMenuCommand)cmdOCth).BeforeQueryStatus += new EventHandler(this.ToolHelp_BeforeQueryStatus);

                for (int i = 0; i < 15; i++)
                {
                    CommandID idOCDeviceHelp = new CommandID(GuidList.guidDebugCommandsCmdSet, 768 + i);
                    OleMenuCommand myitm = new OleMenuCommand(OnMenuDeviceHelp, idOCDeviceHelp);
                    myitm.BeforeQueryStatus += new EventHandler(this.DeviceHelp_BeforeQueryStatus);
                    mcs.AddCommand(myitm);
                }
                CommandID idOCCheckUpgrade = new CommandID(GuidList.guidDebugCommandsCmdSet, 296);
                MenuCommand cmdOCchupg = new OleMenuCommand(OnMenuCheckUpgrade, idOCCheckUpgrade);
                mcs.AddCommand(cmdOCchupg);

                CommandID idOCTeltarexGallery = new CommandID(GuidList.guidDebugCommandsCmdSet, 309);
                MenuCommand cmdOCgallery = new OleMenuCommand(OnMenuTeltarexGallery, idOCTeltarexGallery);
                mcs.AddCommand(cmdOCgallery);

                CommandID CID_ProgrammingCenter = new CommandID(GuidList.guidDebugCommandsCmdSet, 315);
                MenuCommand cmd_ProgCenter = new OleMenuCommand(OnMenuProgrammingCenter, CID_ProgrammingCenter);
                mcs.AddCommand(cmd_ProgCenter);

                CommandID idOCTeltarexSpaces = new CommandID(GuidList.guidDebugCommandsCmdSet, 312);
                MenuCommand cmdOCspaces = new OleMenuCommand(OnMenuTeltarexSpaces, idOCTeltarexSpaces);
                mcs.AddCommand(cmdOCspaces);

                CommandID idOCreportabug = new CommandID(GuidList.guidDebugCommandsCmdSet, 310);
                MenuCommand cmdOCbug = new OleMenuCommand(OnMenuReportaBug, idOCreportabug);
                mcs.AddCommand(cmdOCbug);

            }

            // Command to test hooking of menus and toolbars
            if (null != mcs)
            {
                CommandID menuCommandID = new CommandID(GuidList.guidDebugCommandsCmdSet, 256);
                MenuCommand menuItem = new MenuCommand(this.MenuItemCallback, menuCommandID);
                mcs.AddCommand(menuItem);
            }
        }

        #endregion
        #region ========== Command Handlers ==========


        void OnMenuExecuteStimuliFile(object sender, EventArgs e)
        {
            DebugTarget currenttarget = TargetServiceObj.GetCurrentTarget();

            if (currenttarget != null)
            {
                string the_stimuli_file = GetProjectFileProperty("StimuliFile", string.Empty);
                if (File.Exists(the_stimuli_file))
                {
                    
                    try
                    {
                        currenttarget.KnownTool.SetStimuliFile(the_stimuli_file);
                    }
                    catch (Exception exc)
                    {
                        MessageBox.Show(exc.Message);
                    }
                }
                else
                {
                    GetAndExecuteStimuliFile();
                }
            }
        }

        void OnMenuSetStimuliFile(object sender, EventArgs e)
        {
            GetAndExecuteStimuliFile();
        }

        private void GetAndExecuteStimuliFile()
        {
            DebugTarget currenttarget = TargetServiceObj.GetCurrentTarget();

            if (currenttarget != null)
            {
                System.Windows.Forms.OpenFileDialog the_dialog = new System.Windows.Forms.OpenFileDialog();

                the_dialog.Filter = "Stimuli files (*.stim)|*.stim|All Files (*.*)|*.*";
                the_dialog.FilterIndex = 1;
                the_dialog.RestoreDirectory = true;
                the_dialog.Multiselect = false;

                if (the_dialog.ShowModal() == DialogResult.OK)
                {
                    SetProjectFileProperty("StimuliFile", the_dialog.FileName);

                    try
                    {
                        currenttarget.KnownTool.SetStimuliFile(the_dialog.FileName);
                    }
                    catch (Exception exc)
                    {
                        MessageBox.Show(exc.Message);
                    }
                }
            }
        }

        void exeStimuli_BeforeQueryStatus(object sender, EventArgs e)
        {
            OleMenuCommand MenuCmd = (OleMenuCommand)sender;
            if (MenuCmd == null)
                return;

            MenuCmd.Enabled = false;
            DTE dte = (DTE)GetGlobalService(typeof(DTE));
            if ((null != dte) && (IsSolutionLoadedAndContainsLoadedProject(dte)))
            {
                if (dte.Debugger.CurrentMode == dbgDebugMode.dbgBreakMode)
                {
                    string tool;
                    string device;
                    string toolinterface;


                    if (PopulateToolAndDevice(out device, out tool, out toolinterface))
                    {
                        if (tool.Contains(ToolName.Simulator))
                            MenuCmd.Enabled = true;
                    }
                }
                else
                {
                    MenuCmd.Enabled = false;
                }
            }
        }

        void setStimuli_BeforeQueryStatus(object sender, EventArgs e)
        {
            OleMenuCommand MenuCmd = (OleMenuCommand)sender;

            if (MenuCmd == null)
                return;

            MenuCmd.Enabled = false;
            DTE dte = (DTE)GetGlobalService(typeof(DTE));
            if ((null != dte) && (IsSolutionLoadedAndContainsLoadedProject(dte)))
            {
                if (dte.Debugger.CurrentMode == dbgDebugMode.dbgBreakMode || dte.Debugger.CurrentMode == dbgDebugMode.dbgRunMode)
                {
                    string tool;
                    string device;
                    string toolinterface;

                    if (PopulateToolAndDevice(out device, out tool, out toolinterface))
                    {
                        if (tool.Contains(ToolName.Simulator))
                            MenuCmd.Enabled = true;
                    }
                }
                else
                {
                    MenuCmd.Enabled = false;
                }
            }
        }

        private void OnMenuProgramProject(object sender, System.EventArgs e)
        {
            lock (this)
            {
                if (this.dte != null)
                {
                    Commands cmd2 = dte.Commands;
                    string guid = "{5efc7975-14bc-11cf-9b2b-00aa00573819}";
                    int id = 368;
                    object CustomIn = null;
                    object CustomOut = null;
                    cmd2.Raise(guid, id, ref CustomIn, ref CustomOut);
                }
            }
        }

        private void ProgramMemory(string memorytype)
        {
            lock (this)
            {
                if (this.dte != null)
                {
                    IDictionary<string /*configName*/, string /*value*/> ProgramTool = GetProjectFilePropertyOfAllConfigs("ProgramTool");
                    string device = "";
                    string progtool = "";
                    string proginterface = "";
                    string progserial = "";
                    string progclock = "";
                    string progDaisyChain = "";
                    string progdevicesbefore = "";
                    string progdevicesafter = "";
                    string progboxbitsbefore = "";
                    string progboxbitsafter = "";
                    string jtagEnableExtReset = "";

                    string nodestr = "";
                    try
                    {
                        nodestr = ProgramTool["Release"];
                    }
                    catch (Exception)
                    {
                        ProjectBaseEx.ProjectConfigEx.ActivateToolProperties(null);
                        return;
                    }
                    nodestr = "<ProgramTool>" + nodestr + "</ProgramTool>";
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    nodestr = nodestr.Replace("<#", "<");
                    nodestr = nodestr.Replace("</#", "</");
                    doc.LoadXml(nodestr);
                    XmlNodeList XToolNode = doc.GetElementsByTagName("progavrtool");

                    if (XToolNode.Count > 0)
                    {
                        
                        XmlElement progavrtool = (XmlElement)XToolNode[0];
                        progtool = progavrtool.GetAttribute("name");
                        proginterface = progavrtool.GetAttribute("interface");
                        progserial = progavrtool.GetAttribute("serialnumber");
                        progclock = progavrtool.GetAttribute("clock");
                        jtagEnableExtReset = progavrtool.GetAttribute("JtagEnableExtResetOnStartSession");
                        progDaisyChain = progavrtool.GetAttribute("daisychain");
                        if (progDaisyChain == "true")
                        {
                            progdevicesbefore = progavrtool.GetAttribute("devicesbefore");
                            progdevicesafter = progavrtool.GetAttribute("devicesafter");
                            progboxbitsbefore = progavrtool.GetAttribute("boxbitsbefore");
                            progboxbitsafter = progavrtool.GetAttribute("boxbitsafter");
                        }
                    }

                    foreach (KnownTool tool in TargetServiceObj.GetTools())
                    {
                        if (tool.Name != progtool || tool.ToolSerialNumber != progserial)
                            continue;

                        // Get Device name
                        string startupprojectname = (ProjectBaseEx.ProjectConfigEx.GetStartupProjectName());
                        if ("" == startupprojectname)
                            continue; // no startup project

                        AvrProjectNode startupavrprojectnode = (AvrProjectNode)this.dte.Solution.Projects.Item(startupprojectname).Object;
                        device = startupavrprojectnode.PlatformSettings.DeviceName;
                        // Get file to be programmed        
                        string outputfilename = startupavrprojectnode.GetProjectProperty("OutputFileName") + startupavrprojectnode.GetProjectProperty("OutputFileExtension");
                        string outputdir = startupavrprojectnode.GetProjectProperty("OutputDirectory");

                        if (null == outputfilename || null == outputdir)
                            continue;

                        string absoutputfilename = Path.Combine(outputdir, outputfilename);

                        if (!File.Exists(absoutputfilename))
                        {
                            ATServiceProvider.StatusService.ReportStatus(new Status(41000, StatusSeverity.Error, "File does not exists: " + absoutputfilename));
                        }
                        else
                        {
                            ATServiceProvider.StatusService.ReportStatus(new Status(41000, StatusSeverity.Information, "Start programming..."));

                            var tooltocreate = ToolInstanceInfo.CreateDefaultToolInstance(tool, device);
                            if (progDaisyChain == "true")
                            {
                                tooltocreate.SetJtagChain(jtagEnableExtReset,"true", progdevicesbefore, progdevicesafter, progboxbitsbefore, progboxbitsafter, "0", Convert.ToDouble(progclock), false, "");
                            }
                            if (progclock != "")
                            {
                                tooltocreate.SetClock(Convert.ToInt64(Convert.ToDouble(progclock)), proginterface, false);
                            }
                            ProgrammingTarget progtarget = tool.CreateProgrammingTarget();

                            IStatus status4;
                            progtarget.SetToolProperties((string)proginterface,(string)device,
                                (IDictionary<string, object>)tooltocreate.GetInterfaceProperties(), out status4);

                            if (memorytype == "flash")
                            { 
                                progtarget.Erase(proginterface, device, 0, "", null);
                            

                            }

                            IStatus status2;
                            progtarget.Program(memorytype, proginterface, device, absoutputfilename, true, true, null, out status2);
                            tool.DeleteProgrammingTarget(progtarget);

                            if (status2.IsOk())
                            {
                                ATServiceProvider.StatusService.ReportStatus(new Status(41000, StatusSeverity.Information, memorytype + " in " + absoutputfilename + " programmed sucessfully to " + progtool));
                            }
                            else
                            {
                                ATServiceProvider.StatusService.ReportStatus(status2);
                            }
                        }
                    }
                }
            }
        }

        private void ocProgramProject_BeforeQueryStatus(object sender, EventArgs e)
        {
            OleMenuCommand MenuCmd = (OleMenuCommand)sender;
            if ((null == MenuCmd) || (null == this.dte))
                return;
            MenuCmd.Enabled = false;
            if (IsSolutionLoadedAndContainsLoadedProject(this.dte))
            {
                if (this.dte.Debugger.CurrentMode == dbgDebugMode.dbgDesignMode)
                {
                    MenuCmd.Enabled = true;
                }
                else
                {
                    MenuCmd.Enabled = false;
                }
            }
        }

        private void ocWriteEeprom_BeforeQueryStatus(object sender, EventArgs e)
        {
            OleMenuCommand MenuCmd = (OleMenuCommand)sender;
            if ((null == MenuCmd) || (null == this.dte))
                return;
            MenuCmd.Enabled = false;
            if (IsSolutionLoadedAndContainsLoadedProject(this.dte))
            {
                if (this.dte.Debugger.CurrentMode == dbgDebugMode.dbgDesignMode)
                {
                    MenuCmd.Enabled = true;
                }
            }
        }

        private void OnMenuProgramWriteEeprom(object sender, EventArgs e)
        {
            ProgramMemory("eeprom");
        }

        private void ocdisableDWEN_BeforeQueryStatus(object sender, EventArgs e)
        {
            OleMenuCommand MenuCmd = (OleMenuCommand)sender;
            if ((null == MenuCmd) || (null == this.dte))
                return;

            if (IsSolutionLoadedAndContainsLoadedProject(this.dte))
            {
                if (this.dte != null && this.dte.Debugger.CurrentMode == dbgDebugMode.dbgDesignMode)
                {
                    MenuCmd.Visible = true;
                    MenuCmd.Enabled = false;
                    return;
                }

                DebugTarget currenttarget = TargetServiceObj.GetCurrentTarget();
                
                MenuCmd.Visible = true;
                MenuCmd.Enabled = false;
                if (currenttarget != null && currenttarget.Interface.ToLower().Contains( ToolDeviceInterfaceName.DebugWire.ToLower()))
                {
                    MenuCmd.Enabled = true;
                }  
            }
            else
            {
                MenuCmd.Visible = false;
                MenuCmd.Enabled = false;
            }
        }
        private void ocGoandBreak_BeforeQueryStatus(object sender, EventArgs e)
        {
            OleMenuCommand MenuCmd = (OleMenuCommand)sender;
            if ((null == MenuCmd) || (null == this.dte))
                return;

            MenuCmd.Enabled = false;
            if (IsSolutionLoadedAndContainsLoadedProject(this.dte))
            {
                if (this.dte != null && this.dte.Debugger.CurrentMode == dbgDebugMode.dbgDesignMode)
                {
                    MenuCmd.Visible = true;
                    MenuCmd.Enabled = true;
                    return;
                }
                MenuCmd.Visible = true;
                MenuCmd.Enabled = false;
            }
        }
        private void ocAttach_BeforeQueryStatus(object sender, EventArgs e)
        {
            OleMenuCommand MenuCmd = (OleMenuCommand)sender;
            if((null == MenuCmd) || (null == this.dte))
                return;

            MenuCmd.Enabled = false;
            if (this.dte.Debugger.CurrentMode != dbgDebugMode.dbgDesignMode)
                return;
            string startupprojectname = ProjectBaseEx.ProjectConfigEx.GetStartupProjectName();
            if (string.IsNullOrEmpty(startupprojectname))
                return;
            
            string tool = "";
            string device = "";
            string toolinterface = "";

            if (PopulateToolAndDevice(out device, out tool, out toolinterface))
            {
                if( tool.Contains(ToolName.Simulator) )
                    return;

                Platforms familyType;
                bool found = GetDeviceFamilyTypeFromDeviceService(device, out familyType);
                if (found && familyType == Platforms.AVR32)
                    return;
                if (found && familyType == Platforms.AVR8 && (!IsJtagIceOrTeltarexIceOrEdbgOrMEdbgOrPowerdebugger(tool)))
                    return;
            }
            MenuCmd.Enabled = true;
        }

        private void Reset_BeforeQueryStatus(object sender, EventArgs e)
        {
            OleMenuCommand MenuCmd = (OleMenuCommand)sender;

            if ((null == MenuCmd) || (null == this.dte))
                return;
                        
            MenuCmd.Enabled = false;
            MenuCmd.Visible = false;
            // Update status bar
            if (this.dte.Debugger.CurrentMode == dbgDebugMode.dbgRunMode)
            {
                int animate = 1;
                UpdateStatusBar("Running", animate);
            }
            if (this.dte.Debugger.CurrentMode == dbgDebugMode.dbgBreakMode)
            {
                int animate = 0;
                UpdateStatusBar("Stopped", animate);
            }
            
            if (IsSolutionLoadedAndContainsLoadedProject(this.dte))
            {
                if (this.TargetServiceObj == null)
                    return; //igore the situation that target servcie is not created in time, the next calling will gets target service.
                DebugTarget currenttarget = TargetServiceObj.GetCurrentTarget();
                MenuCmd.Visible = true;
                MenuCmd.Enabled = false;
                if (currenttarget != null)
                {
                    if (this.dte.ActiveWindow.Caption != null && this.dte.Debugger.CurrentMode != dbgDebugMode.dbgDesignMode)
                    {
                        MenuCmd.Enabled = true;
                    }
                }
            }
        }

        private void UpdateStatusBar(string message, int animate)
        {
            var statusBar = _statusBar;
            if (statusBar == null)
                return;

            statusBar.SetText(message);
        }

        private void Device_BeforeQueryStatus(object sender, EventArgs e)
        {
            OleMenuCommand MenuCmd = (OleMenuCommand)sender;

            if ((null == MenuCmd) || (null == this.dte))
                return;

            string tool = "";
            string device = "";
            string toolinterface = "";

            if (PopulateToolAndDevice(out device, out tool, out toolinterface))
            {
                MenuCmd.Text = GetDeviceNameFromDeviceService(device);
            }
            else
            {
                MenuCmd.Text = "No Device";
            }

            if (this.dte != null && this.dte.Debugger.CurrentMode == dbgDebugMode.dbgDesignMode && IsSolutionLoadedAndContainsLoadedProject(this.dte))
            {
                if (!MenuCmd.Enabled)
                    MenuCmd.Enabled = true;
            }
            else if (MenuCmd.Enabled)
            {
                MenuCmd.Enabled = false;
            }
        }

        private string GetDeviceNameFromDeviceService(string deviceName)
        {
            string baseDeviceName = deviceName;
            try
            {
                IDevice device = ATServiceProvider.DeviceService.GetDeviceFromName(deviceName);
                if (device != null)
                {
                    baseDeviceName = device.Name;
                }
            }
            catch (Exception)
            {
                baseDeviceName = deviceName;
            }
            return baseDeviceName;
        }

        private bool GetDeviceFamilyTypeFromDeviceService(string deviceName, out Platforms familyType)
        {
            try
            {
                IDeviceInfoService deviceinfo = ATServiceProvider.DeviceService;
                IDevice device = deviceinfo.GetDeviceFromName(deviceName);
                if (device != null)
                {
                    familyType = deviceinfo.GetPlatform(device.Name);
                    return true;
                }
            }
            catch (Exception)
            {
            }

            familyType = Platforms.NONE;
            return false;
        }



        private static bool IsJtagIceOrTeltarexIceOrEdbgOrMEdbgOrPowerdebugger(string tool)
        {
            return tool.ToLower().Contains( ToolName.JtagIce3.ToLower() ) 
                || tool.ToLower().Contains( "Teltarex-ICE".ToLower() )
                || tool.ToLower().Contains("EDBG".ToLower() )
                || tool.ToLower().Contains( ToolName.PowerDebugger.ToLower() );
        }

        private void Tool_BeforeQueryStatus(object sender, EventArgs e)
        {
            OleMenuCommand MenuCmd = (OleMenuCommand)sender;

            if ((null == MenuCmd) || (null == this.dte))
                return;

            MenuCmd.Text = "No Tool";
            
            string tool = "";
            string device = "";
            string toolinterface = "";

            if (PopulateToolAndDevice(out device, out tool, out toolinterface))
            {
                if (tool == ToolName.Simulator || tool == "Custom Programming Tool")
                    toolinterface = null;

                if (tool != "No tool selected")
                    MenuCmd.Text = (string.IsNullOrEmpty(toolinterface) ? "" : toolinterface + " on ") + tool;
            }

            if ((this.dte.Debugger.CurrentMode == dbgDebugMode.dbgDesignMode) && (IsSolutionLoadedAndContainsLoadedProject(this.dte)))
            {
                if (!MenuCmd.Enabled)
                    MenuCmd.Enabled = true;
            }
            else if (MenuCmd.Enabled)
            {
                MenuCmd.Enabled = false;
            }
        }

        private void ToolHelp_BeforeQueryStatus(object sender, EventArgs e)
        {
            OleMenuCommand MenuCmd = (OleMenuCommand)sender;

            string tool = "";
            string device = "";
            string toolinterface = "";

            if (PopulateToolAndDevice(out device, out tool, out toolinterface))
            {
                if (tool.Contains(ToolName.Simulator))
                    tool = "";
            }


            if (tool == "" || tool == "No tool selected")
            {
                MenuCmd.Enabled = false;
                MenuCmd.Text = "Product page for tool";
            }
            else
            {
                MenuCmd.Enabled = true;
                MenuCmd.Text = "Product page for " + tool;
            }
        }

        private List<IDeviceBook> mBookList;
        private void DeviceHelp_BeforeQueryStatus(object sender, EventArgs e)
        {
            var menuCommand = (OleMenuCommand)sender;
            int index = menuCommand.CommandID.ID - 768;

            string device;
            string tool;
            string toolinterface;

            PopulateToolAndDevice(out device, out tool, out toolinterface);

            if (string.IsNullOrEmpty(device))
            {
                menuCommand.Visible = false;
                return;
            }
            mBookList = ATServiceProvider.DeviceService?.GetDeviceSummary(device)?.DeviceBooks?.ToList();

            // Activate only the specified item(s)
            if (mBookList != null && (mBookList.Any() && index < mBookList.Count))
            {
                var deviceBook = mBookList[index];
                menuCommand.Visible = true;
                menuCommand.Text = deviceBook.Title;
            }
            else
            {
                menuCommand.Visible = false;
            }
        }

        void OnMenuCommandPrompt(object sender, EventArgs e)
        {
            var cmdPrompt = Installation.GetAppDir() + "\\Extensions\\Application\\" + "StudioCommandPrompt.exe";
            if (File.Exists(cmdPrompt))
            {
                string workingDirectory = null;
                var startupprojectname = ProjectBaseEx.ProjectConfigEx.GetStartupProjectName();
                if (startupprojectname != string.Empty)
                {
                    var startupProjectDirectory = Path.Combine(dte.Solution.FullName.Substring(0, dte.Solution.FullName.LastIndexOf('\\')), startupprojectname);
                    workingDirectory = startupProjectDirectory.Substring(0, startupProjectDirectory.LastIndexOf('\\'));
                }

                var startInfo = new ProcessStartInfo(cmdPrompt) { WindowStyle = ProcessWindowStyle.Hidden };

                var studiodir = Utils.Installation.GetInstallDirectory();

                var arguments = new List<string> { "\"" + studiodir + "\"" };

                if (workingDirectory != null)
                    arguments.Add("\"" + workingDirectory + "\"");
                startInfo.Arguments = string.Join(" ", arguments);
                System.Diagnostics.Process.Start(startInfo);
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("Chipvale Studio Command Prompt is not properly installed, please repair Teltarex Studio installation", ATServiceProvider.StudioInfoService.DisplayName);
            }
        }


        private void OnMenuToolHelp(object sender, EventArgs e)
        {
            string device;
            string tool;
            string toolinterface;

            PopulateToolAndDevice(out device, out tool, out toolinterface);

            int index = tool.IndexOf('(');

            if (index >= 0)
            {
                Match m = Regex.Match(tool, @"(.*) \([^ ]*\)");
                if (m.Success && m.Groups.Count >= 2)
                {
                    tool = m.Groups[1].Value;
                }
            }

            foreach (global::ObvaFen.Services.Tool.IToolInfo toolinfo in ATServiceProvider.ToolService.GetTools())
            {
                if (tool.Equals(toolinfo.Name) && !string.IsNullOrEmpty(toolinfo.WebPage))
                {
                    try
                    {
                        launchWebLink(toolinfo.WebPage);
                    }
                    catch (Exception)
                    {                        
                    }
                    return;
                }

            }

            MessageBox.Show("No webpage available for " + tool, ATServiceProvider.StudioInfoService.DisplayName);
      }


        void OnMenuTeltarexGallery(object sender, EventArgs e)
        {
            launchWebLink("https://extensions.vendor.example");
        }

        void OnMenuProgrammingCenter(object sender, EventArgs e)
        {
            launchWebLink("https://store.vendor.example/programming/");
        }

        void OnMenuTeltarexSpaces(object sender, EventArgs e)
        {
            launchWebLink("http://community.vendor.example");
        }

        void OnMenuReportaBug(object sender, EventArgs e)
        {
            launchWebLink("http://bugs.vendor.example/bugzilla/enter_bug.cgi?product=Teltarex%20Studio%206");
        }

        /// <summary>
        /// On check upgrade, get the relevant component, and ask for user response
        /// </summary>
        /// <param name="sender">Not used.</param>
        /// <param name="e">Not used.</param>
        private void OnMenuCheckUpgrade(object sender, EventArgs e)
        {
            MainThreadDispatcher = Dispatcher.CurrentDispatcher;
#if TRACE
            ATServiceProvider.StatusService.ReportInformation("Checking for available versions of " + Utils.Branding.ProductName);
            ATServiceProvider.StatusService.ReportInformation("Installed version: " +  Teltarex.VsIde.AvrStudio.Utils.Branding.ProductName + ' '  + Utils.Installation.BuildVersion);
#endif

            System.Threading.Thread CheckThread = new System.Threading.Thread(
                () =>
                {
                    CoreNotificationProvider.ASComponent.StudioCoreComponentNotificationProvider updater =
                        new CoreNotificationProvider.ASComponent.StudioCoreComponentNotificationProvider(
                            new CoreNotificationProvider.Utils.WebDataReader(),
                            ATServiceProvider.StudioInfoService.ProductVersion,
                            ATServiceProvider.NotificationService.GetNotificationManager(), true);

                    HandleUpdateInformation(updater.UpdateInformation);
                });

            CheckThread.Start();
        }

        void HandleUpdateInformation(CoreNotificationProvider.ASComponent.IUpdateInformation updateInformation)
        {
            if (updateInformation == null)
                return;

            if (!MainThreadDispatcher.CheckAccess())
            {
                MainThreadDispatcher.Invoke(new Action<CoreNotificationProvider.ASComponent.IUpdateInformation>(HandleUpdateInformation), updateInformation);
                return;
            }
            try
            {
                if(ATServiceProvider.StudioInfoService.ProductVersion < new Version(updateInformation.Version))
                 new StudioUpgrade(updateInformation).ShowModal();
                else
                    new StudioUpgrade().ShowModal();
            }
            catch (Exception exc)
            {
                ATServiceProvider.StatusService.ReportInformation($"Failed to check version {updateInformation.Version}: {exc} ");
            }
        }     


        private void OnMenuDeviceHelp(object sender, EventArgs e)
        {
            var menucommand = (OleMenuCommand)sender;
            int index = menucommand.CommandID.ID - 768;

            // Launch the specified web page(s) when the corresponding item is clicked
            if (mBookList != null && (mBookList.Any() && index < mBookList.Count))
            {
                var deviceBook = mBookList[index];
                launchWebLink(deviceBook.Name);
            }

        }
        private void OnMenuDevice(object sender, EventArgs e)
        {
            if (this.dte.Debugger.CurrentMode == dbgDebugMode.dbgRunMode)
            {
                MessageBox.Show("Can not change device in Debug Mode", "Select Device", MessageBoxButtons.OK);
                return;
            }
            else if (this.dte.Debugger.CurrentMode == dbgDebugMode.dbgBreakMode)
            {
                MessageBox.Show("Can not change device in Debug Mode", "Select Device", MessageBoxButtons.OK);
                return;
            }

            string startupprojectname = (ProjectBaseEx.ProjectConfigEx.GetStartupProjectName());
            if ("" == startupprojectname)
                return; // no startup project
            
            IVsHierarchy hier = (AvrProjectNode)this.dte.Solution.Projects.Item(startupprojectname).Object;
            string resultPath = string.Empty;
            string propValue_Tool = string.Empty;
            object propValue = null;            
            ErrorHandler.ThrowOnFailure(hier.GetProperty(0xFFFFFFFE, -2066, out propValue), VSConstants.DISP_E_MEMBERNOTFOUND, VSConstants.E_NOTIMPL);
            resultPath = (string)propValue;
            ErrorHandler.ThrowOnFailure(hier.GetProperty(0xFFFFFFFE, -2065, out propValue), VSConstants.DISP_E_MEMBERNOTFOUND, VSConstants.E_NOTIMPL);
            propValue_Tool = (string)propValue;

            // Get IVsProject2 interface from IVsHierarchy
            IVsProject2 project;
            project = (IVsProject2)hier;

            // Open the project designer of the startup project
            Guid logicalView = Guid.Empty;
            IntPtr docDataExisting = (IntPtr)(-1); // DOCDATAEXISTING_UNKNOWN
            IVsWindowFrame windowFrame = null;
            uint itemId = VSConstants.VSITEMID_ROOT;
            Guid editorFactory = Microsoft.VisualStudio.VSConstants.GUID_ProjectDesignerEditor;
            project.ReopenItem(itemId, ref editorFactory, null, ref logicalView, docDataExisting, out windowFrame);

            // If frame is visible switch to appropriate MultiView 
            if (windowFrame != null)
            {
                object objectValue = null;
                windowFrame.GetProperty((int)__VSFPROPID.VSFPROPID_DocView, out objectValue);
                var docView = objectValue as IVsMultiViewDocumentView;

                if (docView != null)
                {
                    Guid deviceSettingsView = typeof(Teltarex.VsIde.AvrStudio.Project.AvrDeviceSettingsPage).GUID;
                    docView.ActivateLogicalView(ref deviceSettingsView);
                }
            }
        }

        private IDictionary<string /*configName*/, string /*value*/> GetProjectFilePropertyOfAllConfigs(string propertyName)
        {
            Dictionary<string, string> results = new Dictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);

            if (this.dte == null)
                return results;
                
            string startupprojectname = (ProjectBaseEx.ProjectConfigEx.GetStartupProjectName());

            if ("" == startupprojectname)
                return results; // no startup project

            Project startupproject = this.dte.Solution.Projects.Item(startupprojectname);

            IVsSolution solution = Package.GetGlobalService(typeof(SVsSolution)) as IVsSolution;
            if (null != solution)
            {
                IVsHierarchy hierarchy;
                solution.GetProjectOfUniqueName(startupprojectname, out hierarchy);
                IVsBuildPropertyStorage buildPropertyStorage = hierarchy as IVsBuildPropertyStorage;

                if (null != buildPropertyStorage)
                {
                    Array configNames = startupproject.ConfigurationManager.ConfigurationRowNames as Array;
                    if( configNames != null )
                    {

                        foreach (object config in configNames)
                        {
                            string val = null;
                            buildPropertyStorage.GetPropertyValue(propertyName, config.ToString(), (uint)_PersistStorageType.PST_PROJECT_FILE, out val);
                            results[config.ToString()] = val;
                        }
                    }
                }
            }

            return results;
        }
        public string GetProjectFileProperty(string property, string defaultvalue)
        {
            if (this.dte == null)
                return "";

            var dt = this.dte.Solution.SolutionBuild;
            if (dt == null)
                return "";

            if( dt.StartupProjects == null )
                return "";

            string startupprojectname = "";
            foreach (string project in (Array)dt.StartupProjects)
            {
                startupprojectname += project;
            }
            if ("" == startupprojectname)
                return "";


            string configname;
            
            try
            {
                configname = this.dte.Solution.Projects.Item(startupprojectname).ConfigurationManager.ActiveConfiguration.ConfigurationName;
            }
            catch( Exception exc)
            {
                string msg = exc.Message;
                return "";
            }
            
            IVsSolution solution = Package.GetGlobalService(typeof(SVsSolution)) as IVsSolution;
            if (null != solution)
            {
                IVsHierarchy hierarchy;
                solution.GetProjectOfUniqueName(startupprojectname, out hierarchy);
                IVsBuildPropertyStorage buildPropertyStorage = hierarchy as IVsBuildPropertyStorage;

                try
                {
                    if (null != buildPropertyStorage)
                    {
                        string val = null;
                        buildPropertyStorage.GetPropertyValue(property, null, (uint)_PersistStorageType.PST_PROJECT_FILE, out val);
                        if (val == null)
                            val = defaultvalue;
                        return val;
                    }
                }
                catch (Exception)
                {
                    return defaultvalue;
                }
            }
            return defaultvalue;
        }

        private void OnMenuTool(object sender, EventArgs e)
        {
            if (this.dte.Debugger.CurrentMode == dbgDebugMode.dbgRunMode)
            {
                MessageBox.Show("Can not change device in Debug Mode", "Select Tool", MessageBoxButtons.OK);
                return;
            }
            else if (this.dte.Debugger.CurrentMode == dbgDebugMode.dbgBreakMode)
            {
                MessageBox.Show("Can not change device in Debug Mode", "Select Tool", MessageBoxButtons.OK);
                return;
            }
            
            
            string startupprojectname = (ProjectBaseEx.ProjectConfigEx.GetStartupProjectName());
            if ("" == startupprojectname)
                return; // no startup project
            Microsoft.VisualStudio.Project.ProjectNode PN = this.dte.Solution.Projects.Item(startupprojectname).Object as Microsoft.VisualStudio.Project.ProjectNode;
            ProjectBaseEx.ProjectConfigEx.ActivateToolProperties(PN);
        }

        private void SetProjectFileProperty(string property, string userValue, bool isConfigSpecific=false, string configName=null)
        {
            string startupprojectname = (ProjectBaseEx.ProjectConfigEx.GetStartupProjectName());
            if ("" == startupprojectname || this.dte == null)
                return; // no startup project

            EnvDTE.Project startupproject = null;
            try
            {
                startupproject = this.dte.Solution.Projects.Item(startupprojectname);
            }
            catch (Exception exc)
            {
                string msg = exc.Message;
                return;
            }

            IVsSolution solution = Package.GetGlobalService(typeof(SVsSolution)) as IVsSolution;
            if (null != solution)
            {
                IVsHierarchy hierarchy;
                solution.GetProjectOfUniqueName(startupprojectname, out hierarchy);
                IVsBuildPropertyStorage buildPropertyStorage = hierarchy as IVsBuildPropertyStorage;

                if (null != buildPropertyStorage)
                {
                    if (!isConfigSpecific)
                        configName = null;
                    else if (configName == null)
                        configName = startupproject.ConfigurationManager.ActiveConfiguration.ConfigurationName;

                    // seems there is a bug in SetPropertyValue so if we set a property at project level we cannot remove it
                    buildPropertyStorage.SetPropertyValue(property, configName, (uint)_PersistStorageType.PST_PROJECT_FILE, userValue);
                }
            }
        }

        private void launchWebLink(string location)
        {
            string command = "View.WebBrowser";
            string commandargs = "\"" + location + "\"";
            dte.ExecuteCommand(command, commandargs);
        }

        void OnMenuDebugDisableDW(object sender, EventArgs e)
        {
            lock (this)
            {
                DebugTarget currenttarget = TargetServiceObj.GetCurrentTarget();
                if (currenttarget != null)
                {
                    if (!currenttarget.Interface.ToLower().Contains(ToolDeviceInterfaceName.DebugWire.ToLower()))
                        return;

                    IDeviceContext context = currenttarget.DeviceContext;

                    IStatus status_res = new Status(41000, StatusResponse.None, "");

                    context.SpecialOperation(DeviceSpecialOperation.DISABLE_DEBUGWIRE, out status_res);

                    if (!status_res.IsOk())
                    {
                        status_res.InteractiveMessageTitle = "Failed to disable debugWIRE.";
                        status_res.UserMessage = "Failed to disable debugWIRE. Debugging Session will continue.";
                        //If the debugger meanwhile decides to terminate, it shall override this dialog and show its own message
                        ATServiceProvider.StatusService.ReportStatusInteractive(status_res);
                        return;

                    }

                    this.dte.Debugger.TerminateAll();

                    ProgrammingTarget progtarget = currenttarget.KnownTool.CreateProgrammingTarget();
                    progtarget.Device = ((Target)currenttarget).Device;

                    progtarget.SetDebugWireFuse(out status_res, false);
                    currenttarget.KnownTool.DeleteProgrammingTarget(progtarget);

                    if (!status_res.IsOk())
                    {
                        string errormessage = status_res.Message;
                        int index = errormessage.IndexOf(",Message from peer:");
                       
                        if (index != -1)
                        {
                            errormessage = errormessage.Substring(index + 19);
                        }
                        MessageBox.Show("Failed to disable debugWire : " + errormessage + "\nPlease cycle target power to restore debugWire mode.");
                    }

                }
            }
        }

        private void OnMenuDebugGoandBreak(object sender, EventArgs e)
        {
            lock (this)
            {
                if (this.dte != null)
                {
                    Commands cmd2 = dte.Commands;
                    string guid = "{5efc7975-14bc-11cf-9b2b-00aa00573819}";
                    int id = 249;
                    object CustomIn = null;
                    object CustomOut = null;
                    cmd2.Raise(guid, id, ref CustomIn, ref CustomOut);
                }
            }
        }

        private void OnMenuDebugAttach(object sender, EventArgs e)
        {
            lock (this)
            {
                if (this.dte != null)
                {
                    PythonScript.nextLaunchIsAnAttach = true;
                    Commands cmd2 = dte.Commands;
                    string guid = "{5efc7975-14bc-11cf-9b2b-00aa00573819}";
                    int id = 249;
                    object CustomIn = null;
                    object CustomOut = null;
                    cmd2.Raise(guid, id, ref CustomIn, ref CustomOut);
                }
            }
        }

        private void OnMenuDebugReset(object sender, EventArgs e)
        {
            lock (this)
            {
                var targetService = (ITargetService) GetGlobalService(typeof (STargetService));

                if (this.dte == null || targetService == null)
                    return;

                string captionTitle = this.dte.ActiveWindow.Caption;
                if (captionTitle == null) // captionTitle could be null for empty debug windows at setup
                    return;

                DebugTarget currenttarget = targetService.GetCurrentTarget();
                if (currenttarget == null)
                    return;

                bool resetCache = (captionTitle == "Disassembly") ? true : false;
                currenttarget.ExecReset(resetCache);
            }
        }

        private void OnSetStart(object sender, EventArgs args)
        {
        }
        #endregion

        /// <summary>
        /// Gets the device, tool and tool interface of the running target, or else of the startup project
        /// </summary>
        private bool PopulateToolAndDevice(out string device, out string tool, out string toolinterface)
        {
            // Get device and tool
            device = "";
            tool = "";
            toolinterface = "";
            try
            {
                if (this.dte.Debugger.CurrentMode == dbgDebugMode.dbgRunMode
                    || this.dte.Debugger.CurrentMode == dbgDebugMode.dbgBreakMode)
                {
                    ITargetService targetService = (ITargetService)GetGlobalService(typeof(STargetService));
                    if (targetService != null)
                    {
                        DebugTarget currenttarget = targetService.GetCurrentTarget();
                        if (currenttarget != null)
                        {
                            device = currenttarget.Device.Name;
                            tool = currenttarget.Name;
                            toolinterface = currenttarget.Interface;
                        }
                        else
                        {
                            device = "Launching";
                            tool = "";
                            toolinterface = "";
                        }
                    }
                    return true;
                }
                string startupprojectname = (ProjectBaseEx.ProjectConfigEx.GetStartupProjectName());
                if ("" == startupprojectname)
                    return false; // no startup project
                AvrProjectNode startupavrprojectnode = (AvrProjectNode)this.dte.Solution.Projects.Item(startupprojectname).Object;
                device = startupavrprojectnode.PlatformSettings.DeviceName;

                if (null != startupavrprojectnode.PlatformSettings.ToolInstanceInfo)
                {
                    var toolSerial = startupavrprojectnode.PlatformSettings.ToolInstanceInfo.getToolSerial();
                    tool = startupavrprojectnode.PlatformSettings.ToolName + ((string.IsNullOrEmpty(toolSerial)) ? "" : " (" + toolSerial + ")");

                    toolinterface = startupavrprojectnode.PlatformSettings.ToolInstanceInfo.GetInterface().ToString();
                }
                else
                {
                    tool = "No tool selected";
                    toolinterface = "";
                }
            }
            catch (Exception exc)
            {
                tool = "Error: " + exc.Message;
            }
            return true;
        }

        // Various instances of Memory selection dropdowns

        void OnMenuMemoryTypeCombo1(object sender, EventArgs e){
            OnMenuMemoryTypeCombo(sender, e, 1, ref currentIndexComboChoice1);
        }
        void OnMenuMemoryTypeCombo2(object sender, EventArgs e){
            OnMenuMemoryTypeCombo(sender, e, 2, ref currentIndexComboChoice2);
        }
        void OnMenuMemoryTypeCombo3(object sender, EventArgs e){
            OnMenuMemoryTypeCombo(sender, e, 3, ref currentIndexComboChoice3);
        }
        void OnMenuMemoryTypeCombo4(object sender, EventArgs e){
            OnMenuMemoryTypeCombo(sender, e, 4, ref currentIndexComboChoice4);
        }

        void OnMenuMemoryTypeComboGetList1(object sender, EventArgs e)
        {
            OnMenuMemoryTypeComboGetList(sender, e, 1, currentIndexComboChoice1);
        }

        void OnMenuMemoryTypeComboGetList2(object sender, EventArgs e)
        {
            OnMenuMemoryTypeComboGetList(sender, e, 2, currentIndexComboChoice2);
        }

        void OnMenuMemoryTypeComboGetList3(object sender, EventArgs e)
        {
            OnMenuMemoryTypeComboGetList(sender, e, 3, currentIndexComboChoice3);
        }

        void OnMenuMemoryTypeComboGetList4(object sender, EventArgs e)
        {
            OnMenuMemoryTypeComboGetList(sender, e, 4, currentIndexComboChoice4);
        }


        void OnMenuMemoryTypeComboGetList(object sender, EventArgs e, int nWindow, int currentSel)
        {
            // on GetList, populate list contents from the linked memory segments list
            if (e == EventArgs.Empty)
            {
                Trace.WriteLine("MemToolbar:Illegal call to ComboGetList with empty event list");
            }
            else
            {
                DebugTarget target = this.TargetServiceObj.GetCurrentTarget();
                List<KeyValuePair<string, string>> configuredMemorySegments = target != null ? new List<KeyValuePair<string, string>>(target.MemSegments) : null;

                if (configuredMemorySegments != null)
                {
                    foreach (KeyValuePair<string, string> kv in target.SegmentsInLaunchedFile)
                    {
                        configuredMemorySegments.Add(kv);
                    }
                }

                OleMenuCmdEventArgs eventArgs = e as OleMenuCmdEventArgs;

                if (eventArgs != null)
                {
                    object input = eventArgs.InValue;
                    IntPtr vOut = eventArgs.OutValue;

                    // both empty -> query for input 
                    if (input != null)
                    {
                        Trace.WriteLine("MemToolbar:Call to ComboGetList with input arguments");
                    }
                    else if (vOut != IntPtr.Zero)
                    {
                        Trace.WriteLine("MemToolbar:Sending segment names to ComboGetList");
                        // something out -> on call get values

                        if (configuredMemorySegments != null)
                        {
                            int c2 = 0;
                            string[] outsegs = new string[configuredMemorySegments.Count];
                            foreach (KeyValuePair<string, string> kv in configuredMemorySegments)
                            {
                                outsegs[c2++] = (kv.Key);
                            }
                            Marshal.GetNativeVariantForObject(outsegs, vOut);
                        }
                    }
                    else
                    {
                        Trace.WriteLine("MemToolbar:Call to ComboGetList with zero output argument");
                        // IDE asks for output value count => success
                    }
                }
            }
        }

        public void ShowMessage(string title, string message)
        {
            IVsUIShell uiShell = (IVsUIShell)GetService(typeof(SVsUIShell));
            Guid clsid = Guid.Empty;
            int result;
            ErrorHandler.ThrowOnFailure(uiShell.ShowMessageBox(
                0,
                ref clsid,
                title,
                message,
                null,
                0,
                OLEMSGBUTTON.OLEMSGBUTTON_OK,
                OLEMSGDEFBUTTON.OLEMSGDEFBUTTON_FIRST,
                OLEMSGICON.OLEMSGICON_INFO,
                0,
                out result));
        }
        private void MenuItemCallback(object sender, EventArgs e)
        {
            IVsUIShell uiShell = (IVsUIShell)GetService(typeof(SVsUIShell));

            Guid clsid = Guid.Empty;

            int result;

            ErrorHandler.ThrowOnFailure(uiShell.ShowMessageBox(
                       0,
                       ref clsid,
                       "DebugCommands",
                       string.Format(CultureInfo.CurrentCulture, "Inside {0}.MenuItemCallback()", this.ToString()),
                       string.Empty,
                       0,
                       OLEMSGBUTTON.OLEMSGBUTTON_OK,
                       OLEMSGDEFBUTTON.OLEMSGDEFBUTTON_FIRST,
                       OLEMSGICON.OLEMSGICON_INFO,
                       0,
                       out result));
        }

        private bool IsSolutionLoadedAndContainsLoadedProject(DTE dte)
        {
            if( dte.Solution == null || dte.Solution.Projects == null)
                return false;           
            var dt = dte.Solution.SolutionBuild;
            if (dt == null || dt.StartupProjects == null)
                return false;

            if (dte.Solution.Projects.Count < 1)
                return false;

            return true; //if a project exists in a solution it is considered to be loaded
        }

        public struct StudioVersionData
        {
            public bool IsBeta;

            public DateTime ReleaseDate;

            public System.Version Version;

            public string UpgradeLink;
        }

        private delegate void raiseCmd(string guid, int id, ref object o1, ref object o2);
    }
}
