/*
 * Appends a device test to a study already in the pending queue and recomputes its results. The
 * file is reopened through the memory-map helper and the test is added with the study's client
 * revisions. The search item's device ordinal may rise, and results are rebuilt with normal limits
 * for the last device. The file is then saved, and the test manager page is pointed at the map.
 * LoadPktResultsForMemoryMap is public and also replaces a map's results on its own.
 */
namespace Renrerio.AppLib.SLReporter.Services
{
    using System;
    using System.IO;
    using System.Linq;

    using Renrerio.AppLib.SLReporter.Interfaces;
    using Renrerio.ClassLibrary.SLDataStore;
    using Renrerio.ClassLibrary.SLPacketLib;
    using Renrerio.ClassLibrary.SysCoreLib;
    using Renrerio.ClassLibrary.SysCoreLib.Interfaces;
    using Renrerio.DataContracts;

    using NLog;

    public class StudyServiceHelper : IStudyServiceHelper
    {
        private const string DATETIME_FORMAT = "ddMMyyyyHHmmss";

        private static Logger safeLogger = LogHelper.GetLogger("SafeLogger");

        private static Logger unsafeLogger = LogHelper.GetLogger("UnsafeLogger");

        private readonly IApplicationService applicationService;

        private readonly IStudyUploadService studyUploadService;

        private readonly IFileHelper fileHelper;

        private readonly IMemoryMapHelper memoryMapHelper;

        public StudyServiceHelper(IApplicationService applicationService, IStudyUploadService studyUploadService, IFileHelper fileHelper, IMemoryMapHelper memoryMapHelper)
        {
            this.applicationService = applicationService;
            this.studyUploadService = studyUploadService;
            this.fileHelper = fileHelper;
            this.memoryMapHelper = memoryMapHelper;
        }

        public void LoadPktResultsForMemoryMap(MemoryMap map)
        {
            // Normal limits are taken from the device of the last test in the map that has one.
            var currentPktDevice = map.Last(test => test.PktDevice != null).PktDevice;
            var settings = this.applicationService.GetCurrentSettings();

            // Limits come from the application service for that device's firmware major revision
            // and generation; the new PktResults replaces whatever the map held.
            var amplitudeNormalLimit = this.applicationService.GetAmplitudeNormalLimit(settings, currentPktDevice.FwRevMajor, currentPktDevice.GetGenDevice);
            var conductionVelocityNormalLimit = this.applicationService.GetConductionVelocityNormalLimit(settings, currentPktDevice.FwRevMajor, currentPktDevice.GetGenDevice);

            map.PktResults = new PktResults(map, amplitudeNormalLimit, conductionVelocityNormalLimit);
        }

        public MemoryMap AddTestToExistingStudyAsync(DataManager dataManager, SearchData searchData, Limb limb, DateTime createdOn, byte[] buffer, PktClient pktClient, int lifetimeTestNbr, ref ModelDevice modelDevice, ref int indexPacketEnd)
        {
            if (pktClient == null)
            {
                throw new ArgumentNullException(nameof(pktClient));
            }

            if (this.applicationService == null)
            {
                throw new ArgumentNullException(nameof(applicationService));
            }

            var page = this.applicationService.GetTestManagerPage();
            var settings = this.applicationService.GetCurrentSettings();

            string filePath;
            // Only the pending manager is accepted, with the file path built under the queue
            // folder; any other manager raises an exception whose message is the
            // m_ImportDPNCheckTest resource.
            if (this.applicationService.GetPendingDataManager() == dataManager)
            {
                filePath = Path.Combine(settings.PathQueue, searchData.SourceFile);
            }
            else
            {
                throw new Exception(this.applicationService.FindResource("m_ImportDPNCheckTest").ToString());
            }

            // Promt user to save study if not saved
            page.QueryUserSave();

            MemoryMap map = this.memoryMapHelper.CreateMemoryMap(filePath, true);

            // Copy production and mfg. test info for map
            if (map.Count > 0)
            {
                // Replaces the running software's revisions set by CreatePktClient with those of
                // the study's first test, so the added test carries the study's revisions; an
                // empty map keeps the running ones.
                pktClient.SwRevMajor = map[0].PktClient.SwRevMajor;
                pktClient.SwRevMinor = map[0].PktClient.SwRevMinor;
                pktClient.SwRevBuild = map[0].PktClient.SwRevBuild;
            }

            this.memoryMapHelper.Add(map, buffer, pktClient, limb, createdOn, ref modelDevice, ref indexPacketEnd);

            // The DeviceTestOrdinal that IsDuplicateTest compares against only rises, and only for
            // the connected device: a stored 5 becomes 7 for lifetime test 7, and stays 5 for 4.
            if (searchData.DeviceSN == this.applicationService.DeviceSerialNbr)
            {
                // Only advance overall tests when it is against current device
                if (lifetimeTestNbr > searchData.DeviceTestOrdinal)
                {
                    searchData.DeviceTestOrdinal = lifetimeTestNbr;
                }
            }

            // Runs after the test is added so the results and limits cover it.
            this.LoadPktResultsForMemoryMap(map);

            // Mark study to be uploaded only when saved in the archive
            if (map.FilePath.Contains(".datastore\\archive"))
            {
                this.studyUploadService?.MarkStudyForUpload(map);
            }

            // The folder of the save target is created first; the null-conditional call skips this
            // when no file helper was injected.
            this.fileHelper?.DoCreateDirectoryIfNotExists(Path.GetDirectoryName(map.CurrentPath));
            this.memoryMapHelper.Save(map, true);

            safeLogger?.Info("Added new study " + UnixUtcTime.ToLocalTime(map[0].TestDateTime).ToString(DATETIME_FORMAT) + "_" + map[0].PktDevice.SerialNbr + " from Device S/N# " + map[0].PktDevice.SerialNbr + " Path = " + settings.PathQueue);
            unsafeLogger?.Info("Added new study " + map.PktSubject.Id + " from Device S/N# " + map[0].PktDevice.SerialNbr + " Path = " + settings.PathQueue);

            // Show in archive
            page.SelectedDPNMap = map;

            page.GenerateNewPath(map, true, true, true);

            return map;
        }
    }
}
