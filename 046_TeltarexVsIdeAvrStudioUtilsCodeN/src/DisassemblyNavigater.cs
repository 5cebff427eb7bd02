/*
 * Shows disassembly for an address. It runs the Debug.Disassembly command, then raises a command
 * from a specific command group, passing the address as a decimal string formatted with the
 * invariant culture.
 */
using System;
using System.Globalization;
using EnvDTE;

namespace Teltarex.VsIde.AvrStudio.Utils.CodeNavigation
{

    class DisassemblyNavigater : IDisassemblyNavigator
    {
        private readonly DTE _dte;

        public DisassemblyNavigater(DTE dte)
        {
            if (null == dte)
            {
                throw new ArgumentNullException("dte");
            }
            _dte = dte;
        }

        public void Navigate(ulong address)
        {            
            object Guid = new object();
            object addrString=address.ToString(CultureInfo.InvariantCulture);
            // The disassembly window is opened before the address command is raised.
            _dte.ExecuteCommand("Debug.Disassembly", "");
            _dte.Commands.Raise("{5289D302-2432-4761-8C45-051C64BD00C4}", 864, ref addrString, ref Guid);
        }
    }
}
