/*
 * Parameter and Method describe a signature, with Method holding its Parameter list; IErrorHandler
 * takes messages with position, length and severity and exposes error and warning counts.
 */
namespace Babel
{
	using System;
	using System.Collections.Generic;

	public struct Parameter {
		public string Name;
		public string Display;
		public string Description;
	}
	
	public struct Method {
		public string Name;
		public string Description;
		public string Type;
		public IList< Parameter > Parameters;
	}
	
	public interface IErrorHandler
	{	
		int	ErrNum			{ get; }
		int	WrnNum			{ get; }

		void AddError(String msg, int lin, int col, int len, int severity);
	}
}
