/*
 * A node in a tree of register groups, holding its own registers and nested subgroups. Both lists
 * start empty, ToolTip defaults to an empty string, and the setters are internal, so only this
 * assembly can replace them.
 */
using System.Collections.Generic;

namespace Teltarex.VsIde.AvrStudio.Debugging.IoView
{
    internal class RegisterGroupInstance
    {
        public List<RegisterInstance> Registers { get; internal set; }
        public List<RegisterGroupInstance> RegisterGroups { get; internal set; }
        public virtual string Name { get; internal set; }
        public virtual string Caption { get; internal set; }

        public virtual string ToolTip { get; internal set; } = string.Empty;

        public RegisterGroupInstance(string name, string caption)
        {
            Name = name;
            Caption = caption;
            Registers = new List<RegisterInstance>();
            RegisterGroups = new List<RegisterGroupInstance>();
        }
    }
}
