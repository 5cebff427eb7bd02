/*
 * Holds one tool chain option read from a project: its name, raw text, type information, super
 * class and list items, with the list created on first read.
 */
using System;
using System.Collections.Generic;

namespace Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter.Avr32
{
    public class AVR32ToolChainItemProperty
    {
        private List<string> _listValues;

        public string Name { get; set; }
        public string StringValue { get; set; }
        public Type Type { get; set; }
        public Type EnumeratedType { get; set; }
        public string SuperClass { get; set; }

        public List<string> ListValues
        {
            get 
            {
                // Lazy creation means the getter never returns null, even after null is assigned.
                if (_listValues == null)
                {
                    _listValues = new List<string>();
                }

                return _listValues;
            }
            set
            {
                _listValues = value;
            }
        }
    }
}
