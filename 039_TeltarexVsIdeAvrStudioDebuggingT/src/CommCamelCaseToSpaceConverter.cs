/*
 * Applies SplitCamelCase to CommModeProperties.CommMode values; any other value makes the cast
 * throw.
 */
using System;
using System.Globalization;
using Teltarex.VsIde.AvrStudio.Services.TargetService;

namespace Teltarex.VsIde.AvrStudio.Debugging.TargetView
{
	public class CommCamelCaseToSpaceConverter : CamelCaseToSpaceConverter
	{
		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return SplitCamelCase(((CommModeProperties.CommMode)value).ToString());
		}
	}
}
