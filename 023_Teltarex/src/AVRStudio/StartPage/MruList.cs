/*
 * Exposes the shell's internal recent-projects list to callers by reflection. MruList checks each
 * path and hands it to VsInternalMruListManager. The manager looks up the internal types and
 * members by name once, when the class is first used. It fetches the list instance on the UI
 * thread when constructed, then queues each add or remove to run later on that thread. Any failure
 * there is logged as a warning rather than thrown back to the caller.
 */
using Teltarex.AVRStudio.StartPage;
using ObvaFen.Internal;
using ObvaFen.Services;
using Microsoft.VisualStudio.PlatformUI;
using Microsoft.VisualStudio.Shell;
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Reflection;

namespace Teltarex.AVRStudio.StartPage
{
    class VsInternalMruListManager
    {
        /// <summary>
        /// The item type inside the name is assembly-qualified, so the closed generic can be
        /// resolved from the assembly that defines ObservableCollection.
        /// </summary>
        private const string InternalCollectionType = @"System.Collections.ObjectModel.ObservableCollection`1[[Microsoft.VisualStudio.PlatformUI.ProjectMruItem, Microsoft.VisualStudio.Shell.UI.Internal]]";

        private static readonly Type MRUListType =
            typeof(StartPageDataSource).Assembly.GetType(
                @"Microsoft.VisualStudio.PlatformUI.MruList`1[[Microsoft.VisualStudio.PlatformUI.ProjectMruItem]]");

        private static readonly MethodInfo AddItemMethodInfo =
            MRUListType.GetMethod("AddItem", new Type[] { typeof(string) });

        private static readonly MethodInfo RemoveItemMethodInfo =
            MRUListType.GetMethod("RemoveItemAt", new Type[] { typeof(int) });

        private static readonly FieldInfo InternalCollectionFiledInfo =
          MRUListType.GetField("internalCollection", BindingFlags.NonPublic | BindingFlags.Instance);

        private static readonly Type ProjectMruType =
            typeof(StartPageDataSource).Assembly.GetType("Microsoft.VisualStudio.PlatformUI.ProjectMruItem");

        /// <summary>
        /// BitVector32 is used only to reach the System assembly that holds ObservableCollection;
        /// IndexOf is bound to the item type so the reflective call matches by that type.
        /// </summary>
        private static readonly MethodInfo IndexOfMethodInfo =
            typeof(BitVector32).Assembly.GetType(InternalCollectionType).GetMethod("IndexOf", new[] { ProjectMruType });

        private static readonly MethodInfo CreateMethodInfo =
          ProjectMruType.GetMethod("Create", BindingFlags.NonPublic | BindingFlags.Static, null, new[] { typeof(String) }, null);

        private object _mruListObject;

        public VsInternalMruListManager()
        {
            // The list object is fetched once; if retrieval fails it stays null and every later
            // update fails inside its try and is only logged.
            _mruListObject = GetMruListObject();
        }

        private object GetMruListObject()
        {
            // The getter is wrapped in a lambda so it runs, and any exception from it is caught,
            // inside the UI-thread invocation.
            return SafeRetrieveMruList(() => MruList<ProjectMruItem>.Instance);
        }

        public void Add(string fileNameWithPath)
        {
            SafeUpdateMruListAsync(() => AddInternal(fileNameWithPath));
        }

        public void Remove(string fileNameWithPath)
        {
            SafeUpdateMruListAsync(() => RemoveInternal(fileNameWithPath));
        }

        private void AddInternal(string fileNameWithPath)
        {
            AddItemMethodInfo.Invoke(_mruListObject, new string[] { fileNameWithPath });
        }

        /// <summary>
        /// The list removes only by position, so the path is turned into an item through the
        /// internal static Create method and then looked up with IndexOf.
        /// </summary>
        private void RemoveInternal(string fileNameWithPath)
        {
            // This is messy, because we can only remove items deterministically identified by their index.
            object projectFileNameInstance = CreateMethodInfo.Invoke(null, new object[] { fileNameWithPath });
            IList internalCollection = (IList)InternalCollectionFiledInfo.GetValue(_mruListObject);
            int targetIndex = (int)IndexOfMethodInfo.Invoke(internalCollection, new object[] { projectFileNameInstance });

            // A path not in the list gives -1; the resulting exception is caught by the async
            // wrapper and logged, so Remove never reports it to its caller.
            if (targetIndex < 0)
            {
                throw new ArgumentException("fileNameWithPath");
            }

            RemoveItemMethodInfo.Invoke(_mruListObject, new object[] { targetIndex });
        }

        private void SafeUpdateMruListAsync(Action updateAction)
        {
            // BeginInvoke returns at once, so Add and Remove return before the list has changed,
            // and the update runs later on the UI thread.
            ThreadHelper.Generic.BeginInvoke(() =>
            {
                try
                {
                    updateAction();
                }
                catch
                {
                    Logger.LogWarning(1100, "Could not update recent projects list.");
                }
            });
        }

        private object SafeRetrieveMruList(Func<object> strategyToGetMruList)
        {
            object mruList = null;
            // Invoke is synchronous here, so mruList is already set, or still null after a
            // failure, when the return below runs.
            ThreadHelper.Generic.Invoke(() =>
            {
                try
                {
                    mruList = strategyToGetMruList();
                }
                catch
                {
                    Logger.LogWarning(1100, "Could not retrieve recent projects list.");
                }
            });

            return mruList;
        }
    }
    /// <summary>
    /// Rejects blank paths at once with ArgumentException, while all later failures are only
    /// logged.
    /// </summary>
    class MruList : SStartPageMRUList, IStartPageMRUList
    {
        VsInternalMruListManager _vsInternalMruListManager;

        public MruList()
        {
            // Building the manager fetches the shell list straight away, so creating MruList
            // blocks until the UI thread has run that fetch.
            _vsInternalMruListManager = new VsInternalMruListManager();
        }

        /// <summary>
        /// Adds an item to the MRU list. In case item already exists the MRU list then,
        /// it will be moved to first position. In case, item is not present then new 
        /// item will be added at front.
        /// </summary>
        /// <param name="fullPathToFile">Full path of the project file</param>
        /// <exception cref="System.ArgumentException">when <paramref name="fullPathToFile" /> is <c>NULL</c> or
        /// empty string or consists only of white-space characters</exception>
        public void Add(string fullPathToFile)
        {
            if (String.IsNullOrWhiteSpace(fullPathToFile))
            {
                throw new ArgumentException("Full path to Solution/Project file cannot be null", "fullPathToFile");
            }

            _vsInternalMruListManager.Add(fullPathToFile);
        }

        /// <summary>
        /// Removes the item from MRU list.
        /// </summary>
        /// <param name="fullPathToFile">Full path of the project file</param>
        /// <exception cref="System.ArgumentException">when <paramref name="fullPathToFile" /> is <c>NULL</c> or
        /// empty string or consists only of white-space characters</exception>
        public void Remove(string fullPathToFile)
        {
            if (String.IsNullOrWhiteSpace(fullPathToFile))
            {
                throw new ArgumentException("Full path to Solution/Project file cannot be null", "fullPathToFile");
            }

            _vsInternalMruListManager.Remove(fullPathToFile);
        }
    }
}
