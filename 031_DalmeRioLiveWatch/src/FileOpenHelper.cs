// Opens a source file in the editor with a range selected; the shared framework holds no such helper yet.
namespace ObvaFen.Framework
{
	using EnvDTE;
	using ObvaFen.Utilities.Shell;

	internal static class FileOpenHelper
	{
		public static void OpenFileWithSelection(string file, int startLine, int endLine, int startColumn, int endColumn)
		{
			DTE dte = ShellServices.DTE();
			if (dte == null)
			{
				return;
			}

			dte.ItemOperations.OpenFile(file);
			TextSelection selection = (TextSelection)dte.ActiveDocument.Selection;
			selection.MoveToLineAndOffset(startLine, startColumn);
			selection.MoveToLineAndOffset(endLine, endColumn, true);
		}
	}
}
