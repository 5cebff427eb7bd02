/*
 * Describes one page of the programming dialog: its short and long names, its kind and the WPF
 * page it shows. Only the warning text is a dependency property, so bindings see its changes.
 */
namespace Teltarex.VsIde.AvrStudio.Debugging.Programming
{
	using System.Windows;

	public class ProgDialogPage : DependencyObject
	{
		public static readonly DependencyProperty WarningTextProperty = DependencyProperty.Register("WarningText", typeof(string), typeof(ProgDialogPage));

		public string ShortName { get; set; }

		public string LongName { get; set; }

		public DialogPageType PageType { get; set; }

		public System.Windows.Controls.Page PageObject { get; set; }

		public string WarningText
		{
			get
			{
				return (string)this.GetValue(ProgDialogPage.WarningTextProperty);
			}
			set
			{
				this.SetValue(ProgDialogPage.WarningTextProperty, value);
			}
		}

		/// <summary>
		/// All text starts empty instead of null, and the kind starts as Other.
		/// </summary>
		public ProgDialogPage()
		{
			this.WarningText = "";
			this.ShortName = "";
			this.LongName = "";
			this.PageType = DialogPageType.Other;
			this.PageObject = null;
		}

		/// <summary>
		/// Shows as the long name wherever it is displayed as text.
		/// </summary>
		public override string ToString()
		{
			return this.LongName;
		}
	}
}
