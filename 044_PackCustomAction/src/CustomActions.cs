using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using Microsoft.Deployment.WindowsInstaller;

using SevenZip;

namespace PackCustomAction
{
    /// <summary>
    /// Installer custom actions: each public action takes the installer session, logs to it, and
    /// maps its outcome to an ActionResult.
    /// </summary>
    public class CustomActions
    {
        /// <summary>
        /// Extract the content and save it
        /// </summary>
        /// <remarks>
        /// Required:7z.dll file, 
        /// session,
        /// OriginalDatabase MSI variable
        /// ExtractedContent MSI variable
        /// </remarks>
        /// <param name="session">session object</param>
        /// <returns></returns>
        [CustomAction]
        public static ActionResult ExtractContent(Session session)
        {
            // Any exception is logged and turned into Failure so the installer sees a result
            // instead of an unhandled crash.
            try
            {
                session.Log("Extract content of packs");
                // OriginalDatabase is the full path of the running installer package; both the
                // archive location and the extraction target derive from it.
                string msiName = session["OriginalDatabase"];
                string msiDirName = Path.GetDirectoryName(msiName);
                // The archive is expected to share the installer package's base name with a .7z
                // extension, e.g. Setup.msi beside Setup.7z.
                string studioContentFileName = Path.GetFileNameWithoutExtension(msiName) + ".7z";
                string studioContentFilePath = Path.Combine(msiDirName, studioContentFileName);

                session.Log(string.Format("OriginalDatabase MSI variable is  {0}", msiName));
                session.Log(string.Format("StudioContentDir='{0}',StudioContentFilePath='{1}'", msiDirName, studioContentFilePath));

                // if the 7z archive doesn't exist, exit with error
                if (!File.Exists(studioContentFilePath))
                {
                    session.Log(string.Format("Expected {0}, but missing. Did your installation succeeded?", studioContentFilePath));
                    return ActionResult.Failure;
                }

                int iExitStatus = UnzipArchive(studioContentFilePath, msiDirName, session);

                if (iExitStatus != 0)
                {
                    session.Log(string.Format("Error code for running {0} with argument -y is {1} ", studioContentFilePath, iExitStatus));
                    return ActionResult.Failure;
                }

                return ActionResult.Success;
            }
            catch (Exception ex)
            {
                session.Log("ERROR while running custom action {0}", ex.ToString());
                return ActionResult.Failure;
            }
        }

        /// <summary>
        /// Run command to setup Repository Cache for installed packs
        /// </summary>
        /// <param name="session">session object</param>
        /// <returns></returns>
        /// STUDIODIR, 
        /// </remarks>
        [CustomAction]
        public static ActionResult PerformPacksInstallActions(Session session)
        {
            try
            {
                session.Log("Begin PerformPacksInstallActions");
                string studioDIR = session["STUDIODIR"];

                string packCLIFileName = @"atpackcli.exe";
                string studioPackManagerExecutable = Path.Combine(studioDIR, @"atpackmanager", packCLIFileName);

                // enhance the log file with appropriate pre/suffix to get the log name for this custom step
                string logDIR = Path.GetDirectoryName(session["LOGFILE"]);
                // The tool's own log is kept beside the installer log, e.g. install.log gives
                // install_InstallPacksResetCache.log.
                string logFilePath = Path.Combine(logDIR, Path.GetFileNameWithoutExtension(session["LOGFILE"]) + "_InstallPacksResetCache.log");

                int iExitCode = 0;

                // if the packmanager executable doesn't exist, exit with error
                if (!File.Exists(studioPackManagerExecutable))
                {
                    // Unlike uninstall, a missing tool here fails the action, since installed
                    // packs should have put it in place.
                    session.Log(string.Format("Expected {0} in path {1}, but missing. Did your installation succeeded?", packCLIFileName, studioPackManagerExecutable));
                    return ActionResult.Failure;
                }

                // run the reset cache command
                session.Log("Setting up pack repository cache using packManager");
                // The log path is quoted so that a folder with spaces stays a single argument to
                // -t.
                iExitCode = RunProcess(studioPackManagerExecutable, string.Format(@"-t ""{0}""", logFilePath), session);
                // A non-zero exit is only logged; the install still reports success so a cache
                // rebuild failure never rolls back the installation.
                if (iExitCode != 0)
                {
                    // we just log that the command has failed and do not stop the installation item
                    session.Log(string.Format("Error code for running {0} with argument -t + {1} is {2} ", studioPackManagerExecutable, logFilePath, iExitCode));
                }

                return ActionResult.Success;
            }
            catch (Exception ex)
            {
                session.Log("ERROR while running custom action {0}", ex.ToString());
                return ActionResult.Failure;
            }
        }

        /// <summary>
        /// Run command to setup Repository Cache for uninstalled, if it exists from previous pack installation
        /// </summary>
        /// <param name="session">session object</param>
        /// <returns></returns>
        /// STUDIODIR, 
        /// </remarks>
        [CustomAction]
        public static ActionResult PerformPacksUnInstallActions(Session session)
        {
            try
            {
                session.Log("Begin PerformPacksUnInstallActions");
                string studioDIR = session["STUDIODIR"];

                string packCLIFileName = @"atpackcli.exe";
                string studioPackManagerExecutable = Path.Combine(studioDIR, @"atpackmanager", packCLIFileName);

                // enhance the log file with appropriate pre/suffix to get the log name for this custom step
                string logDIR = Path.GetDirectoryName(session["LOGFILE"]);
                // Uses a separate suffix from install so the two cache-rebuild logs don't
                // overwrite each other.
                string logFilePath = Path.Combine(logDIR, Path.GetFileNameWithoutExtension(session["LOGFILE"]) + "_UnInstallPacksResetCache.log");

                int iExitCode = 0;

                // if the packmanager is not there, then no installation done so exit cleanly
                if (File.Exists(studioPackManagerExecutable))
                {
                    // run the reset cache command
                    session.Log("Regenerate pack repository cache using packManager after uninstall of packs");
                    iExitCode = RunProcess(studioPackManagerExecutable, string.Format(@"-t ""{0}""", logFilePath), session);
                    if (iExitCode != 0)
                    {
                        // we just log that the command has failed and do not stop the installation item
                        session.Log(string.Format("Error code for running {0} with argument -t + {1} is {2} ", studioPackManagerExecutable, logFilePath, iExitCode));
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is only logged; control falls through to the success return below.
                session.Log("ERROR while running custom action {0}", ex.ToString());
            }

            // always return success to not abort uninstall of the packs in any case
            return ActionResult.Success;
        }

        /// <summary>
        /// Run a process
        /// </summary>
        /// <param name="executable">The application path to run, including its application name</param>
        /// <param name="processParameters">the parameters to pass</param>
        /// <param name="session">session object</param>
        /// <returns>the exit code for the process</returns>
        private static int RunProcess(string executable, string processParameters, Session session)
        {
            Process process = null;
            try
            {
                var pspec = new ProcessStartInfo(executable, processParameters);
                pspec.UseShellExecute = false;
                // Both streams are redirected and drained asynchronously after start, so a tool
                // that writes a lot of output cannot fill the pipe buffer.
                pspec.RedirectStandardOutput = true;
                pspec.RedirectStandardError = true;
                pspec.CreateNoWindow = true;

                using (process = new Process())
                {
                    process.StartInfo = pspec;
                    process.Start();
                    process.BeginOutputReadLine();
                    process.BeginErrorReadLine();
                    // WaitForExit with no timeout blocks the custom action until the tool ends;
                    // the polling loop below only runs if the process somehow reports not exited.
                    process.WaitForExit();
                    while (!process.HasExited)
                        Thread.Sleep(500);

                    return process.ExitCode;
                }
            }
            catch (Exception ex)
            {
                session.Log(string.Format("Exception occured {0} \n StackTrace: {1}", ex.Message, ex.StackTrace));
                // -1 stands for "could not start or wait", so callers can't tell it apart from a
                // tool that itself exits with -1.
                return -1;
            }
        }

        /// <summary>
        /// Unzip the archive
        /// </summary>
        /// <param name="archiveFilePath">The archive to unzip the contents of</param>
        /// <param name="contentDir">Specify the directory where to unzip the content</param>
        /// <param name="session">session</param>
        /// <returns>the exit code from the process</returns>
        private static int UnzipArchive(string archiveFilePath, string contentDir, Session session)
        {
            try
            {
                session.Log(String.Format("{0}: Started Extracting 7z file '{1}' to dir '{2}'", DateTime.Now.ToString("HH:mm:ss.fff"), archiveFilePath, contentDir));

                // The assembly location decides where 7z.dll is looked for.
                string AssemblyPath = Assembly.GetExecutingAssembly().Location;
                string currentDLLPath = Path.GetDirectoryName(AssemblyPath);

                session.Log(String.Format("{0}: Custiom Action Executing library Path: {1} ",
                                          DateTime.Now.ToString("HH:mm:ss.fff"),
                                          currentDLLPath));

                // make sure the current directory have the correct 7z.dll file - admin privilege 
                string dll7zPath = Path.Combine(currentDLLPath, @"7z.dll");

                // SevenZipSharp loads the native 7z.dll from this path, so the file must sit
                // beside this custom action assembly, not beside the installer package.
                SevenZipBase.SetLibraryPath(dll7zPath);

                using (SevenZipExtractor extractor = new SevenZipExtractor(archiveFilePath))
                {
                    // Handlers only write to the installer log; they don't skip, overwrite or
                    // cancel anything.
                    extractor.FileExists +=
                        (sender, args) =>
                        {
                            session.Log(String.Format("{0}: Unzip file exists: {1}",
                                        DateTime.Now.ToString("HH:mm:ss.fff"),
                                        args.FileName));
                        };

                    extractor.FileExtractionFinished +=
                        (sender, args) =>
                        {
                            session.Log(String.Format("{0}: Unzip finished: {1}",
                                        DateTime.Now.ToString("HH:mm:ss.fff"),
                                        args.FileInfo.FileName));
                        };

                    extractor.FileExtractionStarted +=
                        (sender, args) =>
                        {
                            session.Log(String.Format("{0}: Unzip start: {1}",
                                        DateTime.Now.ToString("HH:mm:ss.fff"),
                                        args.FileInfo.FileName));
                        };

                    // Extracts into the installer package's own folder, so the archive's contents
                    // land next to the installer and the archive.
                    extractor.ExtractArchive(contentDir);
                }

                session.Log(String.Format("{0}: Completed Extracting 7z file", DateTime.Now.ToString("HH:mm:ss.fff")));

                // Returns 0 on success and -1 on any exception, mirroring a process exit code so
                // the caller can treat it the same way.
                return 0;
            }
            catch (Exception e)
            {
                session.Log(String.Format("{0}: Error in extracting 7z file: Message:'{1}', StackTrace:'{2}'",
                            DateTime.Now.ToString("HH:mm:ss.fff"),
                            e.Message,
                            e.StackTrace));

                return -1;
            }
        }
        /// <summary>
        /// Send a text to the progress bar
        /// </summary>
        /// <param name="session"></param>
        /// <param name="text"></param>
        /// <returns></returns>
        public static MessageResult SetProgressText(Session session, string text)
        {
            // A record with field 0 only; ActionData shows that text as the current action's
            // detail in the progress dialog.
            using (Record record = new Record(0))
            {
                record.SetString(0, text);
                return session.Message(InstallMessage.ActionData, record);
            }
        }
    }
}
