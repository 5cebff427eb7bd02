namespace ObvaFen.Extensibility.Toolchain
{
    using System;

    /// <summary>
    /// This interface is exposed towards a toolchain that wishes to specify the structure of an XML
    /// file that they can use during operations in Teltarex Studio.
    /// 
    /// This interface provides methods that can be used by Teltarex Studio based on unique ID (which is
    /// reported by the toolchain itself) to return a template for the said ID.
    /// </summary>
    public interface IToolchainOptionsXmlTemplateProvider
    {
        /// <summary>
        /// This method returns an XML template for a specific ID. For example, an XML Template for "ProjectTemplate"
        /// could be that Studio inserts content between <ProjectTemplate> content goes here </ProjectTemplate>;
        /// The ID specified should be a unique string *across* toolchains and specific to the type of the template
        /// being provided. As long as the receiver of the template knows about this ID, they should be able to
        /// make some context-specific decisions.
        /// 
        /// @note This ID was previously some sort of an Enum, however some toolchains (XGCC) needed an open type to
        /// provide more IDs thru the wire/binary level- while that may not be a realistic issue, Strings provide
        /// this possibility.
        /// </summary>
        string GetTemplate();
        /// <summary>
        /// Receivers pick a template by this string alone, so it must be unique across toolchains.
        /// Because it is a string rather than an enum, new ids need no change to this interface.
        /// </summary>
        string GetId();
    }
}
