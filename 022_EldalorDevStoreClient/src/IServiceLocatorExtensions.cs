/*
 * Fills an object's properties from a service locator by reflection. GetAllProperties gathers the
 * properties of the type and all its base types. ResolveDependencies then sets a property either
 * because it carries NamedAttribute, or because it is writable and still null.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
namespace Eldalor.DevStore.Client
{
    using Microsoft.Practices.ServiceLocation;
    using Clide.CommonComposition;

    /// <summary>Extensions for the <see cref="IServiceLocator"/> interface.</summary>
    public static class IServiceLocatorExtensions
    {
        /// <summary>
        /// GetProperties does not return private properties declared on base classes. So each
        /// type's own declarations are taken and the base chain is walked recursively, and the
        /// Contains checks keep a property from being listed twice.
        /// </summary>
        private static IEnumerable<PropertyInfo> GetAllProperties(Type type)
        {
            var list = new List<PropertyInfo>();
            foreach (var property in type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (property.DeclaringType == type && !list.Contains(property))
                    list.Add(property);
            }

            if (type.BaseType != null)
            {
                foreach (var property in GetAllProperties(type.BaseType))
                {
                    if (!list.Contains(property))
                        list.Add(property);
                }
            }

            return list;
        }

        /// <summary>
        /// Resolves property dependencies for the given instance resolving all property values based on imports and if marked with the <see cref="NamedAttribute"/> attribute.
        /// </summary>
        public static void ResolveDependencies(this IServiceLocator serviceLocator, object instance)
        {
            foreach (var pi in GetAllProperties(instance.GetType()))
            {
                var named = pi.GetCustomAttributes(typeof(NamedAttribute), true).FirstOrDefault() as NamedAttribute;
                object value;
                // A property with NamedAttribute is always assigned, overwriting any existing
                // value, and failures here are not caught. An empty name resolves by type alone.
                if (named != null)
                {
                    var propertyType = pi.PropertyType;
                    if (!string.IsNullOrEmpty(named.Name))
                        value = serviceLocator.GetInstance(propertyType, named.Name);
                    else
                        value = serviceLocator.GetInstance(propertyType);

                    pi.SetValue(instance, value, null);
                }
                else if (pi.CanWrite)
                {
                    // Unmarked properties are filled only while still null, so values set earlier,
                    // such as in a constructor, are kept.
                    value = pi.GetValue(instance, null);

                    if (value == null)
                    {
                        try
                        {
                            // Any failure to resolve is swallowed and the property is left null. A
                            // property marked with WithTypeAttribute is resolved by its contract type.
                            var withType = pi.GetCustomAttributes(typeof(WithTypeAttribute), true).FirstOrDefault() as WithTypeAttribute;
                            value = serviceLocator.GetInstance(withType?.ContractType ?? pi.PropertyType);
                            if (value != null)
                            {
                                pi.SetValue(instance, value, null);
                            }
                        }
                        catch { }
                    }
                }
            }
        }
    }
}
