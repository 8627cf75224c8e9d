/*
 * View-model contract that searches pending items for an action event, refreshes the pending and
 * history tree views after a file name change, and generates new paths for a memory map.
 */
using System.Windows.Controls;
using Renrerio.ClassLibrary.SLDataStore;
using Renrerio.ClassLibrary.SLPacketLib;

namespace Renrerio.AppLib.SLReporter.Interfaces;

public interface ITestManagerPageViewModel
{
  void SearchPendingItems(SearchData item, ActionEventType eventType, TreeViewItem pendingItems);

  void UpdateNavigationTree(
    string newFileName,
    string selectedFileName,
    TreeViewItem pendingItems,
    TreeViewItem historyItems
    );

  void GenerateNewPath(
    MemoryMap map,
    string selectedFilePath,
    string newFilePath,
    string newFileName,
    bool isOld,
    bool isMerged = false
  );
}
