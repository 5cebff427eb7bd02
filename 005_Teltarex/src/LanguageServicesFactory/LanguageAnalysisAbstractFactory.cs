/*
 * Keeps a static registry of language factories, keyed once by language name and once by each file
 * extension. Lookups use either map and return null when nothing matches.
 */
using System;
using System.Collections.Generic;

namespace LanguageServicesFactory
{
    public static class LanguageAnalysisAbstractFactory
    {
         private static Dictionary<string, ILanguageAnalysisFactory> languageNameServiceMap = new Dictionary<string, ILanguageAnalysisFactory>();
        private static Dictionary<string, ILanguageAnalysisFactory> languageFileExtensionServiceMap = new Dictionary<string, ILanguageAnalysisFactory>();

        public static ILanguageAnalysisFactory CreateLanguageAnalysisFactoryByContentType(string contentType)
        {
            ILanguageAnalysisFactory factory;
            // Name lookup is exact and case-sensitive, with no lower-case retry.
            if (languageNameServiceMap.TryGetValue(contentType, out factory))
            {
                return factory;
            }

            return null;
        }

        public static ILanguageAnalysisFactory CreateLanguageAnalysisFactoryByFileExtension(string extension)
        {
                ILanguageAnalysisFactory factory;
                // Tries the extension as given, then in lower case, so "ASM" finds a factory
                // registered as "asm". A key registered with capitals is found only by an exact
                // match.
                if (languageFileExtensionServiceMap.TryGetValue(extension, out factory))
                {
                    return factory;
                }

                if (languageFileExtensionServiceMap.TryGetValue(extension.ToLowerInvariant(), out factory)) {
                    return factory;
                }

                return null;
        }

        public static bool IsLanguageRegistered( string language)
        {
            return languageNameServiceMap.ContainsKey(language);
        }

        public static void Register( ILanguageAnalysisFactory factory)
        {
             // Registering a name or extension again replaces the earlier factory for that key.
             languageNameServiceMap[factory.Name] = factory;
             foreach( var ext in factory.Extensions)
             {
                 languageFileExtensionServiceMap[ext] = factory;
             }
        }
    }
}
