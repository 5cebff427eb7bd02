/*
 * Defines the plain data records behind the three library lists of the add-reference dialog, and
 * static routines that move data between those records and the project's toolchain library and
 * project reference objects. The load routines wrap each available library in a view model that
 * starts unchecked, then check those whose name appears among the libraries already in the
 * project. The write routines compare each entry's check state with the existing libraries by name
 * and fill caller-supplied added and removed lists with new objects built from the entry's fields.
 * Matching uses names only; paths and GUIDs play no part in it.
 */
using System.Collections.Generic;

using Teltarex.VsIde.AvrStudio.Project.Gcc.AddReference.ViewModel;
using Teltarex.VsIde.AvrStudio.Utils.Collections;

namespace Teltarex.VsIde.AvrStudio.Project.Gcc.AddReference.Model
{
	/// <summary>
	/// Holds data for a toolchain library.
	/// </summary>
	public class ToolChainLibDataSet
	{
		/// <summary>
		/// Constructors.
		/// </summary>
		public ToolChainLibDataSet()
		{
			// The parameterless constructor fills name and path with a placeholder text and leaves
			// the entry unchecked.
			this._libname = "Unknown";
			this._libpath = "Unknown";
			this._isenabled = false;
		}

		/// <summary>
		/// Constructors.
		/// </summary>
		public ToolChainLibDataSet(string Libname, string Libpath, bool Isenabled)
		{
			this._isenabled = Isenabled;
			this._libname = Libname;
			this._libpath = Libpath;
		}

		#region Properties

		/// <summary>
		/// Name of the library.
		/// </summary>
		public string LibName
		{
			get { return this._libname; }
			set { this._libname = value; }
		}
		private string _libname;

		/// <summary>
		/// Path to the library.
		/// </summary>
		public string LibPath
		{
			get { return this._libpath; }
			set { this._libpath = value; }
		}
		private string _libpath;

		/// <summary>
		/// Is the libary selected.
		/// </summary>
		public bool HasSelected
		{
			get { return this._isenabled; }
			set { this._isenabled = value; }
		}
		private bool _isenabled;

		#endregion Properties
	}

	/// <summary>
	/// Holds data for a project library.
	/// </summary>
	public class ProjectLibDataSet
	{
		/// <summary>
		/// Constructors.
		/// </summary>
		public ProjectLibDataSet()
		{
			// The GUID is left null here, and WriteProjectLibs parses LibGUID with System.Guid, so
			// an entry built this way needs LibGUID set before it is written.
			this._libname = "Unknown";
			this._libpath = "Unknown";
			this._isenabled = false;
		}

		/// <summary>
		/// Constructors.
		/// </summary>
		public ProjectLibDataSet(string Libname, string Libpath, string LibGuid, bool Isenabled)
		{
			this._isenabled = Isenabled;
			this._libname = Libname;
			this._libpath = Libpath;
			this._libguid = LibGuid;
		}


		#region Properties

		/// <summary>
		/// Name of the library.
		/// </summary>
		public string LibName
		{
			get { return this._libname; }
			set { this._libname = value; }
		}
		private string _libname;

		/// <summary>
		/// Path to the library.
		/// </summary>
		public string LibPath
		{
			get { return this._libpath; }
			set { this._libpath = value; }
		}
		private string _libpath;

		/// <summary>
		/// GUID of the library.
		/// </summary>
		public string LibGUID
		{
			get { return this._libguid; }
			set { this._libguid = value; }
		}
		private string _libguid;

		/// <summary>
		/// Is the libary selected.
		/// </summary>
		public bool HasSelected
		{
			get { return this._isenabled; }
			set { this._isenabled = value; }
		}
		private bool _isenabled;

		#endregion Properties
	}

	/// <summary>
	/// Holds data for an other library.
	/// </summary>
	public class OtherLibDataSet
	{
		#region Constructor

		/// <summary>
		/// Constructors.
		/// </summary>
		public OtherLibDataSet()
		{
			this._libname = "Unknown";
			this._libpath = "Unknown";
			this._isenabled = false;
		}

		/// <summary>
		/// Constructors.
		/// </summary>
		public OtherLibDataSet(string Libname, string Libpath, bool Isenabled)
		{
			this._isenabled = Isenabled;
			this._libname = Libname;
			this._libpath = Libpath;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Name of the library.
		/// </summary>
		public string LibName
		{
			get { return this._libname; }
			set { this._libname = value; }
		}
		private string _libname;

		/// <summary>
		/// Path to the library.
		/// </summary>
		public string LibPath
		{
			get { return this._libpath; }
			set { this._libpath = value; }
		}
		private string _libpath;

		/// <summary>
		/// Is the libary selected.
		/// </summary>
		public bool HasSelected
		{
			get { return this._isenabled; }
			set { this._isenabled = value; }
		}
		private bool _isenabled;

		#endregion Properties
	}

	/// <summary>
	/// A static class for Loading and saving data from/to the data set.
	/// </summary>
	public static class ReferenceDataSource
	{
		/// <summary>
		/// Appends to the collection without clearing it, so a second call lists each available
		/// library again. Every appended entry starts unchecked, then the nested loop checks each
		/// entry whose name equals an existing library's name. Example: available A and B with
		/// existing B gives A unchecked and B checked; an existing name absent from the available
		/// set is ignored.
		/// </summary>
		public static void LoadToolChainLibs(ref ItemCollection<ToolChainLibViewModel> toolchainlibs, IEnumerable<ToolchainLibrary> availbleLibs, IEnumerable<ToolchainLibrary> existingLibs)
		{
			foreach (ToolchainLibrary lib in availbleLibs)
			{
				toolchainlibs.Add(new ToolChainLibViewModel( new ToolChainLibDataSet(lib.LibraryName, lib.LibraryPath, false)));
			}
			// Mark libraries which are already present in the project
			foreach (ToolchainLibrary existinglib in existingLibs)
			{
				foreach (ToolChainLibViewModel toolchainlib in toolchainlibs)
				{
					// Plain string equality, so the match is ordinal and case-sensitive; with no
					// break, every entry sharing the name is checked.
					if (toolchainlib.LibName == existinglib.LibraryName)
					{
						toolchainlib.HasSelected = true;
					}
				}
			}
		}
		
		/// <summary>
		/// Works like LoadToolChainLibs over project references, but stops at the first matching
		/// entry for each existing reference, so among entries sharing a name only the first is
		/// checked.
		/// </summary>
		public static void LoadProjectLibs(ref ItemCollection<ProjectLibViewModel> projectlib, IEnumerable<ProjectReference> availbleLibs, IEnumerable<ProjectReference> existingLibs)
		{
			foreach (ProjectReference lib in availbleLibs)
			{
				projectlib.Add(new ProjectLibViewModel(new ProjectLibDataSet(lib.Name, lib.Path, lib.Guid.ToString(), false)));
			}

			// Mark libraries which are already present in the project
			foreach (ProjectReference existinglib in existingLibs)
			{
				foreach (ProjectLibViewModel projectlibsubset in projectlib)
				{
					if (projectlibsubset.LibName == existinglib.Name)
					{
						projectlibsubset.HasSelected = true;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Adds nothing, so the other-library list starts empty.
		/// </summary>
		public static void LoadOtherLibs(ref ItemCollection<OtherLibViewModel> otherlibs)
		{
			// currently no data is loaded by default
		}

		/// <summary>
		/// Sorts each entry by its check state and by whether its name is among the existing
		/// libraries: checked and new goes to addedLibs, unchecked and existing goes to
		/// removedLibs, and the other two cases add nothing. Example: existing A, with entries A
		/// unchecked and B checked, yields removed A and added B. The lists are only appended to,
		/// never cleared or reassigned.
		/// </summary>
		public static void WriteToolChainLibs(ref ItemCollection<ToolChainLibViewModel> toolchainlibs, ref List<ToolchainLibrary> addedLibs, ref List<ToolchainLibrary> removedLibs, IEnumerable<ToolchainLibrary> existingLibs)
		{
			bool add = true;
			foreach (ToolChainLibViewModel toolchainlibsubset1 in toolchainlibs)
			{
				if (toolchainlibsubset1.HasSelected)
				{
					// Reset for each checked entry before the search, so one entry's match does
					// not carry over to the next.
					add = true;
					foreach (ToolchainLibrary lib in existingLibs)
					{
						if (lib.LibraryName == toolchainlibsubset1.LibName)
						{
							add = false;
							break;
						}
					}

					if (add == true)
					{
						ToolchainLibrary library1 = new ToolchainLibrary(toolchainlibsubset1.LibName, toolchainlibsubset1.LibPath);
						addedLibs.Add(library1);
					}
				}
				else
				{
					foreach (ToolchainLibrary existinglib in existingLibs)
					{
						if (existinglib.LibraryName == toolchainlibsubset1.LibName)
						{
							// The removed object is rebuilt from the entry's name and path rather
							// than taken from existingLibs.
							ToolchainLibrary library3 = new ToolchainLibrary(toolchainlibsubset1.LibName, toolchainlibsubset1.LibPath);
							removedLibs.Add(library3);
							break;
						}
					}
				}
			}
		}
	
		/// <summary>
		/// Same three-way split as WriteToolChainLibs, producing ProjectReference objects whose
		/// GUID, name and path come from the entry.
		/// </summary>
		public static void WriteProjectLibs(ref ItemCollection<ProjectLibViewModel> projectlib, ref List<ProjectReference> addedLibs, ref List<ProjectReference> removedLibs, IEnumerable<ProjectReference> existingLibs)
		{
			bool add = true;
			foreach (ProjectLibViewModel projectlibsubset1 in projectlib)
			{
				if (projectlibsubset1.HasSelected)
				{
					add = true;
					
					foreach (ProjectReference existinglib in existingLibs)
					{
						if (existinglib.Name == projectlibsubset1.LibName)
						{
							add = false;
							break;
						}
					}
					if (add == true)
					{
						ProjectReference reference = new ProjectReference();
						// Throws a FormatException if LibGUID is not GUID text, or an
						// ArgumentNullException if it is null; entries filled by LoadProjectLibs
						// carry text from Guid.ToString.
						System.Guid guid = new System.Guid(projectlibsubset1.LibGUID);
						reference.Guid = guid;
						reference.Name = projectlibsubset1.LibName;
						reference.Path = projectlibsubset1.LibPath;
						addedLibs.Add(reference);
					}
				}
				else
				{
					foreach (ProjectReference existinglib in existingLibs)
					{
						if (existinglib.Name == projectlibsubset1.LibName)
						{
							ProjectReference reference = new ProjectReference();
							System.Guid guid = new System.Guid(projectlibsubset1.LibGUID);
							reference.Guid = guid;
							reference.Name = projectlibsubset1.LibName;
							reference.Path = projectlibsubset1.LibPath;
							removedLibs.Add(reference);
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Passes on every other-library entry, whatever its check state, as a toolchain library
		/// built from its name and path; nothing is compared with the project's existing libraries.
		/// </summary>
		public static void WriteOtherLibs(ref ItemCollection<OtherLibViewModel> otherlibs, ref List<ToolchainLibrary> assemblyReferences)
		{
			foreach (OtherLibViewModel lib in otherlibs)
			{
				assemblyReferences.Add(new ToolchainLibrary(lib.LibName, lib.LibPath));
			}
		}
	}
}
