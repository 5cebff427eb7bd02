/*
 * Finds C++ functions that are defined but have no matching declaration, by running the
 * ParseCpp.py script through IronPython. GetDefinitions gets the parsed functions from
 * GetFunctionsFromFile, which loads the script's module through GetCppParseObject, calls its
 * ParseCode and keeps only Function nodes as FunctionNode records. Signatures are compared as
 * exact strings, and the result holds one signature per line.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using IronPython.Hosting;
using Microsoft.Scripting.Hosting;
using System.Reflection;
using Microsoft.VisualStudio.Shell;
using ObvaFen.Services;
using System.Linq;

namespace ObvaFen.Project.Arduino.CppParser
{
	public class CPPFileParser
	{
		public string GetDefinitions(string code,IList<string> filterSignatures)
		{
			var functions = GetFunctionsFromFile(code);

			var allDefinitions = functions.FindAll(x => x.IsDefinition);
			var allDeclarations = functions.FindAll(x => x.IsDeclaration);

			List<string> definitionsMissingInDeclaration = new List<string>();

			foreach (var defmethod in allDefinitions)
			{
				var decl = allDeclarations.Find(x => (x.Signature == defmethod.Signature));
				if (decl == null)
				{
					definitionsMissingInDeclaration.Add( defmethod.Signature);
				}
			}

			if (filterSignatures != null)
			{
				// Except also drops repeated signatures, so duplicates remain only when no filter
				// is given.
				definitionsMissingInDeclaration = definitionsMissingInDeclaration.Except(filterSignatures).ToList();
			}

			StringBuilder builder = new StringBuilder();
			definitionsMissingInDeclaration.ForEach(x => builder.AppendLine(x));

			return builder.ToString();
		}

		List<FunctionNode> GetFunctionsFromFile(string code)
		{
			// A new Python runtime is created and the script is loaded again on every call.
			dynamic cppParse = GetCppParseObject();

			var functionlist = cppParse.ParseCode(code);

			List<FunctionNode> listoffunctions = new List<FunctionNode>();

			foreach (var f in functionlist)
			{
				// Other node kinds returned by the script are skipped; the signature text comes
				// from the node's __str__.
				if (f.get_type() == "Function")
				{
					FunctionNode method = new FunctionNode
					{
						Signature = f.__str__(),
						IsDeclaration = f.is_declaration(),
						IsDefinition = f.is_definition(),
					};

					listoffunctions.Add(method);
				}
			}

			return listoffunctions;
		}


		dynamic GetCppParseObject()
		{
			GetIronPythonLibPath();

			var pythonRuntime = Python.CreateRuntime();

			var pythonEngine = pythonRuntime.GetEngine("python");

			List<string> paths = pythonEngine.GetSearchPaths() as List<string>;

			// The script is expected in a CppParser folder beside the running assembly; adding
			// that folder to the search paths lets the script import modules stored there.
			string codeDir = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "CppParser");
			String cppParseModulleFile = Path.Combine(codeDir, "ParseCpp.py");

			paths.Add(codeDir);

			pythonEngine.SetSearchPaths(paths);

			// UseFile runs the script and returns its scope, so ParseCode is looked up dynamically
			// when it is called.
			dynamic cppParse = pythonRuntime.UseFile(cppParseModulleFile);
			return cppParse;
		}





		private string GetIronPythonLibPath()
		{

			string mypath = string.Empty;
			// Order: the service's path, which must exist or a DirectoryNotFoundException is
			// thrown; else a fixed subfolder under Program Files, then under Program Files (x86);
			// else the IRONPYTHONPATH variable, which may be null.
			IStudioInfoService obvaFenServices = ATServiceProvider.StudioInfoService;
			if (obvaFenServices != null)
			{
				var libpath = obvaFenServices.IronPythonLibPath;
				if (!Directory.Exists(libpath))
				{
					throw new DirectoryNotFoundException("cannot find pythondir" + libpath);
				}
				mypath = libpath;
				
			}
			else
			{

				string programfilesPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\Teltarex\\AVR Studio 5.0\\ironpython\\lib";
				string programfilesX86Path = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) + "\\Teltarex\\AVR Studio 5.0\\ironpython\\lib";

				if (Directory.Exists(programfilesPath))
				{
					mypath= programfilesPath;
				}
				else
					if (Directory.Exists(programfilesX86Path))
				{
					mypath = programfilesX86Path;

				}
				else
				{
					mypath = Environment.GetEnvironmentVariable("IRONPYTHONPATH");
				}
			}

			return mypath;
		}

	}





	public class FunctionNode
	{
		public string Signature { get; set; }

		public bool IsDeclaration { get; set; }

		public bool IsDefinition { get; set; }
	}
}
