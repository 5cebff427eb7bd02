/*
 * Holds what a dialog shows (text, caption, icon, choices) and builds one button model per choice
 * for the view to bind to. A null Choices becomes a single Ok choice, and when no default is set
 * the first choice becomes the default. The constructor assigns DefaultChoice before Choices so
 * the default is known when the buttons are built; at that point Buttons is still null, so the
 * DefaultChoice setter changes nothing. ReturnValue starts null and is filled by the view when a
 * button is clicked.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ObvaFen.Services;

namespace Teltarex.VsIde.Common.DialogService
{
	public sealed class TeltarexDialogViewModel : INotifyPropertyChanged, ITeltarexDialogViewModel
	{
		#region Fields

		private string text;
		private string caption;
		private DialogIcon icon;
		private object returnValue;
		private IEnumerable<object> choices;
		private object defaultChoice;
		private IEnumerable<ITeltarexDialogButton> buttons;

		#endregion

		#region Constructors

		public TeltarexDialogViewModel(string text, string caption = null, IEnumerable<object> choices = null,
			DialogIcon icon = DialogIcon.NoIcon, object defaultChoice = null)
		{
			ReturnValue = null;

			Text = text;
			// A null caption is stored as an empty string, so bindings never receive null.
			Caption = caption ?? String.Empty;
			DefaultChoice = defaultChoice;
			Choices = choices;
			Icon = icon;
		}

		#endregion

		#region Public Properties

		public string Text
		{
			get { return text; }
			set
			{
				text = value;
				NotifyPropertyChanged("Text");
			}
		}

		public string Caption
		{
			get { return caption; }
			set
			{
				caption = value;
				NotifyPropertyChanged("Caption");
			}
		}

		public DialogIcon Icon
		{
			get { return icon; }
			set
			{
				icon = value;
				NotifyPropertyChanged("Icon");
			}
		}

		public object ReturnValue
		{
			get { return returnValue; }
			set
			{
				returnValue = value;
				NotifyPropertyChanged("ReturnValue");
			}
		}

		public IEnumerable<object> Choices
		{
			get { return choices; }
			set
			{
				// Example: passing null yields the list { DialogButton.Ok }, which also becomes
				// the default unless one was already set.
				if (value == null)
				{
					value = new List<object> { DialogButton.Ok };
				}

				choices = value;

				SetChoices();

				NotifyPropertyChanged("Choices");
			}
		}

		public object DefaultChoice
		{
			get { return defaultChoice; }
			set
			{
				defaultChoice = value;

				// Only IsDefault is updated on existing buttons; focus stays where the buttons
				// were first built.
				SetDefaultChoice();

				NotifyPropertyChanged("DefaultChoice");
			}
		}

		public IEnumerable<ITeltarexDialogButton> Buttons
		{
			get { return buttons; }
			set
			{
				buttons = value;
				NotifyPropertyChanged("Choices");
			}
		}

		public System.Windows.Media.ImageSource IconSource
		{
			// A new image is built on each read from the current Icon.
			get { return GetIconSource(Icon); }
		}

		internal System.Windows.Window Owner { get; set; }

		#endregion

		#region Private Properties

		/// <summary>
		/// Maps groups of icon kinds to PNG resources in the AvrStudioServiceImpl assembly; any
		/// kind without a case, including NoIcon, yields null and so no image.
		/// </summary>
		private static System.Windows.Media.ImageSource GetIconSource(DialogIcon icon)
		{
			Uri uri;

			switch (icon)
			{
				case DialogIcon.ErrorShield:
				case DialogIcon.Error:
				case DialogIcon.Stop:
					uri = new Uri("pack://application:,,,/AvrStudioServiceImpl;component/Resources/error.png");
					break;
				case DialogIcon.Help:
				case DialogIcon.Asterisk:
					uri = new Uri("pack://application:,,,/AvrStudioServiceImpl;component/Resources/help.png");
					break;
				case DialogIcon.InformationShield:
				case DialogIcon.Information:
					uri = new Uri("pack://application:,,,/AvrStudioServiceImpl;component/Resources/info.png");
					break;
				case DialogIcon.Warning:
				case DialogIcon.Exclamation:
					uri = new Uri("pack://application:,,,/AvrStudioServiceImpl;component/Resources/warning.png");
					break;
				case DialogIcon.Default:
					uri = new Uri("pack://application:,,,/AvrStudioServiceImpl;component/Resources/default.png");
					break;
				default:
					uri = null;
					break;
			}

			if (uri != null)
			{
				return new System.Windows.Media.Imaging.BitmapImage(uri);
			}
			return null;
		}

		private void SetChoices()
		{
			// first choice by default.
			if (defaultChoice == null)
			{
				// The field is written directly, so no DefaultChoice change is raised; an empty,
				// non-null choices sequence makes First throw here.
				defaultChoice = choices.First();
			}

			// Default matching here uses object == (reference equality), while SetDefaultChoice
			// uses Equals; the default button is also the one created focused.
			List<ITeltarexDialogButton> newButtons = choices.Select<object, TeltarexDialogButton>(choice => new TeltarexDialogButton(choice, choice == defaultChoice)).Cast<ITeltarexDialogButton>().ToList();
			// The field is assigned directly, so only the Choices setter's own notification
			// follows.
			buttons = newButtons;
		}

		private void SetDefaultChoice()
		{
			// Null only before Choices is first assigned, as during construction.
			if (Buttons == null)
			{
				return;
			}

			foreach (ITeltarexDialogButton button in Buttons)
			{
				button.IsDefault = button.Content.Equals(defaultChoice);
			}
		}

		#endregion

		#region ISupportPropertyChanged implementation

		public event PropertyChangedEventHandler PropertyChanged;

		private void NotifyPropertyChanged(string propertyname)
		{
			var handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyname));
			}
		}

		#endregion
	}
}
