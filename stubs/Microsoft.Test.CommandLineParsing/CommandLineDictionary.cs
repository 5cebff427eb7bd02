// Stand-in for the command-line parsing library (outside code, not served by any registry):
// the options of a command line as a dictionary, "/name" or "/name=value" giving name -> value.
using System.Collections.Generic;

namespace Microsoft.Test.CommandLineParsing
{
    public class CommandLineDictionary : Dictionary<string, string>
    {
        /// <summary>
        /// Each argument that starts with keyCharacter is an option; the text after the first
        /// valueCharacter is its value (null when there is none). Other arguments are not options.
        /// A later option of the same name replaces an earlier one.
        /// </summary>
        public static CommandLineDictionary FromArguments(IEnumerable<string> arguments, char keyCharacter, char valueCharacter)
        {
            var options = new CommandLineDictionary();
            foreach (string argument in arguments)
            {
                if (string.IsNullOrEmpty(argument) || argument[0] != keyCharacter)
                    continue;
                string option = argument.Substring(1);
                int split = option.IndexOf(valueCharacter);
                if (split < 0)
                    options[option] = null;
                else
                    options[option.Substring(0, split)] = option.Substring(split + 1);
            }
            return options;
        }
    }
}
