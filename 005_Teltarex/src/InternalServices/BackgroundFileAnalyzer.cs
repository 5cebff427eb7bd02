/*
 * Runs per-file callbacks one at a time on a single background thread. Queue adds a path and its
 * callback to a shared list and signals an AutoResetEvent. The thread started by Initialize wakes
 * on that signal and drains the list one item per pass, running the callback as a Task and waiting
 * for it before taking the next. Every access to the list goes through syncLock, so Cancel and
 * CancelRange can drop pending entries from any thread. An item already taken off the list runs to
 * completion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.VisualStudio.Shell;
namespace Teltarex.VsIde.AvrStudio.LanguageServices.Packages.InternalServices
{
    public static class BackgroundFileAnalyzer
    {
        private class Item
        {
            public string FilePath { get; set; }
            public Action Action { get; set; }
        }

        static List<Item> backgroundQueue = new List<Item>();
        static object syncLock = new object();
        /// <summary>
        /// Resets itself after releasing one wait. A Set made before Initialize stays signalled, so
        /// items queued early are picked up once the thread starts.
        /// </summary>
        static AutoResetEvent itemQueued = new AutoResetEvent(false);
        static Thread backgroundThread;

        public static void Initialize()
        {
            backgroundThread = new Thread(ProcessItemsInQueue);
            backgroundThread.IsBackground = true;
            backgroundThread.Start();
        }

        public static void Queue(string filePath, Action callback)
        {
            lock (syncLock)
            {
                // Only pending items are checked, so a file whose callback is already running can
                // be queued again. If the path is still waiting, it keeps its first callback and
                // the new one is dropped.
                if (FileAlreadyQueued(filePath)) return;

                backgroundQueue.Add(new Item { FilePath = filePath, Action = callback });
                itemQueued.Set();
            }
        }

        public static void CancelRange(IEnumerable<string> filePaths)
        {
            lock (syncLock)
            {
                foreach (var filePath in filePaths)
                {
                    Cancel(filePath);
                }
            }
        }

        public static void Cancel(string filePath)
        {
            lock (syncLock)
            {
                backgroundQueue.RemoveAll(item => item.FilePath == filePath);
            }
        }

        private static void ProcessItemsInQueue()
        {
            while (true)
            {
                itemQueued.WaitOne();

                Item[] nextBatch = null;
                while ((nextBatch = GetNext(1)) != null)
                {
                    var tasks = new List<Task>();

                    foreach (var item in nextBatch)
                    {
                        tasks.Add(
                            Task.Factory.StartNew(item.Action)
                        );
                    }

                    try
                    {
                        Task.WaitAll(tasks.ToArray());
                    }
                    catch (AggregateException)
                    {
                        // A failing callback must not stop the worker from handling later items.
                    }
                }
            }
        }

        private static Item[] GetNext(int itemCount)
        {
            lock (syncLock)
            {
                if (!backgroundQueue.Any()) return null;

                var result = backgroundQueue.Take(itemCount).ToArray();
                backgroundQueue.RemoveRange(0, result.Count());
                
                return result;
            }
        }

        private static bool FileAlreadyQueued(string filePath)
        {
            return backgroundQueue.Any(item => item.FilePath == filePath);
        }   
    }
}
