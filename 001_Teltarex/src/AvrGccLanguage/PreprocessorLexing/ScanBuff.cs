/*
 * Abstract character source for the scanner, with one-character lookahead, settable position and
 * substring retrieval; EOF marks the end.
 */
namespace AvrGccLanguage.PreprocessorLexing
{
public abstract class ScanBuff {
    public const int EOF = -1;
  public abstract int Read();
  public abstract int Peek();
  public abstract int ReadPos { get; }
  public abstract string GetString(int b, int e);
  public abstract int Pos { get; set;  }
}
}
