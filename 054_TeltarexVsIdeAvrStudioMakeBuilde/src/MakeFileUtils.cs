namespace Teltarex.VsIde.AvrStudio.MakeBuilderService
{
    /// <summary>
    ///  Util class for Makefile generation.
    /// </summary>
    public static class MakeFileUtils
    {
        private const string QuotedFormat = "\"{0}\"";
        private const string EscapeEmptyWhiteSpace = "\\ ";
        public const string EmptyWhiteSpace = " ";

        /// <summary>
        /// This Funtion is used to Escape space character. 
        /// </summary>
        /// <param name="stringToEscape"> String to escape </param>
        /// <returns>Escaped string</returns>
        public static string EscapeSpaceCharacter(string stringToEscape)
        {
            if (!string.IsNullOrEmpty(stringToEscape))
            {
                // Trimming first means only inner spaces get a backslash, so " my dir " becomes
                // "my\ dir". Input that already holds "\ " would get a second backslash, which is
                // why AdjustDirSeperatorAndEscapeSpace unescapes first.
                return stringToEscape.Trim().Replace(EmptyWhiteSpace, EscapeEmptyWhiteSpace);
            }

            return stringToEscape;
        }

        /// <summary>
        /// Reverses EscapeSpaceCharacter, so "a\ b" becomes "a b". No trimming is done here, and
        /// null or empty input comes back as given.
        /// </summary>
        public static string UnEscapeSpaceCharacter(string stringToUnEscape)
        {
            if (!string.IsNullOrEmpty(stringToUnEscape))
            {
                return stringToUnEscape.Replace(EscapeEmptyWhiteSpace, EmptyWhiteSpace);
            }

            return stringToUnEscape;
        }

        /// <summary>
        /// This Funtion is convert Directory separator to Make specific and escape space.
        /// </summary>
        /// <param name="strInput"> input string </param>
        public static void AdjustDirSeperatorAndEscapeSpace(ref string strInput)
        {
            if (!string.IsNullOrEmpty(strInput))
            {
                // Order matters: unescape before swapping separators, or every "\" in "\ " would
                // become "/" and the space could not be recovered. Example: "src\my\ dir" becomes
                // "src/my dir" after the first two steps and ends as "src/my\ dir".
                strInput = UnEscapeSpaceCharacter(strInput);
                //convert (\) to (/)
                strInput = strInput.Replace('\\', '/');
                //Escape Space char
                strInput = EscapeSpaceCharacter(strInput);
            }
        }

        /// <summary>
        /// This Funtion is used to convert all space to make specific space. 
        /// </summary>
        /// <param name="stringToQuote"> String to Quote </param>
        /// <returns>Quoted string in cases containing a space.</returns>
        public static string QuoteStringIfSpacePresent(string stringToQuote)
        {
            if (!string.IsNullOrEmpty(stringToQuote))
            {
                stringToQuote = stringToQuote.Trim();
                // Only the trimmed value is tested and quoted. So "a b " becomes "\"a b\"", while
                // "ab" stays bare.
                if (stringToQuote.Contains(EmptyWhiteSpace))
                {
                    stringToQuote = string.Format(QuotedFormat, stringToQuote);
                }
            }

            return stringToQuote;
        }
    }
}
