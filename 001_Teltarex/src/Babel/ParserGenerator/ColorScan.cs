/*
 * A scanner interface for colouring, where callers carry the scan state between GetNext calls.
 */
namespace Babel.ParserGenerator
{
	public interface IColorScan
	{
		void SetSource(string source, int offset );
		int GetNext(ref int state, out int start, out int end);
	}
	
	public interface IMerge< YYLTYPE >
	{
		YYLTYPE Merge(YYLTYPE last);
	}
}
