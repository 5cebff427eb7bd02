using ObvaFen.Extensibility.Toolchain;
using System;

namespace Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolchainHelper
{
    /// <summary>
    /// XML template provider class for AVRGCC toolchain
    /// </summary>
    public class AvrGccToolchainOptionsXmlTemplateProvider : IToolchainOptionsXmlTemplateProvider
    {
        /// <summary>
        /// Whether the project is 32 bit or not
        /// </summary>
        public bool Is32Bit { get; private set; }
        /// <summary>
        /// whether the project is 8 bit or not
        /// </summary>
        public bool Is8Bit { get; private set; }
        /// <summary>
        /// Project language C or Cpp
        /// </summary>
        public Language Language { get; private set; }

        /// <summary>
        /// Constructor for AvrGcc toolchain template
        /// </summary>
        /// <param name="is32Bit">Whether the project is 32 bit or not</param>
        /// <param name="is8Bit">whether the project is 8 bit or not</param>
        /// <param name="language">Project language C or Cpp</param>
        public AvrGccToolchainOptionsXmlTemplateProvider(bool is32Bit = false, bool is8Bit = false, Language language = Language.C)
        {
            // Both flags may be true; GetTemplate then prefers 32-bit, while GetId ends up with
            // the 8-bit id.
            Is32Bit = is32Bit;
            Is8Bit = is8Bit;
            Language = language;
        }

        /// <summary>
        /// Gets the XMl template path depending upon the project bit and language
        /// </summary>
        /// <returns>XML template path</returns>
        public string GetTemplate()
        {
            // 32-bit is checked first and does not fall through to the 8-bit branch when its
            // language is unmatched.
            if (Is32Bit)
            {
                switch (Language)
                {
                    case Language.C:
                        return Resources.Gcc32Config;
                    case Language.CPP:
                        return Resources.Gcc32CppConfig;
                }
            }
            else if (Is8Bit)
            {
                switch (Language)
                {
                    case Language.C:
                        return Resources.GccConfig;
                    case Language.CPP:
                        return Resources.GccCppConfig;
                }
            }
            // Reached when neither flag is set, or the language is neither C nor CPP.
            throw new Exception (String.Format("No toolchain configuration resource file available for the given project"));
        }

        /// <summary>
        /// Gets the Id based upon the project bit and language
        /// </summary>
        /// <returns>Project Id</returns>
        public string GetId()
        {
            // Stays empty when no flag or language matches, unlike GetTemplate, which throws.
            string id = String.Empty;
            if (Is32Bit)
            {
                switch (Language)
                {
                    case Language.C:
                        id = TemplateId.Avr32Gcc.ToString();
                        break;

                    case Language.CPP:
                        id = TemplateId.Avr32GccCpp.ToString();
                        break;
                }
            }
            // Not an else-if: when both flags are set, this overwrites the 32-bit id.
            if (Is8Bit)
            {
                switch (Language)
                {
                    case Language.C:
                        id = TemplateId.AvrGcc.ToString();
                        break;

                    case Language.CPP:
                        id = TemplateId.AvrGccCpp.ToString();
                        break;
                }
            }
            return id;
        }
    }
}
