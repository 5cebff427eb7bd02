/*
 * Drives the export-coverage dialog: it proposes the startup project's folder as the target, lets
 * the user browse for another folder, and on confirmation serializes the statistics list to a
 * timestamped XML file. Next to that file it writes an XSLT stylesheet and a CSS file copied from
 * embedded resources, so the XML renders as a report, and it can open the result in the IDE's web
 * browser. The path field is shared by the constructor, browse and export steps, and each of them
 * rewrites it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using Teltarex.VsIde.AvrStudio.Debugging.TraceView.View;
using Teltarex.VsIde.AvrStudio.Debugging.TraceView.ViewModel.Statistics;
using EnvDTE;
using GalaSoft.MvvmLight.Command;
using Microsoft.VisualStudio.Project;
using System.Xml.Serialization;
using Xml = System.Xml;

namespace Teltarex.VsIde.AvrStudio.Debugging.TraceView.ViewModel
{
	class ExportCoverageVM : INotifyPropertyChanged
	{
		#region fields
		private List<StatisticsData> statisticsFiles;
		private EnvDTE.DTE _dte;
		private String _text;
		private ExportCoverage window;
		private string _fileName;
		private String path;
		#endregion

		#region events
		public event PropertyChangedEventHandler PropertyChanged;
		#endregion

		#region properties
		public string Text
		{
			get { return _text; }
			set
			{
				_text = value;
				if (this.PropertyChanged != null)
				{
					this.PropertyChanged(this, new PropertyChangedEventArgs("Text"));
				}
			}
		}
		public string Filename
		{
			get { return _fileName; }
		}
		#endregion

		#region command_delegates
		public ICommand YesCommand
		{
			get;
			private set;
		}
		/// <summary>
		/// Whether the report opens in the web browser after export; it starts true and follows the
		/// check box through CheckCommand.
		/// </summary>
		private bool check = true;
		public ICommand CheckCommand
		{
			get;
			private set;
		}
		public ICommand NoCommand
		{
			get;
			private set;
		}
		public ICommand BrowseCommand
		{
			get;
			private set;
		}
		#endregion

		#region ctor
		/// <summary>
		/// Initializes a new instance of the ExportVM class.
		/// </summary>
		public ExportCoverageVM(List<StatisticsData> statistics, DTE dte, ExportCoverage ex)
		{
			statisticsFiles = statistics;
			_dte = dte;
			YesCommand = new RelayCommand(OnYesCommand);
			CheckCommand = new RelayCommand<System.Windows.Controls.CheckBox>(OnCheckCommand);
			NoCommand = new RelayCommand(CloseWindow);
			BrowseCommand = new RelayCommand(OnBrowseCommand);
			window = ex;
			GenerateFileName();
			// GenerateFileName sets path to the startup project's folder, or to null when there is
			// no startup project, and that value fills the text box.
			Text = path;
		}
		#endregion

		#region command_delegate_impl
		private void OnYesCommand()
		{
			XmlSerializer x = null; 
			if (statisticsFiles != null)
				x = new XmlSerializer(statisticsFiles.GetType());
			else
			{
				showdialog("Data to be exported  is not available");
				CloseWindow();
				return;
			}
			Project project = ProjectUtils.GetStartupProject();
			// A bare drive such as "D:" gets a trailing backslash, since Path.GetFullPath treats
			// "D:" as that drive's current directory rather than its root.
			path = Text ?? string.Empty;
			if (path.EndsWith(":"))
				path += "\\";
			try
			{
				path = Path.GetFullPath(path);
			}
			catch (Exception e)
			{
				showdialog(e.Message + " Specify the correct path");
				return;
			}
			if (Directory.Exists(path))
			{
				// For a project named Demo this gives a name like
				// coverage_Demo_5_3_Y_14_7_9_report.xml. Without a startup project no file is
				// written, but the window still closes.
				_fileName = System.IO.Path.Combine(path, "coverage_" + (project != null ? project.Name : string.Empty) + "_" + GetDateTimeStamp() + "_report.xml");
				if (project != null)
				{

					string xsltpath = null;
					xsltpath = "coverage_" + project.Name + "_report.xslt";
					// The XML is written first, and its stylesheet instruction names the
					// project-specific XSLT copy, so the resource must be saved under that same
					// name in the same folder.
					GenerateXmlFile(x, xsltpath);
					readwrite("coverage_report.xslt", xsltpath);
					readwrite("reset.css", "reset.css");
					if (check == true)
						_dte.ExecuteCommand("View.WebBrowser", "\"" + _fileName + "\"");
				}
				CloseWindow();
			}
			else
			{
				showdialog("Specify the correct path");
				return;

			}
		}


		/// <summary>
		/// Copies embedded resource rfile, looked up under the Resources namespace prefix, into the
		/// export folder as wfile; File.Create overwrites any existing file of that name.
		/// </summary>
		private void readwrite(String rfile, String wfile)
		{
			Assembly assembly = Assembly.GetExecutingAssembly();
			string myFile = "Teltarex.VsIde.AvrStudio.Debugging.TraceView.Resources." + rfile;

			string text;
			using (Stream stream = assembly.GetManifestResourceStream(myFile))
			{
				using (StreamReader reader = new StreamReader(stream))
				{
					text = reader.ReadToEnd();
				}
			}
			using (FileStream fs = File.Create(Path.Combine(path, wfile)))
			{

				Byte[] btext = new UTF8Encoding(true).GetBytes(text);
				fs.Write(btext, 0, btext.Length);

			}
		}

		private void GenerateXmlFile(XmlSerializer x, string xsltpath)
		{
			using (Xml.XmlWriter xw = Xml.XmlWriter.Create(_fileName))
			{
				// The stylesheet instruction is written before serialization so it comes before
				// the root element, letting a browser apply the XSLT by relative path.
				xw.WriteProcessingInstruction("xml-stylesheet", "type=\"text/xsl\" href=\"" + xsltpath + "\"");
				x.Serialize(xw, statisticsFiles);
			}
		}

		private void OnBrowseCommand()
		{
			FolderBrowserDialog open = new FolderBrowserDialog();
			open.Description = "Select a folder to extract to:";
			open.ShowNewFolderButton = false;
			// The folder dialog starts in the current target folder when one is known, otherwise
			// at the computer root.
			if (path != null)
			{
				open.SelectedPath = path;
			}
			else
			{
				open.RootFolder = System.Environment.SpecialFolder.MyComputer;
			}

			if (open.ShowDialog() == DialogResult.OK)
			{
				Text = path = open.SelectedPath;
			}
		}

		private void OnCheckCommand(System.Windows.Controls.CheckBox ch)
		{
			check = (bool)ch.IsChecked;
		}

		private void CloseWindow()
		{
			if (window != null)
			{
				window.Close();
			}
		}
		#endregion

		#region private_methods
		private string GetProjectPath()
		{
			var project = ProjectUtils.GetStartupProject();
			if (project != null)
			{
				return Path.GetDirectoryName(project.FullName);
			}

			return null;
		}



		#endregion
		/// <summary>
		/// Fields are not zero-padded: day 5, month 3, 14:07:09 gives 5_3_&lt;year&gt;_14_7_9.
		/// </summary>
		private string GetDateTimeStamp()
		{

			string format = "{0}_{1}_{2}_{3}_{4}_{5}";
			DateTime now = DateTime.Now;

			return string.Format(format, now.Day, now.Month, now.Year, now.Hour,now.Minute,now.Second);
		}

		private void GenerateFileName()
		{
			path = GetProjectPath();
			if (ProjectUtils.GetStartupProject() != null)
			{
				_fileName = System.IO.Path.Combine(path, "coverage_" + ProjectUtils.GetStartupProject().Name + "_"+ GetDateTimeStamp()+ "_report.xml");
			}
			else
			{
				_fileName = null;
				showdialog("Startup project is not available");
			}
		}

		private void showdialog(String s)
		{
			// Messages are dropped without notice when no dialog service is registered.
			global::ObvaFen.Services.IDialogService dialog = global::ObvaFen.Services.ATServiceProvider.DialogService;
			if (dialog != null)
				dialog.ShowDialog(null, s, global::ObvaFen.Services.ATServiceProvider.StudioInfoService.DisplayName);
		}
	}

}
