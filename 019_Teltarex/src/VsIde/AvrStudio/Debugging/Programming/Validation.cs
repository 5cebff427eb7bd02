/*
 * Supplies WPF binding helpers: a validation rule that accepts integer text within Min..Max, a
 * converter that negates a nullable bool, and a converter that maps a bool to Visibility with the
 * meaning inverted.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace Teltarex.VsIde.AvrStudio.Debugging.Programming
{
	/// <summary>
	/// General range validation class for numbers. The applicable
	/// max and min values are supplied at constructor time.
	/// </summary>
	public class IntRangeRule : ValidationRule
	{
		public int Max
		{
			get;
			set;
		}
		public int Min
		{
			get;
			set;
		}
		public string ErrorText
		{
			get;
			set;
		}
		public IntRangeRule() : base()
		{}
		/// <summary>Validates the input with max and min defined int values</summary>
		/// <returns><b>Validation result</b> true for succes and false value for error</returns>
		public override System.Windows.Controls.ValidationResult Validate(object value, CultureInfo cultureInfo)
		{
			// Empty text leaves the value at 0. An empty field therefore passes only when Min <= 0
			// <= Max.
			int nNumExpVal = 0;

			// check for "illegal" characters 
			try
			{
				// A null or non-string value throws inside this try, as does text that is not a
				// whole number or that overflows Int32. Each of these reports the
				// illegal-characters message with the exception text. Int32.Parse uses the current
				// culture, not cultureInfo.
				if (((string)value).Length > 0)
				{
					nNumExpVal = Int32.Parse((String)value);
				}
			}
			catch (Exception ex)
			{
				return new ValidationResult(false, "Illegal characters or " + ex.Message);
			}

			// check for min and max values
			if (nNumExpVal < Min || nNumExpVal > Max)
			{
				// Example: with Min 1 and Max 100, the input "250" gives "Please enter a number in
				// the range: 1 - 100." unless ErrorText is set.
				string strError = "Please enter a number in the range: " + Min +
								  " - " + Max + ".";
				if (!string.IsNullOrEmpty(ErrorText))
				{
					try
					{
						// ErrorText may use {0} for Min and {1} for Max. If formatting fails, the
						// default message is kept.
						strError = string.Format(ErrorText, Min, Max);
					}
					catch (Exception)
					{}
				}

				return new ValidationResult(false, strError);
			}
			else
			{
				return new ValidationResult(true, null);
			}
		}
	}

	[ValueConversion(typeof(bool?), typeof(bool?))]
	public class InverseBooleanConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// A null value stays null. Any non-null value that is not a bool throws on the cast.
			if (targetType != typeof(bool?) && targetType != typeof(bool))
				throw new InvalidOperationException("The target must be a boolean");
			bool? nValue = (bool?)value;
			return nValue.HasValue ? (bool?)!nValue.Value : null;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// ConvertBack does no target-type check but negates the same way, so true and false
			// swap and null stays null.
			bool? nValue = (bool?)value;
			return nValue.HasValue ? (bool?)!nValue.Value : null;
		}
	}
	[ValueConversion(typeof(bool?), typeof(System.Windows.Visibility))]
	public class InverseBooleanToVisibilityConverter : IValueConverter
	{
		private BooleanToVisibilityConverter _converter = new BooleanToVisibilityConverter();

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			System.Windows.Visibility? nVisivilityConversion = _converter.Convert(value, targetType, parameter, culture) as System.Windows.Visibility?;
			// BooleanToVisibilityConverter gives Visible for true and Collapsed for false or null.
			// Inverted here, true becomes Hidden, which keeps its layout space, and every other
			// value becomes Visible.
			return nVisivilityConversion == System.Windows.Visibility.Visible ? System.Windows.Visibility.Hidden : System.Windows.Visibility.Visible;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			bool? nBoolVisivilityConversion = _converter.ConvertBack(value, targetType, parameter, culture) as bool?;
			// The base converter yields true only for Visible. Visible therefore maps back to
			// false, and any other value maps to true.
			return nBoolVisivilityConversion == true ? false : true;
		}
	}
}
