namespace Teltarex.VsIde.AvrStudio.Project.ToolchainIntegration.Controls
{
    using System;
    using System.Windows.Controls;

    /// <summary>
    /// Centralizes integer range validation for all properties editors
    /// </summary>
    public class IntRangeRule : ValidationRule
    {
        /// <summary>
        /// Upper bound of allowed value
        /// </summary>
        public int Max { get; set; }
        /// <summary>
        /// Lower bound of allowed value
        /// </summary>
        public int Min { get; set; }
        /// <summary>
        /// Used to construct custom error messages
        /// </summary>
        public string ErrorText { get; set; }
        /// <summary>
        /// Verifies the indicated value lies with the bounds set by
        /// the Max and Min fields. Returns ValidationResult reflecting
        /// whether or not the value is acceptable, and, if not, a message
        /// indicating why. Note that the ErrorText Field has one or more
        /// format escapes, consider and adjust accordingly
        /// {0}=Min, {1}=Max
        /// </summary>
        /// <param name="value">value to verify</param>
        /// <param name="cultureInfo">ignored</param>
        /// <returns>ValidationResult object</returns>
        public override ValidationResult Validate(Object value, System.Globalization.CultureInfo cultureInfo)
        {
            // testval stays 0 for an empty string, so empty input passes only when 0 lies within
            // Min..Max.
            int testval = 0;
            try
            {
                // by default this validation rule is called on construction as well as
                // on change by the user.  so we want to reject invalid configurations
                // rather than thrown an exception
                if (((String)value).Length > 0)
                {
                    // int.Parse throws on non-digit text and on values beyond the int range. A
                    // null or non-string value also throws here, through the cast or Length. All
                    // of these are reported as a failed result below.
                    testval = int.Parse((String)value);
                }
            }
            catch (Exception e)
            {
                return new ValidationResult(false, "Illegal characters or " + e.Message);
            }

            // Both bounds are inclusive: with Min 1 and Max 10, both 1 and 10 are accepted.
            if ((testval < this.Min) || (testval > this.Max))
            {
                String msg = string.Format("Please enter a number in the range: {0} - {1}.", this.Min, this.Max);

                if (!String.IsNullOrEmpty(this.ErrorText))
                {
                    try
                    {
                        // An ErrorText with an index beyond {1} throws FormatException, and the
                        // default range message above is kept.
                        msg = String.Format(this.ErrorText, this.Min, this.Max);
                    }
                    catch (Exception)
                    {
                        // Quietly ignored - swallowing exception is actually preferable so that
                        // user may be explicitly shown cause of input rejection.
                    }
                }

                return new ValidationResult(false, msg);
            }
            else
            {
                return new ValidationResult(true, null);
            }
        }//Validate
    }//IntRangeRule
}
