using System;
using System.Linq;

namespace ObvaFen.Extensibility.Toolchain
{
    /// <summary>
    /// This attribute should be used on toolchains that export multiple languages to appear in Teltarex Studio.
    /// Essentially, this attribute is similar to the LanguageRegistration attribute that is applied on
    /// a package when you create a package. This attribute defines which languages are supported.
    ///
    /// This is meant to work for toolchains which can support *both* C and C++. Otherwise, languages need
    /// not be marked with this.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface)]
    public sealed class SupportedLanguagesAttribute : Attribute
    {
        /// <summary>
        /// The array is copied in and cloned out, so neither the caller's array nor a reader can
        /// change the stored languages.
        /// </summary>
        readonly Language[] _supportedLanguages;

        public Language[] SupportedLanguages
        {
            get
            {
                return (Language[])_supportedLanguages.Clone();
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public SupportedLanguagesAttribute(params Language[] supportedLanguages)
        {
            // A call with no arguments stores an empty array. An explicit null array makes ToArray
            // throw ArgumentNullException.
            _supportedLanguages = supportedLanguages.ToArray();
        }
    }
}
