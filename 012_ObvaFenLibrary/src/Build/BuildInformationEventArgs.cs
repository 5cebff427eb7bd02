/*
 * Carries a build message whose source position (file, start and end line and column), code and
 * subcategory are kept as settable properties beside the base message, text, help keyword and
 * sender, which are raised at normal importance.
 */
using System;
using Microsoft.Build.Framework;

namespace ObvaFen.Library.Build
{
	[Serializable]
	public class BuildInformationEventArgs : BuildMessageEventArgs
	{
		public BuildInformationEventArgs(string subcategory,
			string code,
			string file,
			int lineNumber,
			int columnNumber,
			int endLineNumber,
			int endColumnNumber,
			string message,
			string helpKeyword,
			string senderName)
			: base(message, helpKeyword, senderName, MessageImportance.Normal)
		{
			this.Code = code;
			this.ColumnNumber = columnNumber;
			this.EndColumnNumber = endColumnNumber;
			this.EndLineNumber = endLineNumber;
			this.File = file;
			this.LineNumber = lineNumber;
			this.Subcategory = subcategory;
		}

		public string Code { get; set; }

		public int ColumnNumber { get; set; }

		public int EndColumnNumber { get; set; }

		public int EndLineNumber { get; set; }

		public string File { get; set; }

		public int LineNumber { get; set; }

		/// <summary>
		/// Not set by the constructor; it stays null until assigned.
		/// </summary>
		public string ProjectFile { get; set; }

		public string Subcategory { get; set; }
	}
}
