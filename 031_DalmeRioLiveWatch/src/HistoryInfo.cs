/*
 * One row of the history grid: the traced name, source file name and full path, line,
 * program-counter address, formatted value and time-offset text, all set by the constructor.
 */
namespace DalmeRio.LiveWatch
{
	using System.Windows;

	public class HistoryInfo : DependencyObject
	{
		public HistoryInfo(string name, string file, int line, string value, ulong address, string path, string milliseconds)
		{
			this.Name = name;
			this.FileName = file;
			this.Line = line;
			this.Address = address;
			this.Value = value;
			this.Path = path;
			this.Millisecs = milliseconds;
		}

		public string Name { get; set; }
		public string FileName { get; set; }
		public string Path { get; set; }
		public int Line { get; set; }
		public ulong Address { get; set; }
		public string Value { get; set; }
		public string Millisecs { get; set; }
	}
}
