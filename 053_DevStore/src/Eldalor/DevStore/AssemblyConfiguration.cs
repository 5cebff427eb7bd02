/*
 * Reads configuration for an assembly by opening the config file for its on-disk location.
 * AppSetting and GetSection both go through GetConfiguration, so every call opens the
 * configuration again and nothing is cached.
 */
using System;
using System.Configuration;
using System.Reflection;

namespace Eldalor.DevStore
{
    public static class AssemblyConfiguration
    {
        public static string AppSetting(Assembly assembly, string key)
        {
            var config = GetConfiguration(assembly);
            var appSettings = (AppSettingsSection)config.GetSection("appSettings");
            var element = appSettings.Settings[key];
            // A key that is not present gives null, not an exception.
            if (element != null)
                return element.Value;

            return null;
        }

        public static Configuration GetConfiguration(Assembly assembly)
        {
            return ConfigurationManager.OpenExeConfiguration(assembly.Location);
        }

        public static TSection GetSection<TSection>(Assembly assembly, Func<Configuration, TSection> section)
        {
            return section(GetConfiguration(assembly));
        }
    }
}
