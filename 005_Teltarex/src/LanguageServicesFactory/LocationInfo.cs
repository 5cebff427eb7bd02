/*
 * A span of source text in a named file, with a point-inside test.
 */
using System.IO;
namespace LanguageServicesFactory
{
    public class LocationInfo
    {
        public int StartLine { get; set; }
        public int EndLine { get; set; }
        public int StartColumn { get; set; }
        public int EndColumn { get; set; }
        public string FileName { get; set; }

        public LocationInfo()
        {
        }

        /// <summary>
        /// The arguments run start line, start column, end line, end column, in that order.
        /// </summary>
        public LocationInfo( int sl, int sc, int el, int ec) : base()
        {
            this.StartLine = sl;
            this.StartColumn = sc;
            this.EndLine = el;
            this.EndColumn = ec;
        }

        public bool Contains( string filePath, int line, int col)
        {
            
            // Both paths go through Path.GetFullPath, so relative and absolute paths to one file
            // match. A null or empty name matches only another null or empty name, and the
            // comparison is case-sensitive.
            var fullPath = string.IsNullOrEmpty(FileName) ? "" : Path.GetFullPath(FileName);
            var curFullPath = string.IsNullOrEmpty(filePath) ? "" : Path.GetFullPath(filePath);

            if( fullPath != curFullPath)
            {
                return false;
            }
            if( line < this.StartLine || line > this.EndLine)
            {
                return false;
            }
            // Lines between the first and last match at any column, and columns on the edge lines
            // are inclusive. For a span from 3:5 to 6:2, the points 4:0 and 6:2 are inside, while
            // 3:4 and 6:3 are not.
            if( line != this.StartLine && line != this.EndLine)
            {
                return true;
            }
            if( line == this.StartLine && line == this.EndLine)
            {
                return col >= this.StartColumn && col <= this.EndColumn;
            }
            if( line == this.StartLine)
            {
                return col >= this.StartColumn;
            }
            return col <= this.EndColumn;
        }

        public override string ToString()
        {
            return string.Format("{0}({1}:{2} - {3}:{4})",  FileName ?? "", StartLine.ToString(), StartColumn.ToString(), EndLine.ToString(), EndColumn.ToString());
        }
    }
}
