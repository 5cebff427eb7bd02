using System.IO;
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Reflection;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio;
using AvrGccLanguage.PreprocessorParsing;
using Babel.ParserGenerator;
using Babel;


namespace AvrGccLanguage.PreprocessorLexing {
[System.CodeDom.Compiler.GeneratedCodeAttribute("QUT Gplex", "1.6.3.603")]
public class Scanner : AvrGccLanguage.PreprocessorParsing.ScanBase,Babel.ParserGenerator.IColorScan {
	public ScanBuff buffer;
        private static int GetMaxParseToken()
        {
            const string MaxParseTokenFieldName = "maxParseToken"; 
    
            Type tokenType = typeof(AvrGccLanguage.PreprocessorParsing.Tokens);
    
            var tokenTypeInfo = tokenType.GetField(MaxParseTokenFieldName);
    
            if (tokenTypeInfo != null)
            {
                 var value = tokenTypeInfo.GetValue(null);
                  
                 return (int)value;
             }
    
            // If there is no maxToken field then we must return an int which
            // will not match any potential tokens thus ensuring that all potential
            // tokens are returned to the user of the parser.
            return int.MaxValue;
        }



    Babel.IErrorHandler handler;

    private int scState;
    private const int maxAccept = 23;
    private const int initial = 24;
    private const int eofNum = 0;
    private const int goStart = -1;
    private const int INITIAL = 0;
    private const int COMMENT = 1;

    private int state;
    protected int chr;
    private int cNum;
    private int lNum;
    private int lineStartNum;
    private int tokPos;
    private int tokNum;
    private int tokLen;
    private int tokCol;
    private int tokLin;
    private int tokEPos;
    private int tokECol;
    private int tokELin;
    private string tokTxt;

  private static int parserMax = GetMaxParseToken();
  internal System.Func<string,int,int,bool> TypeNamePredicate {get; set;}
    
    
  private enum Result {accept, noMatch, contextFound};

  // next table
  private struct Table {
    public int min, rng, dflt;
    public sbyte[] nxt;
    
    public Table(int m, int x, int d, sbyte[] n) {min=m; rng=x; dflt=d; nxt=n;}
  };

  internal class Context {
    public int bPos, cNum, state, cChr, lNum;
  };

  // start state/s for each start condition
  private static int[] startState = { initial, 19, 0 };
  protected override int CurrentSc{
  get{ return scState;}
  set{scState = value;
  currentStart = startState[value]; }
  }
  internal void LoadYylval(){
  yylval.str = yytext;
    yylloc = new LexLocation(tokLin, tokCol, tokELin, tokECol);
	}

    private static Regex regex = new Regex("\\s*#\\s*(?<directive>\\w+)",RegexOptions.Compiled);

    public override void yyerror(string s, params object[] a)
    {
        if (handler != null)
        {
            handler.AddError(s,tokLin,tokCol,tokELin,tokECol);

        }
    }



    private int CreateToken(Tokens token)
    {
        return (int)token;
    }

    private int GetDirective(string text)
    {
        Match match = regex.Match(text);
        
        if (!match.Success)
        {
            return '#';
        }

        string directive = match.Groups["directive"].Value;

        switch(directive) {
            case "define":   
                return CreateToken(Tokens.DEFINE);
            case "ifdef":    
                return CreateToken(Tokens.IFDEF);
            case "ifndef":   
                return CreateToken(Tokens.IFNDEF);
            case "if":       
                return CreateToken(Tokens.IF);
            case "elif":     
                return CreateToken(Tokens.ELIF);
            case "else":     
                return CreateToken(Tokens.ELSE);
            case "endif":    
                return CreateToken(Tokens.ENDIF);
            case "include":  
                return CreateToken(Tokens.INCLUDE);
            case "undef":    
                return CreateToken(Tokens.UNDEF);
            case "error":    
                return CreateToken(Tokens.ERROR);
            case "line":     
                return CreateToken(Tokens.LINE);
            case "pragma":   
                return CreateToken(Tokens.PRAGMA);

            default:         
                return CreateToken(Tokens.UNKNOWN_DIRECTIVE);
        }
    }
  
  // map from input chars to equiv classes
  private static sbyte[] map0 = {
8, 8, 8, 8, 8, 8, 8, 8, 8, 5, 4, 16, 16, 0, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 5, 8, 9, 6, 8, 8, 8, 8, 8, 8, 2, 8, 8, 8, 8, 1, 15, 15, 15, 15, 15, 15, 15, 15, 15, 15, 8, 8, 7, 8, 3, 8, 8, 14, 14, 14, 14, 14, 14, 14, 14, 14, 14, 14, 13, 14, 14, 14, 14, 14, 14, 14, 14, 14, 14, 14, 14, 14, 14, 8, 10, 8, 8, 14, 8, 14, 14, 14, 14, 14, 14, 14, 14, 14, 14, 14, 14, 14, 12, 14, 14, 14, 11, 14, 14, 14, 14, 14, 14, 14, 14, };
  
  private sbyte Map(int chr) {return chr<123?map0[chr-0]:(sbyte)8;}

  static private Table[] NxS = {
  new Table(0,0,0,null), // error
new Table(4,1,-1,new sbyte[] {4}), 
new Table(1,2,-1,new sbyte[] {17,18}), 
new Table(0,0,-1,null), // 3
new Table(0,0,-1,null), // 14/25
new Table(5,2,-1,new sbyte[] {30,6}), 
new Table(0,6,16,new sbyte[] {-1,16,16,16,-1,6}), 
new Table(0,5,29,new sbyte[] {-1,29,29,-1,-1}), 
new Table(0,11,27,new sbyte[] {25,27,27,27,-1,27,27,27,27,12,28}), 
new Table(11,5,-1,new sbyte[] {9,9,9,9,9}), 
new Table(9,7,-1,new sbyte[] {25,-1,9,9,9,9,9}), 
new Table(0,0,-1,null), // 23/24
new Table(0,0,-1,null), // 23/25
new Table(4,7,25,new sbyte[] {-1,25,25,25,25,12,26}), 
new Table(0,0,-1,null), // 25/28
new Table(0,0,-1,null), // 24/27
new Table(0,6,16,new sbyte[] {-1,16,16,16,-1,-1}), 
new Table(0,5,17,new sbyte[] {-1,17,17,17,-1}), 
new Table(0,0,-1,null), // 3/30
new Table(0,5,20,new sbyte[] {-1,20,21,20,22}), 
new Table(0,5,20,new sbyte[] {-1,20,21,20,-1}), 
new Table(0,5,31,new sbyte[] {-1,maxAccept,21,31,-1}), 
new Table(0,0,-1,null), // 2/37
new Table(0,5,31,new sbyte[] {-1,31,32,31,-1}), 
new Table(4,15,3,new sbyte[] {4,5,6,7,3,8,3,9,9,10,9,3,11,1,2}), 
new Table(4,7,25,new sbyte[] {-1,25,25,25,25,12,26}), 
new Table(4,1,25,new sbyte[] {-1}), 
new Table(0,11,27,new sbyte[] {25,27,27,27,-1,27,27,27,27,14,28}), 
new Table(0,10,27,new sbyte[] {25,27,27,27,-1,27,27,27,27,13}), 
new Table(0,5,29,new sbyte[] {-1,29,29,15,-1}), 
new Table(5,2,-1,new sbyte[] {30,6}), 
new Table(0,5,31,new sbyte[] {-1,31,32,31,-1}), 
new Table(0,5,31,new sbyte[] {-1,maxAccept,32,31,-1}), 
};
  
  private int NextState(int qStat) {
      if (chr == ScanBuff.EOF){
          if (qStat > maxAccept || qStat == currentStart) return 0; else return currentStart;
      }
      int tmp;
      int rslt = Map(chr) - NxS[qStat].min;
      if (rslt<0) rslt+=17;
      if ((uint)rslt >= (uint)NxS[qStat].rng) tmp = NxS[qStat].dflt; else tmp = NxS[qStat].nxt[rslt];
      if (tmp != goStart) return tmp;
      return currentStart;
  }

  private int NextState() {
      if (chr == ScanBuff.EOF){
          if (state > maxAccept || state == currentStart) return 0; else return currentStart;
      }
      int tmp;
      int rslt = Map(chr) - NxS[state].min;
      if (rslt<0) rslt+=17;
      if ((uint)rslt >= (uint)NxS[state].rng) tmp = NxS[state].dflt; else tmp = NxS[state].nxt[rslt];
      if (tmp != goStart) return tmp;
      return currentStart;
  }

  private int currentStart = startState[0];
  
  public Scanner(Stream file) {
      buffer = TextBuff.NewTextBuff(file);
      cNum = -1; chr = '\n'; GetChr();
  }

public Scanner() {

}

  protected virtual void GetChr(){
      if (chr == '\n') {lineStartNum = cNum+1; lNum++;}
      chr = buffer.Read();  cNum++;
  }
  private void MarkToken(){
      tokPos = buffer.ReadPos;
      tokNum = cNum;
      tokLin = lNum;
      tokCol = cNum - lineStartNum; // tokCol reflects actual char position

  }

  private void MarkEnd(){
      tokTxt = null;
      tokLen = cNum - tokNum;
      tokEPos = buffer.ReadPos;
      tokELin = lNum;
      tokECol = cNum - lineStartNum; // tokECol reflects actual char position
  }

    private string fileName;

    public void SetSource(string source, int offset)
    {
        buffer = new StringBuff(source);
        buffer.Pos = offset;

        cNum = offset - 1;
        chr = '\n';
        GetChr();
    }


	    public void SetSource(string source, string fileName)
	    {
	        this.fileName = fileName;
	        SetSource(source, 0);
	    }

    public int GetNext(ref int state, out int start, out int end)
    {
	    EolState = state;
        int ret = (int)Scan();
	    state  = EolState;
	    start = tokPos;
	    end = tokEPos-1;
	    return ret;
	}

    public override int yylex(){
	    int c = (int)Scan();
	    while(c >= parserMax)
	    {
	        c = (int)Scan();
        }
        
        return (int)c;
	}

  private int yyleng {get { return tokLen; }}
  private int yypos {get { return tokPos; }}
  private int yyline {get { return tokLin; }}
  private int yycol {get { return tokCol; }}
  public virtual string yytext {
      get {
          if (tokTxt == null) tokTxt = buffer.GetString(tokPos,tokEPos);
          return tokTxt;
      }
  }

  private void yyless(int n) {
      buffer.Pos = tokPos; cNum = tokNum;
      for (int i = 0; i <=n; i++) GetChr();
      MarkEnd();
  }
  
  public Babel.IErrorHandler Handler{get{return handler;}set{handler=value;}}

   internal int YY_START {
          get {
              return CurrentSc;
          }
          set {
              CurrentSc = value;
          }
      }

    
      private Tokens Scan() 
      {
       bool noMatch;           
        int next;
    try{
    for (;;) {
      noMatch = false;
      state = currentStart;
      while (NextState() == state) GetChr();
      MarkToken();
      while ((next = NextState()) != currentStart) {
        if (noMatch && next > maxAccept){
            Context ctx = new Context();
            Result tmp = Recurse2(ctx,next);
          if (tmp!= Result.noMatch) break;
          RestoreStateAndPos(ctx);
          break;
        }
        state = next;
        GetChr();
        if (state <= maxAccept) noMatch = true;
      }
      if (state > maxAccept) {state=currentStart; continue;}
      MarkEnd();

      switch(state) {
      case 0:
       return Tokens.EOF;
      case 1:
       return (Tokens)Tokens.NEWLINE;
      case 2:
      case 3:
      case 7:
      case 8:
       { yyerror("illegal char");return Tokens.LEX_ERROR; } 
      case 4:
       return (Tokens)Tokens.NEWLINE;
      case 5:
      case 11:
       return (Tokens)Tokens.LEX_WHITE;
      case 6:
      case 16:
       return (Tokens)GetDirective(yytext);
      case 9:
      case 10:
       return (Tokens)Tokens.IDENTIFIER;
      case 12:
       return (Tokens)Tokens.STRING_LITERAL;
      case 13:
      case 14:
       return (Tokens)Tokens.HEADERNAME;
      case 15:
       return (Tokens)Tokens.HEADERNAME;
      case 17:
       return Tokens.LEX_COMMENT;
      case 18:
       { BEGIN(1);return ConsumeBlockComment();}
      case 19:
      case 20:
      case 21:
      case 22:
       return Tokens.LEX_COMMENT;
      case 23:
       { BEGIN(0); return Tokens.LEX_COMMENT;}
      }
      }
    }finally{LoadYylval();}}
    
  private Result Recurse2(Context ctx, int next) {
      SaveStateAndPos(ctx);
      state = next;
      if (state == 0){return Result.accept;}
      GetChr();
      bool noMatch=false;
      while ((next = NextState()) != currentStart) {
        if (noMatch && next > maxAccept){
          SaveStateAndPos(ctx);
        }
        state = next;
        if (state == 0){return Result.accept;}
        GetChr();
        noMatch = state <= maxAccept;
      }
      return noMatch? Result.accept : Result.noMatch;
  }

    private void SaveStateAndPos(Context ctx)
    {
          ctx.bPos = buffer.Pos;  ctx.cNum = cNum; ctx.state = state;
          ctx.cChr = chr; ctx.lNum = lNum;
        }
                


    private void RestoreStateAndPos(Context ctx)
    {
          buffer.Pos = ctx.bPos;  cNum = ctx.cNum; state = ctx.state;
          chr = ctx.cChr; lNum = ctx.lNum;
        }
                
    private void RestorePos(Context ctx)
    {
           buffer.Pos =ctx.bPos; cNum = ctx.cNum;
     }

    internal void BEGIN(int next){ CurrentSc = next;}

    internal void ECHO(){ Console.Out.Write(yytext); }

    /// <summary>
    /// Consumes the rest of a block comment, which may continue
    /// beyond the current line.
    /// </summary>
    private Tokens ConsumeBlockComment()
    {
        int c = chr;

        while (true)
        {
            GetChr();

            if (chr == ScanBuff.EOF)
            {
                MarkEnd();
                return Tokens.LEX_COMMENT;
            }           
            
            if (c == '*' && chr == '/')
            {
                GetChr();
                MarkEnd();
                
                // Back the language service to regular parsing
                BEGIN(0);
                return Tokens.LEX_COMMENT;
            }

            c = chr;
        }
    }
    
    public sealed class StringBuff : ScanBuff {
        string str;
        int bPos, sLen;
        public StringBuff(string str){this.str = str; sLen = str.Length;}
        public override int Read() {if (bPos < sLen) return (int)str[bPos++];
                                    else if (bPos == sLen){bPos++; return 10;} // last char == 10
                                    else return -1;}
        public override int ReadPos { get{return bPos-1;} }
        public override int Peek() {if (bPos < sLen) return str[bPos];
                                        return 10;}
        public override string GetString(int beg, int end){
            if(end>sLen)end = sLen;
            if(end<=beg) return "";
            return str.Substring(beg,end-beg); }
        public override int Pos {get {return bPos;} set{bPos = value;}}
    }

    public sealed class StreamBuff : ScanBuff {
        System.IO.BufferedStream bStrm;
        public StreamBuff(Stream str){bStrm = new System.IO.BufferedStream(str);}
        public override int Read() {return bStrm.ReadByte();}
        public override int ReadPos { get{return (int)bStrm.Position - delta;} }
        private int delta = 1; //delta for notePos, used for utf-8 or any other char stream...
        public override int Peek() {int c = bStrm.ReadByte();
                                        bStrm.Seek(-delta,SeekOrigin.Current);
                                        return c;} // seek back to where you came from
        public override string GetString(int beg, int end){
            if(end-beg<=0) return "";
            long back = bStrm.Position;
            char[] str = new char[end-beg];
            bStrm.Position = beg;
            for(int i = 0; i< end-beg; i++) str[i] = (char)bStrm.ReadByte();
            bStrm.Position = back;
            return new string(str);}
        public override int Pos {get {return (int)bStrm.Position;} set{bStrm.Position = value;}}
    }

    public class TextBuff: ScanBuff {
        protected System.IO.BufferedStream bStrm;
        protected int delta = 1; //delta for notePos, used for utf-8 or any other char stream...

        // determine UTF-8 and UTF-16 encoding
        // 0xFE 0xFF? -- UTF-16 big-endian
        // 0xFF 0xFE? -- UTF-16 little-endian
        // 0xEF 0xBB 0xBF? -- UTF-8
        public static TextBuff NewTextBuff(Stream strm){
            // read first two bytes to determine encoding
            TextBuff tb = null;
            int o1 = strm.ReadByte();
            int o2 = strm.ReadByte();
            if (o1 == 0xFE && o2 == 0xFF){
                tb = new BigEndTextBuff(strm);
            } else if (o1 == 0xFF && o2 == 0xFE){
                tb = new LittleEndTextBuff(strm);
            } else {
                int o3 = strm.ReadByte();
                if (o1 == 0xEF && o2 == 0xBB && o3 == 0xBF){
                    tb = new TextBuff(strm);
                } else {
                    // seek back to position 0
                    strm.Seek(0, SeekOrigin.Begin);
                    tb = new TextBuff(strm);
                }
            }
            return tb;
        }
        
        protected TextBuff(Stream str) {
            bStrm = new System.IO.BufferedStream(str);
        }

        private Exception BadUTF8()
        {
            return new Exception(String.Format("BadUTF8 Character"));
        }

        public override int Read() {
            int c = bStrm.ReadByte();
            if (c < 0x7F) {delta = (c == -1) ? 0 : 1; return c;}
            
            int n, tmp;
            if ((c & 0xE0) == 0xC0) {
                delta = 2;
                n = bStrm.ReadByte();
                if ((n & 0xC0) == 0x80)
                return ((c & 0x1F) << 6) + (n & 0x3F); else throw BadUTF8();
            }
            if ((c & 0xF0) == 0xE0) {
                delta = 3;
                n = bStrm.ReadByte();tmp = bStrm.ReadByte();
                if ((n & tmp & 0xC0) == 0x80)
                return ((c & 0x0F) << 12) + ((n & 0x3F) << 6) + (tmp & 0x3F); else throw BadUTF8();
            }
            throw BadUTF8();
        }

        public sealed override int ReadPos { get{return (int)bStrm.Position - delta;} }
        public sealed override int Peek() {int c = Read();
                                        bStrm.Seek(-delta,SeekOrigin.Current);
                                        return c;} // seek back to where you came from

        public sealed override string GetString(int beg, int end) {
            if(end-beg<=0) return "";
            int j;
            long back = bStrm.Position;
            char[] str = new char[end-beg];
            bStrm.Position = beg;
            j = 0;
            while (bStrm.Position < end){str[j] = (char)Read(); j++;}
            bStrm.Position = back;
            return new string(str,0,j);}
        public sealed override int Pos {get {return (int)bStrm.Position;} set{bStrm.Position = value;}}
    }

    public sealed class BigEndTextBuff : TextBuff {
        internal BigEndTextBuff(Stream str) : base(str) {}

        public override int Read() {
            int c1 = bStrm.ReadByte();
            int c2 = bStrm.ReadByte();
            if (c1 < 0 || c2 < 0) {delta = 0; return ScanBuff.EOF;}
            delta = 2;
            return (c1<<8) + c2;
        }
    }

    public sealed class LittleEndTextBuff : TextBuff {
        internal LittleEndTextBuff(Stream str) : base(str) {}
        public override int Read() {
            int c2 = bStrm.ReadByte();
            int c1 = bStrm.ReadByte();
            if (c1 < 0 || c2 < 0) {delta = 0; return ScanBuff.EOF;}
            delta = 2;
            return (c1<<8) + c2;
        }
    }
  }
}
