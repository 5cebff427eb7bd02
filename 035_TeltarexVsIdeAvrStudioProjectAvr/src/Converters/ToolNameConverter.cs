using ObvaFen.Services;
using ObvaFen.Services.Tool;
using System;
using System.Linq;

namespace Teltarex.VsIde.AvrStudio.Project.AvrStudio4ProjectImporter.Converters
{
    /// <summary>
    /// Converter which converts AVR Studio 4 formated tool names to AVR Studio 5 format
    /// </summary>
    public static class ToolNameConverter
    {
        /// <summary>
        /// Tool Service member backing store
        /// </summary>
        private static IToolInfoService toolInfoService;

        /// <summary>
        /// Converts the specified string from AVR Studio 4 format to AVR Studio 5
        /// </summary>
        /// <param name="currentTarget">String which identifies the target which should be converted</param>
        /// <returns>AVR Studio 5 compatible tool identifier</returns>
        public static string Convert(string currentTarget)
        {
            // Falls back to the simulator when no debug tool has exactly this name, including when
            // the name is null.
            string result = ToolBundleName.Simulator;

            if (ToolInfoService == null)
            {
                // Raised only when neither an injected service nor the global provider can supply
                // one.
                throw new InvalidOperationException("Cannot convert tool name. Unable to find Tool Service.");
            }

            // The comparison is ordinal and case-sensitive; the query is lazy and runs again for
            // each of Any and First.
            var toolTypes = ToolInfoService.GetDebugTools().Where(toolInfo => toolInfo.Name == currentTarget)
                .Select(toolInfo => toolInfo.Type);

            if (toolTypes.Any())
            {
                // When several tools share the name, the first one in service order wins.
                result = toolTypes.First();
            }
            return result;
        }

        /// <summary>
        /// Tool Service accessor
        /// </summary>
        internal static IToolInfoService ToolInfoService
        {
            get
            {
                // Reads the global tool service on every access until a value is set, and goes
                // back to it when the field is set to null.
                return toolInfoService ?? ATServiceProvider.ToolService;
            }
            set
            {
                toolInfoService = value;
            }
        }
    }
}
