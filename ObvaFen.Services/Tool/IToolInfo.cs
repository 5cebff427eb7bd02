using System.Collections.Generic;
using System.IO;

namespace ObvaFen.Services.Tool
{
    /// <summary>
    /// Description of one debugging or programming tool.
    /// </summary>
    public interface IToolInfo
    {
        string Type { get; }

        string Name { get; }

        string ProviderName { get; }

        FileInfo DescriptionFile { get; }

        int ImageListIndex { get; }

        bool Detectable { get; }

        bool DebuggingSupport { get; }

        bool ProgrammingSupport { get; }

        IEnumerable<IProgDbgInterface> ProgrammingInterfaces { get; }

        IEnumerable<IProgDbgInterface> DebuggingInterfaces { get; }

        IToolConnection ToolConnection { get; }

        string WebPage { get; }

        IEnumerable<ToolInfoCompositeProperty> ToolInfoProperties { get; }

        bool HasProps();
    }

    /// <summary>
    /// A group of tool properties shown as one line, formatted with FormatString.
    /// </summary>
    public class ToolInfoCompositeProperty
    {
        public string Description { get; set; }

        public string FormatString { get; set; }

        public List<ToolInfoProperty> Properties { get; set; }
    }

    /// <summary>
    /// A named tool property and its value.
    /// </summary>
    public class ToolInfoProperty
    {
        public string Name { get; set; }

        public object Value { get; set; }
    }
}
