/*
 * Builds the start settings for a CMD.exe window that stays open after printing a help text file,
 * or a one-line hint if that file is missing. The working directory is taken from the second
 * command-line argument, or the user's documents folder. The window inherits the PATH that Program
 * sets before starting it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace StudioCommandPrompt
{
    class ProcessStartInfoBuilder
    {
        public static ProcessStartInfo CreateProcessStartInfo(string installdir, string[] commandlineArgs)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo("CMD.exe");
            SetWorkingDirectory(startInfo, commandlineArgs);
            SetArguments(startInfo, installdir);
            return startInfo;
        }

        private static void SetWorkingDirectory(ProcessStartInfo startInfo, string[] args)
        {
            string userdir = null;
            // Only the second element is used; args[0] is ignored.
            if (args.Count() > 1)
            {
                userdir = args[1];
            }
            // The default is set first and overwritten only when the requested directory exists,
            // so a missing or bad path never fails the launch.
            startInfo.WorkingDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            if (userdir != null && Directory.Exists(userdir))
            {
                startInfo.WorkingDirectory = userdir;
            }
        }

        private static void SetArguments(ProcessStartInfo startInfo, string installdir)
        {
            string studioPromptInfoFile = installdir + @"\atbackend\AvrStudioPrompt.txt";
            if (File.Exists(studioPromptInfoFile))
            {
                // /K keeps the shell open after the command runs, leaving the user at a prompt.
                startInfo.Arguments = "/K  type \"" + studioPromptInfoFile + "\"";
            }
            else
            {
                startInfo.Arguments = "/K  echo Use atprogram for programming";
            }
        }
    }
}
