/*
 * Gives editor features a view of one source buffer: tab and indent settings, plus text reads and
 * edits addressed by line index and column.
 */
using Teltarex.AvrGCCLanguage;
using Microsoft.VisualStudio.Package;

namespace Teltarex.VsIde.AvrStudio.LanguageServices.AvrGCCLanguage {
	public interface IAvrGccSource {
		bool UseTabs { get; }

		int TabSize { get; }

		int IndentSize { get; }

		IndentingStyle IndentStyle {
			get;
		}

		string GetLine(int index);

		int ScanToNonWhitespaceChar(int line);

		void SetText(int line, int endColumn, string newText);

		string GetTextUptoPosition(int line, int col);

		string GetText(int Line);

		int GetLineTextLength(int Line);

		void DetentOneLevel(int line, string text);
	}
}
