/*
 * Page contract covering the selected memory map, path generation for a map, filling and hiding
 * tree items, handling archive watcher events, and exporting EMR data and publishing reports.
 */
using System.Threading.Tasks;
using Renrerio.ClassLibrary.SLPacketLib;
using Renrerio.ClassLibrary.StudyContainerLib;

namespace Renrerio.AppLib.SLReporter.Interfaces;

public interface ITestManagerPage
{
  MemoryMap SelectedDPNMap { get; set; }
  /// <summary>
  /// The defaults ask for a navigation tree update and treat the map as not merged.
  /// </summary>
  string GenerateNewPath(
    MemoryMap map,
    bool isOld,
    bool isUpdateNavigationTree = true,
    bool isMerged = false
    );
  void PopulatePendingItems();
  void PopulateLocalModeHistoryItems();
  void QueryUserSave();
  void RunCheckAndUpdateTodayTask();
  void HideOfHistoryItems();
  void ProcessArchiveWatcherEvent(object fwEvent);
  Task<string?> GenerateNewPathAsync(MemoryMap map);
  Task ExportEmrAsync(MemoryMap map);
  Task<string?> PublishStudyReportAsync(MemoryMap map, StudyContainer study, bool doOpenFileInBrowser = true);
}
