// Stand-in for the studio's shell executable (the Visual Studio Shell host, not rebuilt): the setup
// program runs it with "/setup /log" and "/InstallVSTemplates /log"; it notes each command line in
// obvafen.log in its working folder and exits.
using System;
using System.IO;

namespace ObvaFenShell
{
    class Program
    {
        static int Main(string[] args)
        {
            File.AppendAllText("obvafen.log", string.Join(" ", args) + Environment.NewLine);
            return 0;
        }
    }
}
