// Stand-in for the shell automation library (outside code, not served by any registry): the
// attributes that make a class a component of the environment.
using System;

namespace Clide.CommonComposition
{
    /// <summary>A class that the environment's service locator creates for the types it implements.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ComponentAttribute : Attribute
    {
        /// <summary>One shared instance instead of a new one on each request.</summary>
        public bool IsSingleton { get; set; }
    }

    /// <summary>A property resolved by name.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter, AllowMultiple = false)]
    public class NamedAttribute : Attribute
    {
        public NamedAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
