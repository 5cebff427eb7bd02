/*
 * Presents a TestProject through EnvDTE's Project interface, with enough behaviour for the pack
 * actions to add and remove items and edit toolchain options. DteProject holds the TestProject as
 * Handle, a DteItems collection rooted at its folder, and an Automation object whose
 * Configurations edit the stored toolchain settings. DteItems and DteItem follow the disk: adding
 * a folder creates the directory, while adding a file only records it. Deleting an item removes it
 * from its parent's list and from disk. Most other interface members return null or fixed values,
 * or do nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EnvDTE;
using ObvaFen.Extensibility.Toolchain;

namespace Tests.Packs
{
    /// <summary>
    /// The test project as the studio's automation model shows it: its items mirror its folder, and
    /// its configurations' toolchain options are those its toolchain reads from its settings.
    /// </summary>
    public sealed class DteProject : Project
    {
        /// <summary>
        /// Kind strings for file and folder items; a DteItem gets child items and a FolderObject
        /// only when its kind equals FolderKind.
        /// </summary>
        private const string FileKind = "{6BB5F8EE-4483-11D3-8BCF-00C04F8EC28C}";
        private const string FolderKind = "{6BB5F8EF-4483-11D3-8BCF-00C04F8EC28C}";

        internal DteProject(TestProject project)
        {
            // Items are rooted at the project folder, so a top-level item's path is the project
            // folder joined with the item's name.
            Handle = project;
            Items = new DteItems(this, project.ProjectFolder);
            Object = new Automation(project);
        }

        internal TestProject Handle { get; }
        internal DteItems Items { get; }

        /// <summary>
        /// The name always comes from the TestProject, which gives Blinky; setting it has no
        /// effect.
        /// </summary>
        public string Name { get => Handle.Name; set { } }
        /// <summary>
        /// For a project folder F this is F/Blinky.cproj; FileName and UniqueName return the same
        /// string.
        /// </summary>
        public string FullName => Path.Combine(Handle.ProjectFolder, Handle.Name + ".cproj");
        public ProjectItems ProjectItems => Items;
        /// <summary>
        /// Set once to an Automation instance; callers reach the configurations through
        /// Object.ConfigurationManager.
        /// </summary>
        public object Object { get; }
        public DTE DTE => null;

        public string FileName => FullName;
        public bool IsDirty { get => false; set { } }
        public Projects Collection => null;
        public void SaveAs(string NewFileName) { }
        public string Kind => null;
        public Properties Properties => null;
        public string UniqueName => FullName;
        public object get_Extender(string ExtenderName) => null;
        public object ExtenderNames => null;
        public string ExtenderCATID => null;
        public bool Saved { get => true; set { } }
        public ConfigurationManager ConfigurationManager => null;
        public Globals Globals => null;
        public void Save(string FileName = "") { }
        public ProjectItem ParentProjectItem => null;
        public CodeModel CodeModel => null;
        public void Delete() { }

        /// <summary>
        /// The project's automation object: each configuration's toolchain options, written back to
        /// the project's settings.
        /// </summary>
        public sealed class Automation
        {
            internal Automation(TestProject project)
            {
                ConfigurationManager = new Configurations(project);
            }

            public Configurations ConfigurationManager { get; }
        }

        public sealed class Configurations
        {
            private readonly TestProject project;

            internal Configurations(TestProject project)
            {
                this.project = project;
            }

            /// <summary>
            /// Works per configuration, Debug then Release as TestProject lists them. The stored
            /// ToolchainSettings string is parsed into options for the project's device, modify may
            /// change them, and their string form is written back to that same configuration. A
            /// missing setting reaches the parser as an empty string, since GetProperty returns
            /// that.
            /// </summary>
            public void ModifyAllConfigurations(Action<object> modify)
            {
                // A new Toolchains is made on each call; its compiler does the parsing, and the
                // options' ToString does the writing.
                var compiler = new Toolchains().GetCCompilerToolchain(project.ToolchainName, null);
                foreach (string config in project.GetConfigNames())
                {
                    var properties = new ConfigurationProperties { ToolchainOptions = compiler.CreateProjectToolchainOptions(project.GetProperty("ToolchainSettings", config), project.DeviceName) };
                    // modify receives the ConfigurationProperties typed as object; whatever
                    // ToolchainOptions holds afterwards, even a replaced object, is what gets
                    // saved.
                    modify(properties);
                    project.SetProperty("ToolchainSettings", properties.ToolchainOptions.ToString(), config);
                }
            }
        }

        public sealed class ConfigurationProperties
        {
            public ProjectToolchainOptions ToolchainOptions { get; set; }
        }

        /// <summary>
        /// Given to folder items as their Object, with the folder's full path as Url.
        /// </summary>
        public sealed class FolderObject
        {
            public string Url { get; set; }
        }

        internal sealed class DteItems : ProjectItems
        {
            private readonly List<DteItem> items = new List<DteItem>();

            public DteItems(Project project, string folder)
            {
                ContainingProject = project;
                Folder = folder;
            }

            public string Folder { get; }
            public Project ContainingProject { get; }
            public int Count => items.Count;
            /// <summary>
            /// Enumerates a copy of the list, so an item can be deleted or removed while a caller
            /// is iterating without breaking the enumerator.
            /// </summary>
            public IEnumerator GetEnumerator() => items.ToList().GetEnumerator();
            /// <summary>
            /// The index is one-based: Item(1) is the first item. The index must be a boxed int.
            /// </summary>
            public ProjectItem Item(object index) => items[(int)index - 1];
            public void Remove(DteItem item) => items.Remove(item);

            /// <summary>
            /// Creates the directory under this collection's folder and records a folder item; the
            /// item is a folder whatever kind is passed.
            /// </summary>
            public ProjectItem AddFolder(string Name, string Kind = FolderKind)
            {
                Directory.CreateDirectory(Path.Combine(Folder, Name));
                return Add(new DteItem(this, Name, FolderKind));
            }

            /// <summary>
            /// The file is in the project's folder already: it becomes an item of the project.
            /// </summary>
            public ProjectItem AddFromFile(string FileName) => Add(new DteItem(this, Path.GetFileName(FileName), FileKind));

            /// <summary>
            /// Items are kept in insertion order, and duplicates are not checked.
            /// </summary>
            private DteItem Add(DteItem item)
            {
                items.Add(item);
                return item;
            }

            public DTE DTE => null;
            public object Parent => null;
            public string Kind => null;
            public ProjectItem AddFromDirectory(string Directory) => throw new NotSupportedException();
            public ProjectItem AddFromTemplate(string FileName, string Name) => throw new NotSupportedException();
            public ProjectItem AddFromFileCopy(string FilePath) => throw new NotSupportedException();
        }

        internal sealed class DteItem : ProjectItem
        {
            private readonly DteItems parent;

            public DteItem(DteItems parent, string name, string kind)
            {
                this.parent = parent;
                Name = name;
                Kind = kind;
                // The item's full path is the parent collection's folder joined with the name, so
                // nested folder items build their paths level by level.
                Path = System.IO.Path.Combine(parent.Folder, name);
                // Only folders get a child collection and a FolderObject; for files both stay
                // null.
                if (kind == FolderKind)
                {
                    Items = new DteItems(parent.ContainingProject, Path);
                    Object = new FolderObject { Url = Path };
                }
            }

            public string Path { get; }
            public string Name { get; set; }
            public string Kind { get; }
            public object Object { get; }
            internal DteItems Items { get; }
            public ProjectItems ProjectItems => Items;
            public Project ContainingProject => parent.ContainingProject;

            /// <summary>
            /// The item leaves the project and its file or folder is deleted.
            /// </summary>
            public void Delete()
            {
                // The item leaves the list first, then the disk; a folder is deleted with all its
                // contents, and a path that is already gone is left alone.
                parent.Remove(this);
                if (File.Exists(Path)) File.Delete(Path);
                if (Directory.Exists(Path)) Directory.Delete(Path, true);
            }

            public bool IsDirty { get => false; set { } }
            public string get_FileNames(short index) => Path;
            public bool SaveAs(string NewFileName) => false;
            public short FileCount => 1;
            public ProjectItems Collection => parent;
            public Properties Properties => null;
            public DTE DTE => null;
            public bool get_IsOpen(string ViewKind = "{FFFFFFFF-FFFF-FFFF-FFFF-FFFFFFFFFFFF}") => false;
            public Window Open(string ViewKind = "{00000000-0000-0000-0000-000000000000}") => null;
            /// <summary>
            /// Unlike Delete, this only drops the item from its parent and leaves the file on disk.
            /// </summary>
            public void Remove() => parent.Remove(this);
            public void ExpandView() { }
            public object get_Extender(string ExtenderName) => null;
            public object ExtenderNames => null;
            public string ExtenderCATID => null;
            public bool Saved { get => true; set { } }
            public ConfigurationManager ConfigurationManager => null;
            public FileCodeModel FileCodeModel => null;
            public void Save(string FileName = "") { }
            public Document Document => null;
            public Project SubProject => null;
        }
    }
}
