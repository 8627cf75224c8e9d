using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Renrerio.AppLib.SLReporter.Interfaces;
using Renrerio.AppLib.SysCoreLib.Interfaces;
using Renrerio.ClassLibrary.SLDataStore;
using Renrerio.ClassLibrary.SLPacketLib;
using Renrerio.ClassLibrary.SysCoreLib;
using Renrerio.ClassLibrary.SysCoreLib.Interfaces;
using NLog;

namespace Renrerio.AppLib.SLReporter
{
    /// <summary>
    /// Keeps the pending and history tree nodes in step with study files. Tree changes go through
    /// the dispatcher so they run on the UI thread.
    /// </summary>
    public class TestManagerPageViewModel : ITestManagerPageViewModel
    {
        /// <summary>
        /// Holds an instance of the safe <see cref="Logger"/> log writer object.
        /// </summary>
        private readonly Logger safeLogger;

        /// <summary>
        /// Holds an instance of the unsafe <see cref="Logger"/> log writer object.
        /// </summary>
        private readonly Logger unsafeLogger;

        /// <summary>
        /// The study service.
        /// </summary>
        private readonly IStudyService studyService;

        /// <summary>
        /// The dispatcher.
        /// </summary>
        private readonly IDispatcher applicationDispatcher;

        /// <summary>
        /// For interacting with files.
        /// </summary>
        private readonly IFileHelper fileHelper;

        /// <summary>
        /// For interacting with files.
        /// </summary>
        private readonly IFileWrapper fileWrapper;

        /// <summary>
        /// Initializes a new instance of the <see cref="TestManagerPageViewModel"/> class.
        /// </summary>
        /// <param name="studyService">The study service.</param>
        /// <param name="applicationDispatcher">Used to invoke things on the UI thread.</param>
        /// <param name="fileHelper">For interacting with files.</param>
        /// <param name="fileWrapper">Wrapper for file access functions.</param>
        public TestManagerPageViewModel(IStudyService studyService, IDispatcher applicationDispatcher, IFileHelper fileHelper, IFileWrapper fileWrapper)
        {
            // Instantiate the safe and unsafe log writer objects
            safeLogger = LogHelper.GetLogger("SafeLogger");
            // The unsafe logger gets file names as they are; the safe logger gets the output of
            // LogHelper.EncryptFileName.
            unsafeLogger = LogHelper.GetLogger("UnsafeLogger");

            this.studyService = studyService;
            this.applicationDispatcher = applicationDispatcher;
            this.fileHelper = fileHelper;
            this.fileWrapper = fileWrapper;
        }

        /// <inheritdoc />
        public void SearchPendingItems(SearchData item, ActionEventType eventType, TreeViewItem pendingItems)
        {
            // Invoke waits, so the tree has already changed when this returns. Modified inserts a
            // new node just like New and does not remove an earlier node for the same study. Other
            // event types are ignored.
            applicationDispatcher.Invoke(() =>
            {
                switch (eventType)
                {
                    case ActionEventType.ItemAdded:
                    case ActionEventType.ItemInserted:
                        //Add method
                        InsertItem(item, pendingItems);
                        break;
                    case ActionEventType.ItemRemoved:
                        RemoveItem(item, pendingItems);
                        break;

                }
            });
        }


        /// <summary>
        /// Updates the SourceFile member of the Tag property of the specified treeItem.
        /// </summary>
        /// <param name="newFilePath">The file path to replace with the value in the Tag property.</param>
        /// <param name="treeItem">The item whose tag member will be updated.</param>
        private void UpdateStudyPath(string newFilePath, TreeViewItem treeItem)
        {
            // Tags of any other type are left unchanged.
            if (treeItem.Tag is SearchData)
            {
                var tag = (SearchData)treeItem.Tag;
                tag.SourceFile = newFilePath;
                treeItem.Tag = tag;
            }
        }

        /// <summary>
        /// Insert new item in the pending list
        /// </summary>
        /// <param name="item">Item to insert</param>
        /// <param name="pendingItems">Treeview of pending items</param>
        private void InsertItem(SearchData item, TreeViewItem pendingItems)
        {
            var newItem = new TreeViewItem
            {
                Header = studyService.GetTreeItemHeader(item, false),
                Tag = item,
                FontWeight = System.Windows.FontWeights.Normal
            };
            // New studies go to the top and are selected. With a null pendingItems the node is
            // still built and selected but belongs to no tree.
            pendingItems?.Items.Insert(0, newItem);
            newItem.IsSelected = true;
        }

        /// <summary>
        /// Remove item from the list
        /// </summary>
        /// <param name="item">Item to remove</param>
        /// <param name="pendingItems">Treeview of pending items</param>
        private void RemoveItem(SearchData item, TreeViewItem pendingItems)
        {
            if (pendingItems == null)
            {
                return;
            }

            foreach (TreeViewItem tree in pendingItems.Items)
            {
                // Tags are compared by reference, so only this exact SearchData instance is
                // removed, not an equal copy. The break also stops the enumeration right after the
                // collection is changed.
                if (tree.Tag != null && tree.Tag is SearchData && tree.Tag == item)
                {
                    pendingItems.Items.Remove(tree);
                    break;
                }
            }
        }

        /// <summary>
        /// Task for updating nav tree
        /// </summary>
        /// <param name="newFileName">NewFileName</param>
        /// <param name="selectedFileName">Source file to update</param>
        /// <param name="pendingItems">List of treeview items</param>
        /// <param name="historyItems">List of historyItems from treeview</param>
        public void UpdateNavigationTree(string newFileName, string selectedFileName, TreeViewItem pendingItems, TreeViewItem historyItems)
        {
            // The list holds the pending nodes plus the studies one level below each history node.
            // History nodes themselves are never matched.
            List<TreeViewItem> treeItems = pendingItems?.Items.OfType<TreeViewItem>().ToList() ?? new List<TreeViewItem>();
            foreach (TreeViewItem tree in historyItems?.Items.Cast<TreeViewItem>() ?? Enumerable.Empty<TreeViewItem>())
            {
                // If the history item has children (studies) then add them to the list of items to be checked
                treeItems.AddRange(tree.Items.OfType<TreeViewItem>().ToList());
            }

            applicationDispatcher.Invoke(() =>
            {
                foreach (TreeViewItem tree in treeItems)
                {
                    // Every tagged node is cast to SearchData. The match is an exact,
                    // case-sensitive path compare, and every matching node is updated, not just
                    // the first.
                    if (tree.Tag != null && ((SearchData)tree.Tag).SourceFile == selectedFileName)
                    {
                        UpdateStudyPath(newFileName, tree);
                    }
                }
            });

            // Holds the calling thread a further 50 ms after the tree update has finished.
            Thread.Sleep(50);
        }

        /// <inheritdoc />
        public void GenerateNewPath(MemoryMap map, string selectedFilePath,
            string newFilePath, string newFileName, bool isOld, bool isMerged = false)
        {
            if (map == null)
            {
                throw new System.ArgumentNullException(nameof(map));
            }

            // The file is moved only when it exists and the target differs ignoring case, so a
            // path that differs only in letter case is not moved.
            if (fileHelper.DoesFileExist(selectedFilePath) && !selectedFilePath.Equals(newFilePath, System.StringComparison.OrdinalIgnoreCase))
            {
                fileWrapper.Move(selectedFilePath, newFilePath);
            }

            // Old studies that were not merged, and merged studies, are saved again at the new
            // path; all others are only moved. When both flags are set, the merged branch runs.
            if (isOld && !isMerged)
            {
                // The save runs after the move, so the file at newFilePath ends up with the map's
                // contents.
                map.Save(newFilePath, true);
                unsafeLogger.Info($"Transferred into Reporter Ver {Assembly.GetExecutingAssembly().GetName().Version} " + $"study {newFileName}");
                safeLogger.Info($"Transferred into Reporter Ver {Assembly.GetExecutingAssembly().GetName().Version} " + $"study {LogHelper.EncryptFileName(newFileName)}");
            }
            else if (isMerged)
            {
                map.Save(newFilePath, true);
                unsafeLogger.Info($"Study has been merged {newFileName}");
                safeLogger.Info($"Study has been merged {LogHelper.EncryptFileName(newFileName)}");
            }
        }
    }
}
