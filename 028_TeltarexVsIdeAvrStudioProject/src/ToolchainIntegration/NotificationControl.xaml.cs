/*
 * A WPF panel that shows either an error or an information list under a header. Each Show method
 * first clears every stackPanel1 child after the first, then adds the matching icon and sets the
 * header. It then appends one wrapping TextBlock per message, growing the control's height by 22
 * and grid1's by 24 per line. ShowNothing clears the same children and the header text.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Collections.Generic;

namespace Teltarex.VsIde.AvrStudio.Project.ToolchainIntegration
{
	/// <summary>
	/// Interaction logic for NotificationControl.xaml
	/// </summary>
	public partial class NotificationControl : UserControl
	{
		public NotificationControl()
		{
			this.InitializeComponent();
			imgError.Visibility = Visibility.Hidden;
			imgInformation.Visibility = Visibility.Hidden;
		}

		public void ShowErrors(string ErrorMessage)
		{
			// Keeps only the first child, so the previously added icon and lines are removed too.
			// It assumes stackPanel1 always holds at least one child.
			stackPanel1.Children.RemoveRange(1, stackPanel1.Children.Count - 1);
			imgInformation.Visibility = Visibility.Hidden;
			imgError.Visibility = Visibility.Visible;
			stackPanel1.Children.Add(imgError);
			lblHeader.Content = "  Errors";
			lblHeader.Foreground = Brushes.Maroon;
			lblHeader.FontWeight = FontWeights.Bold;
			lblHeader.FontSize = 12;
			// The height restarts at 25 for the header on every call. grid1's height is instead
			// added to from whatever value it already has.
			this.Height = 25;
			int start = 0;
			int count;
			while (ErrorMessage.Length > 0)
			{
				// The text is cut into 100-character pieces; start stays 0 because Remove shifts
				// the rest forward. For example, 250 characters give pieces of 100, 100 and 50,
				// and a height of 25 + 3×22 = 91. An empty message adds no lines.
				count = ErrorMessage.Length > 100 ? 100 : ErrorMessage.Length;
				string errorStr = ErrorMessage.Substring(start, count);
				ErrorMessage = ErrorMessage.Remove(start, count);
				TextBlock lbl = new TextBlock();
				lbl.Text = errorStr;
				lbl.FontSize = 11;              
				lbl.TextWrapping = TextWrapping.Wrap;
				stackPanel1.Children.Add(lbl);
				this.Height += 22;
				grid1.Height = grid1.Height + 24;
			}
		}
		/// <summary>
		/// Unlike the string overload, each list entry becomes exactly one line with no splitting,
		/// and the header is black instead of maroon.
		/// </summary>
		public void ShowErrors(List<string> ErrorList)
		{
			stackPanel1.Children.RemoveRange(1, stackPanel1.Children.Count - 1);
			imgError.Visibility = Visibility.Visible;
			imgInformation.Visibility = Visibility.Hidden;
			stackPanel1.Children.Add(imgError);
			lblHeader.Content = "  Errors";
			lblHeader.Foreground = Brushes.Black;
			lblHeader.FontWeight = FontWeights.Bold;
			lblHeader.FontSize = 12;
			this.Height = 25;
			for (int ind = 0; ind < ErrorList.Count; ind++)
			{
				TextBlock lbl = new TextBlock();
				lbl.Text = ErrorList[ind];
				lbl.FontSize = 11;
				lbl.FontWeight = FontWeights.Normal;
				lbl.TextWrapping = TextWrapping.Wrap;
				stackPanel1.Children.Add(lbl);
				this.Height += 22;
				grid1.Height = grid1.Height + 24;
			}
		}
		/// <summary>
		/// Mirrors the error list overload but shows the information icon and header.
		/// </summary>
		public void ShowInfomration(List<string> InformationList)
		{
			stackPanel1.Children.RemoveRange(1, stackPanel1.Children.Count - 1);
			imgError.Visibility = Visibility.Hidden;
			imgInformation.Visibility = Visibility.Visible;
			stackPanel1.Children.Add(imgInformation);
			lblHeader.Content = "  Information";
			lblHeader.Foreground = Brushes.Black;
			lblHeader.FontWeight = FontWeights.Bold;
			lblHeader.FontSize = 12;
			this.Height = 25;
			for(int ind =0; ind < InformationList.Count; ind++)
			{
				TextBlock lbl=new TextBlock();
				lbl.TextWrapping = TextWrapping.Wrap;
				lbl.Text = InformationList[ind];
				lbl.FontSize = 11;
				lbl.FontWeight = FontWeights.Normal;
				stackPanel1.Children.Add(lbl);
				this.Height += 22;
				grid1.Height = grid1.Height + 24;
			}
		}
		public void ShowNothing()
		{
			// Only the children and header are cleared; the control's height and grid1's height
			// keep their last values.
			stackPanel1.Children.RemoveRange(1, stackPanel1.Children.Count - 1);
			imgError.Visibility = Visibility.Hidden;
			imgInformation.Visibility = Visibility.Hidden;
			lblHeader.Content = "";
		}
	}
}
