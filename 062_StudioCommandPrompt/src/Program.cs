/*
 * Program entry point: finds the install directory three levels above the executable, adds its
 * tool folders to the front of this process's PATH, then starts a command prompt. The prompt
 * inherits the changed PATH. If the install directory is missing, the program shows a message box
 * and exits without starting anything.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace StudioCommandPrompt
{
    class Program
    {
        static void Main(string[] args)
        {
            // get InstallDir
            string installdir = GetInstallDir();

            if (!Directory.Exists(installdir))
            {
                MessageBox.Show("VelriTro is not properly Installed");
                return;
            }

            SetPath(installdir);

            var startInfo = ProcessStartInfoBuilder.CreateProcessStartInfo(installdir, args);

            // This must come after SetPath, because the child process copies the environment at
            // start.
            Process.Start(startInfo);

        }

        private static string GetInstallDir()
        {
            string installdir= string.Empty;
            string path = Application.ExecutablePath;
            // The parent of the executable file is its own folder. Two more steps go up twice, so
            // C:\A\B\C\D\app.exe gives C:\A\B.
            DirectoryInfo copyPath = Directory.GetParent(path); 
            copyPath = Directory.GetParent(copyPath.FullName); 
            copyPath = Directory.GetParent(copyPath.FullName); 
            
            installdir = copyPath.FullName;
            return installdir;
        }

        private static void SetPath(string installdir)
        {
            //  Studio is installed - append the Studio directories to Path
            string newpath = PathBuilder.GetStudioSpecificPaths(installdir) + Environment.GetEnvironmentVariable("path");
            Environment.SetEnvironmentVariable("path", newpath);
        }
    }

}
