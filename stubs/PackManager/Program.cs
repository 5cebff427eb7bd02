// Stand-in for the pack manager's command line (outside code, not in this repository):
// "-t <log>" resets the pack repository cache; here the reset is recorded in that log.
using System;
using System.IO;

namespace PackManager
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2 || args[0] != "-t")
            {
                Console.Error.WriteLine("usage: atpackcli -t <log file>");
                return 2;
            }

            File.AppendAllText(args[1], "reset cache" + Environment.NewLine);
            return 0;
        }
    }
}
