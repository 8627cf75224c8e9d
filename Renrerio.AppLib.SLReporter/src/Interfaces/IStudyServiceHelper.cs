/*
 * Loads packet results into a memory map and adds a test to an existing study, returning a memory
 * map.
 */
using System;
using Renrerio.ClassLibrary.SLDataStore;
using Renrerio.ClassLibrary.SLPacketLib;

namespace Renrerio.AppLib.SLReporter.Interfaces;

public interface IStudyServiceHelper
{
  void LoadPktResultsForMemoryMap(MemoryMap map);
  /// <summary>
  /// The device model and packet end index are passed by ref, so the callee may replace the
  /// caller's values.
  /// </summary>
  MemoryMap AddTestToExistingStudyAsync(
    DataManager dataManager,
    SearchData searchData,
    DataContracts.Limb limb,
    DateTime createdOn,
    byte[] buffer,
    PktClient pktClient,
    int lifetimeTestNbr,
    ref ModelDevice modelDevice,
    ref int indexPacketEnd
  );
}
