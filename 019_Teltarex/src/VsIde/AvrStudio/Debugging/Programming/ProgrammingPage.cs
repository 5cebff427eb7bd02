/*
 * Base page for the programming dialog. Assigning MainWnd registers UpdateVtg for voltage updates,
 * which subclasses override, and Dispose unregisters it.
 */
using System;
using System.Windows.Controls;

namespace Teltarex.VsIde.AvrStudio.Debugging.Programming
{
    public class ProgrammingPage : Page, IDisposable
    {
        private ProgrammingDialog mainWnd;

        public ProgrammingLogic ProgLogic { get; set; }

        public ProgrammingDialog MainWnd
        {
            get { return mainWnd; }
            set 
            { 
                mainWnd = value;

                // register vtg listener
                mainWnd.RegisterVtgListener(UpdateVtg);
            }
        }

        public virtual void UpdateVtg(double vtg, int decimals, double vccmin, double vccmax, object obj)
        { }

        /// <summary>
        /// Needs MainWnd to have been set; with mainWnd null this call throws.
        /// </summary>
        public virtual void Dispose()
        {
            // unregister vtg listener
            mainWnd.UnregisterVtgListener(UpdateVtg);
        }
    }
}
