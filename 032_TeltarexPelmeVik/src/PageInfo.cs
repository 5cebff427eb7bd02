/*
 * Pairs a page with a name, and ToString returns the name so text-based lists display it.
 */
using System.Windows.Controls;


namespace Teltarex.PelmeVik
{
    internal class PageInfo
    {
        public string Name { get; set; }

        public Page PageObject { get; set; }
        
        public override string ToString()
        {
            return Name;
        }


    }
}
