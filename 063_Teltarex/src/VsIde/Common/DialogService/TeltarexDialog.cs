/*
 * Shows a dialog through the shared dialog service with no owner; returns null without showing
 * anything when the service is missing, else the service's result.
 */
using System.Collections.Generic;
using ObvaFen.Services;

namespace Teltarex.VsIde.Common.DialogService
{
	public class TeltarexDialog
	{
		public static object Show(string text, string caption = null, IEnumerable<object> choices = null,
			DialogIcon icon = DialogIcon.NoIcon, object defaultChoice = null)
		{
			var ds = ATServiceProvider.DialogService;
			if (ds == null)
			{
				return null;
			}
			return ds.ShowDialog(null, text, caption, choices, icon, defaultChoice);
		}
	}
}
