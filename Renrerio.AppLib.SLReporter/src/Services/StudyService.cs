/*
 * Imports a test image read from a device into a study file and keeps the settings counters and
 * study lists in step. CreateNewTestAsync drives the import. It strips any leading block from the
 * image, optionally shows the raw packets and rejects tests the device already reported. It then
 * takes the subject id, bumps the odometer counters, and adds the test to a new study or, through
 * the helper, to a matching pending study. Dialogs and window updates run through the dispatcher,
 * and static MemoryMap values are set before any map is built; the class also formats study tree
 * headers and builds PDF report generators.
 */
namespace Renrerio.AppLib.SLReporter.Services
{
    using System;
    using System.Configuration;
    using System.Globalization;
    using System.IO;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;
    using System.Windows;

    using Renrerio.AppLib.SLReporter.Interfaces;
    using Renrerio.AppLib.SLReporter.Models;
    using Renrerio.ClassLibrary.SLDataStore;
    using Renrerio.ClassLibrary.SLPacketLib;
    using Renrerio.ClassLibrary.SLReportLib;
    using Renrerio.ClassLibrary.StudyContainerLib;
    using Renrerio.ClassLibrary.SysCoreLib;
    using Renrerio.ClassLibrary.SysCoreLib.Interfaces;
    using Renrerio.DataContracts;

    using NLog;

    public class StudyService : IStudyService
    {
        private const string CONFIG_RAW = "Raw";

        private const string CONFIG_VALUE_YES = "Yes";

        private const string CONFIG_LIFETIMECHECK = "LifetimeCheck";

        /// <summary>
        /// Day-first timestamp with no separators, used in generated study file names and in the
        /// import log line.
        /// </summary>
        private const string DATETIME_FORMAT = "ddMMyyyyHHmmss";

        private const int CLICK_BUTTON_YES = 1;

        private const string CLIENT_SERIAL_NUMBER_FORMAT = "00000000";

        private const string ADDRESS_SPLITTER = ", ";

        /// <summary>
        /// Character class of the characters Path.GetInvalidFileNameChars reports, escaped with
        /// Regex.Escape so they are matched literally; GenerateFileName deletes every match.
        /// </summary>
        private static readonly Regex IllegalInFileName = new Regex(
            string.Format("[{0}]", Regex.Escape(new string(Path.GetInvalidFileNameChars()))),
            RegexOptions.Compiled);

        /// <summary>
        /// An import's SafeLogger line leaves out the subject id, which only the UnsafeLogger line
        /// carries.
        /// </summary>
        private static Logger safeLogger = LogHelper.GetLogger("SafeLogger");

        private static Logger unsafeLogger = LogHelper.GetLogger("UnsafeLogger");

        private readonly IApplicationService applicationService;

        private readonly IDispatcher applicationDispatcher;

        private readonly IFileHelper fileHelper;

        private readonly IClock clock;

        private readonly IDateComparator dateComparator;

        private readonly ISettingsService settingsService;

        private readonly IStudyUploadService studyUploadService;

        public StudyService(IApplicationService applicationService, IDispatcher applicationDispatcher, IFileHelper fileHelper, IClock clock, IDateComparator dateComparator, ISettingsService settingsService, IStudyUploadService studyUploadService)
        {
            this.applicationService = applicationService;
            this.applicationDispatcher = applicationDispatcher;
            this.fileHelper = fileHelper;
            this.clock = clock;
            this.dateComparator = dateComparator;
            this.settingsService = settingsService;
            this.studyUploadService = studyUploadService;
        }

        /// <summary>
        /// Each early return hands back the caller's model device, packet index and id unchanged.
        /// Only a completed import returns the values updated while the map was built, together
        /// with the id resolved here. The raw-data viewer and the id dialog are shown only for
        /// FirstGenerationDevice; for SecondGenerationDevice the dialog is built but not shown, and
        /// the caller's id is kept.
        /// </summary>
        public async Task<NewTestModel> CreateNewTestAsync(byte[] image, DateTime createdOn, ModelDevice modelDevice, int indexPacketEnd, string id, IStudyServiceHelper studyServiceHelper)
        {
            var page = this.applicationService.MainWindow.PageTestMgr;
            var execResult = new NewTestModel() { ModelDevice = modelDevice, IndexPacketEnd = indexPacketEnd, Id = id };
            var ap = this.applicationService;
            // Set on the MemoryMap type itself, so it is shared by every map and is in place
            // before one is built below.
            MemoryMap.Practice = ap.Settings.Practice;

            var buffer = this.PrepareInputDataBuffer(image);

            // Cancelling the raw packet viewer ends the import before anything is read from the
            // buffer.
            if (modelDevice == ModelDevice.FirstGenerationDevice)
            {
                if (!this.ViewRawDataDialog(buffer))
                {
                    return execResult;
                }
            }

            ushort devFwRevNbr = 0;
            int lifetimeTestNbr;

            // Reads the device serial number, lifetime test number and firmware revision from the
            // buffer; the returned flag goes to the dialog as IsDefaultLeft.
            bool isDefaultLeft = MemoryMap.GetDefaultLeg(buffer, out int serialNbr, out lifetimeTestNbr, out devFwRevNbr);

            // Stored before the duplicate check so the helper can later tell whether an existing
            // study belongs to this device.
            ap.DeviceSerialNbr = serialNbr;

            if (this.IsDuplicateTest(serialNbr, lifetimeTestNbr))
            {
                return execResult;
            }

            DialogDeviceTest dlgId = null;

            // The dialog is a window, so it is built and shown on the UI thread; a dialog closed
            // without a true result clears dlgId, which ends the import below.
            this.applicationDispatcher.Invoke(() =>
            {
                dlgId = this.CreateDialogInstance(devFwRevNbr, isDefaultLeft);
                if (modelDevice == ModelDevice.FirstGenerationDevice)
                {
                    if (dlgId.ShowDialog() != true)
                    {
                        dlgId = null;
                    }
                }
            });

            if (dlgId == null)
            {
                return execResult;
            }

            // Skip if ModelDevice is DPNA
            if (modelDevice == ModelDevice.FirstGenerationDevice)
            {
                // The typed id replaces the caller's; it is read on the dispatcher because the
                // text box belongs to the UI thread.
                this.applicationDispatcher.Invoke(() => id = dlgId.txtSubjectId.Text.Trim());
            }

            // A second-generation test joins the pending study whose Id equals the caller's id.
            // The first match is handed to the dialog, through which AddTestToStudyAsync picks an
            // existing study over a new one.
            if (modelDevice == ModelDevice.SecondGenerationDevice)
            {
                var currentId = id;
                var studySrchItems = ap.GetPendingDataManager().Filter(searchItem => searchItem.Id == currentId);

                if (studySrchItems.Any())
                {
                    dlgId.DatastoreValue = ap.GetPendingDataManager();
                    dlgId.StudySrchItemValue = studySrchItems[0];
                }
            }

            // Runs before the study is written, so CreatePktClient copies a Transfers count that
            // already includes this import.
            this.UpdateOdometersSettings();

            // Assigned current value of IsTemperatureCompensationEnabled before tests start being added
            MemoryMap.IsTemperatureCompensationEnable = ap.Settings.IsTemperatureCompensationEnabled;

            NewTestModel newTestModelResult = null;

            newTestModelResult = await this.AddTestToStudyAsync(dlgId, id, createdOn, buffer, lifetimeTestNbr, modelDevice, indexPacketEnd, studyServiceHelper).ConfigureAwait(false);

            // AddTestToStudyAsync always returns a null Id, so the resolved id is put back here.
            return new NewTestModel
            {
                ModelDevice = newTestModelResult.ModelDevice,
                IndexPacketEnd = newTestModelResult.IndexPacketEnd,
                Id = id
            };
        }

        /// <summary>
        /// Builds a study tree label from the test time and the subject, using the settings' date
        /// and time formats. Naming prefers first initial plus last name, then the last name alone,
        /// then the full first name. With no name it uses "ID: &lt;id&gt;", and with neither, the
        /// time alone whatever isShort is. Short labels drop the time: FirstName "Ab" and LastName
        /// "Cd" give "A Cd", or "&lt;time&gt;, A Cd" in full.
        /// </summary>
        public string GetTreeItemHeader(SearchData item, bool isShort)
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }

            var senv = this.applicationService.Settings;
            var dateTimeFormat = $"{senv.DateFormat} {senv.TimeFormat}";

            // Invariant culture keeps month and day names independent of the machine's locale.
            var dateTime = item.TestOn.ToString(dateTimeFormat, CultureInfo.InvariantCulture);

            string subjectInfo;
            if (!string.IsNullOrEmpty(item.FirstName) && !string.IsNullOrEmpty(item.LastName))
            {
                subjectInfo = $"{item.FirstName.Substring(0, 1)} {item.LastName}";
            }
            else if (!string.IsNullOrEmpty(item.LastName))
            {
                subjectInfo = $"{item.LastName}";
            }
            else
            {
                subjectInfo = $"{item.FirstName}";
            }

            var subjectId = !string.IsNullOrEmpty(item.Id) ? $"ID: {item.Id}" : string.Empty;

            string studyTreeItemHeader;

            if (!string.IsNullOrEmpty(subjectInfo))
            {
                studyTreeItemHeader = isShort ? subjectInfo : $"{dateTime}{ADDRESS_SPLITTER}{subjectInfo}";
            }
            else if (!string.IsNullOrEmpty(subjectId))
            {
                studyTreeItemHeader = isShort ? subjectId : $"{dateTime}{ADDRESS_SPLITTER}{subjectId}";
            }
            else
            {
                studyTreeItemHeader = dateTime;
            }

            return studyTreeItemHeader;
        }

        /// <summary>
        /// When the first byte is 0xFD, the UInt16 at bytes 1 and 2 is taken as the length of a
        /// leading block counted from byte 0, and that block is dropped. For a 100-byte image with
        /// 16 there, the result is the last 84 bytes. Any other first byte returns the same array,
        /// not a copy.
        /// </summary>
        private byte[] PrepareInputDataBuffer(byte[] image)
        {
            byte[] buffer;
            if (image[0] == 0xFD)
            {
                int nBuff = 0;
                ushort nLead = BitConverter.ToUInt16(image, 1);
                buffer = new byte[image.Length - nLead];
                for (int i = nLead; i < image.Length; i++)
                {
                    buffer[nBuff++] = image[i];
                }
            }
            else
            {
                buffer = image;
            }

            return buffer;
        }

        /// <summary>
        /// Returns false only when the Raw app setting is exactly "Yes" and the packet viewer
        /// closes without a true result; otherwise the import goes on.
        /// </summary>
        private bool ViewRawDataDialog(byte[] buffer)
        {
            // If we asked to dump raw data, do it now!!
            if ((ConfigurationManager.AppSettings[CONFIG_RAW] != null) && (ConfigurationManager.AppSettings[CONFIG_RAW] == CONFIG_VALUE_YES))
            {
                return this.applicationDispatcher.Invoke(() =>
                {
                    PopupPacketViewer dlg = new PopupPacketViewer(buffer);
                    return dlg.ShowDialog() == true;
                });
            }

            return true;
        }

        /// <summary>
        /// Runs when the LifetimeCheck setting is missing or "Yes"; only serial numbers whose
        /// decimal text starts with "11" are checked, and others are never duplicates. A test is a
        /// duplicate when the pending or archived store already holds, for this serial, a highest
        /// ordinal at or above lifetimeTestNbr. A stored 12 rejects lifetime test 12 or 10 but not
        /// 13. A rejection shows an error popup on the UI thread.
        /// </summary>
        public bool IsDuplicateTest(int serialNbr, int lifetimeTestNbr)
        {
            if ((ConfigurationManager.AppSettings[CONFIG_LIFETIMECHECK] == null) || ConfigurationManager.AppSettings[CONFIG_LIFETIMECHECK] == CONFIG_VALUE_YES)
            {
                if (!serialNbr.ToString().Substring(0, 2).Equals("11"))
                {
                    return false;
                }

                var app = this.applicationService;
                SearchData pdMaxValue = null;
                SearchData adMaxValue = null;

                var pdDataManager = app.GetPendingDataManager();
                var adDataManager = app.GetArchiveDataManager();

                // Check for maximum ordinal test number in Pending Data Manager
                if (pdDataManager.Count > 0)
                {
                    pdMaxValue = pdDataManager.MaxOrdinal(serialNbr);
                }

                // Check for maximum ordinal test number in Archived Data Manager
                if (adDataManager.Count > 0)
                {
                    adMaxValue = adDataManager.MaxOrdinal(serialNbr);
                }

                if ((pdMaxValue != null && pdMaxValue.DeviceTestOrdinal >= lifetimeTestNbr) ||
                    (adMaxValue != null && adMaxValue.DeviceTestOrdinal >= lifetimeTestNbr))
                {
                    this.applicationDispatcher.Invoke(() => new PopupInformation(app.FindResource("m_LifeTimeError").ToString(), app.FindResource("m_ImportTestData").ToString(), MessageBoxButton.OK, MessageBoxImage.Hand).ShowDialog());
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Keeps a per-day counter: if the last check was today the ordinal rises (3 becomes 4),
        /// otherwise it restarts at 1. The last check time becomes now from the injected clock, and
        /// Transfers rises on every call. The settings folder is created before saving so the save
        /// has a directory to write into.
        /// </summary>
        public void UpdateOdometersSettings()
        {
            var settings = this.applicationService.Settings;
            var nowDate = this.clock.Now();

            var lastDate = settings.LastDPNCheck;
            var newOrdinal = settings.LastOrdinal;

            if (this.dateComparator.IsToday(lastDate))
            {
                newOrdinal++;
            }
            else
            {
                newOrdinal = 1;
            }

            lastDate = nowDate;

            // Update settings.
            settings.LastDPNCheck = lastDate;
            settings.LastOrdinal = newOrdinal;
            settings.Transfers++;

            var currentPath = this.settingsService.GetCurrentPath(settings);
            this.fileHelper.DoCreateDirectoryIfNotExists(Path.GetDirectoryName(currentPath));
            this.settingsService.Save(settings);
        }

        /// <summary>
        /// From firmware revision 258 the instruction text asks for a patient id and the limb radio
        /// buttons and label are hidden. It must run on the UI thread, as CreateNewTestAsync does.
        /// </summary>
        private DialogDeviceTest CreateDialogInstance(ushort devFwRevNbr, bool isDefaultLeft)
        {
            var ap = this.applicationService;
            var dlgId = new DialogDeviceTest();

            if (devFwRevNbr >= 258)
            {
                dlgId.lblInstruct.Text = ap.FindResource("m_DescriptionEnterPatientID").ToString();
                dlgId.rbLeft.Visibility = dlgId.rbRight.Visibility = dlgId.lblLimb.Visibility = Visibility.Hidden;
            }

            dlgId.IsDefaultLeft = isDefaultLeft;
            dlgId.txtSubjectId.Focus();

            return dlgId;
        }

        /// <summary>
        /// Creates a new study file in the queue folder from the buffer. Packet settings come from
        /// the application settings, physician and practice from the first profile marked default,
        /// and the technician from the first default one. Only the first test gets the limb and the
        /// creation time, stored as Unix UTC. modelDevice and indexPacketEnd go by reference into
        /// the MemoryMap constructor, which may update them for the caller.
        /// </summary>
        private MemoryMap AddTestToNewStudy(
            string subjectId,
            Limb limb,
            DateTime createdOn,
            byte[] buffer,
            PktClient pktClient,
            ref ModelDevice modelDevice,
            ref int indexPacketEnd)
        {
            var ap = this.applicationService;

            // Generate file name
            string finalFileName = this.GenerateFileName(subjectId, createdOn);

            // Create the settings
            PktSettings pktSettings = new PktSettings
            {
                MeasureUnits = (byte)ap.Settings.MeasurementUnits,
                DateFormat = ap.Settings.DateFormat,
                TimeFormat = ap.Settings.TimeFormat,
                LocaleId = ap.Settings.LocaleId,
                ResultsParamMask = (byte)ap.Settings.SensoryParams,
                SwVoltsPerDiv = ap.Settings.VoltsPerDiv,
                SwVoltsSep = ap.Settings.TraceSeparation,
            };

            MemoryMap map = new MemoryMap(Path.Combine(ap.Settings.PathQueue, finalFileName), buffer, pktClient, pktSettings, ref modelDevice, ref indexPacketEnd);
            map.PktSubject.Id = subjectId;

            // Physician
            foreach (PhyProfile profile in new PhyProfiles(ap.Settings.PathPhysicianProfiles))
            {
                if (profile.IsDefault)
                {
                    map.PktSubject.Physician = profile.Name;
                    map.PktSubject.NPINumber = profile.NPINumber;
                    map.PktSettings.PracticeName = profile.PracticeName;
                    // Addr1 and Addr2 are joined with ", " only when both are non-blank: "A" and
                    // "B" give "A, B", while "A" and blank give "A".
                    map.PktSettings.PracticeAddr1 = profile.Addr1 + ((!string.IsNullOrWhiteSpace(profile.Addr1) && !string.IsNullOrWhiteSpace(profile.Addr2)) ? ADDRESS_SPLITTER : string.Empty) + profile.Addr2;
                    map.PktSettings.PracticeAddr2 = profile.Addr3;
                    break;
                }
            }

            // Technician
            foreach (Technician technician in new Technicians(ap.Settings.PathTechnicians))
            {
                if (technician.IsDefault)
                {
                    map.PktSubject.Technician = technician.Name;
                    break;
                }
            }

            // Take care of time and limb
            map[0].Limb = (byte)limb;
            map[0].TestDateTime = UnixUtcTime.ToUnixUtcTime(createdOn);

            // The queue folder may not exist yet, so it is created before the save.
            this.fileHelper.DoCreateDirectoryIfNotExists(Path.GetDirectoryName(map.CurrentPath));

            // Save the file
            map.Save(true);
            safeLogger.Info($"Added new study {UnixUtcTime.ToLocalTime(map[0].TestDateTime).ToString(DATETIME_FORMAT)}" + "_" + map[0].PktDevice.SerialNbr + " from Device S/N# " + map[0].PktDevice.SerialNbr + " Path = " + ap.Settings.PathQueue);
            unsafeLogger.Info("Added new study " + map.PktSubject.Id + " from Device S/N# " + map[0].PktDevice.SerialNbr + " Path = " + ap.Settings.PathQueue);

            return map;
        }

        /// <summary>
        /// Chooses between appending to the existing study carried by the dialog and creating a new
        /// one, then makes the pending list show the result. New studies are inserted at the top of
        /// the pending data manager. The item is selected only if the test manager page is the
        /// frame's current content.
        /// </summary>
        private async Task<NewTestModel> AddTestToStudyAsync(DialogDeviceTest dlgId, string id, DateTime createdOn, byte[] buffer, int lifetimeTestNbr, ModelDevice modelDevice, int indexPacketEnd, IStudyServiceHelper studyServiceHelper)
        {
            var app = this.applicationService;
            _ = app.MainWindow.PageTestMgr;
            var studyExists = dlgId.StudySrchItem != null;
            var pktClient = this.CreatePktClient();

            var subjectId = string.Empty;
            var limb = Limb.Unknown;

            // The id resolved by CreateNewTestAsync: the typed one for DPN Check, the caller's for
            // DPNA, whose dialog is never shown.
            subjectId = id;
            {
                // Right wins if both buttons are checked; with neither checked the limb stays
                // Unknown.
                if (dlgId.rbRight.IsChecked == true)
                {
                    limb = Limb.Right;
                }
                else if (dlgId.rbLeft.IsChecked == true)
                {
                    limb = Limb.Left;
                }
            }

            MemoryMap map = studyExists
                ? studyServiceHelper.AddTestToExistingStudyAsync(
                    dlgId.Datastore,
                    dlgId.StudySrchItem,
                    limb,
                    createdOn,
                    buffer,
                    pktClient,
                    lifetimeTestNbr,
                    ref modelDevice,
                    ref indexPacketEnd)
                : this.AddTestToNewStudy(
                    subjectId,
                    limb,
                    createdOn,
                    buffer,
                    pktClient,
                    ref modelDevice,
                    ref indexPacketEnd);

            SearchData srchItem;

            // Add the item to the data manager
            if (!studyExists)
            {
                srchItem = new SearchData(map);
                app.GetPendingDataManager().Insert(0, srchItem);
            }
            else
            {
                srchItem = dlgId.StudySrchItem;
            }

            this.applicationDispatcher.Invoke(() =>
            {
                var mainWindow = app.MainWindow;
                if (mainWindow.frameMain.Content != null && mainWindow.frameMain.Content is TestManagerPage)
                {
                    var page = mainWindow.frameMain.Content as TestManagerPage;
                    page.SelectItem(srchItem);
                }
            });

            var dataManager = app.GetPendingDataManager();
            // The pending list is reloaded from its folder when the study's file is not found in
            // it or the list is empty.
            if (dataManager.Find(srchItem.SourceFile, true) == null || dataManager.Count == 0)
            {
                dataManager.Refresh(dataManager.Folder, null, null);
            }

            return new NewTestModel { ModelDevice = modelDevice, IndexPacketEnd = indexPacketEnd, Id = null };
        }

        /// <summary>
        /// Subject id "A/7" gives "DPN_&lt;ddMMyyyyHHmmss&gt;_IDA7.nmx", since the slash is an
        /// invalid file name character and is removed.
        /// </summary>
        private string GenerateFileName(string subjectId, DateTime createdOn)
        {
            return IllegalInFileName.Replace("DPN_" + createdOn.ToString(DATETIME_FORMAT) + "_ID" + subjectId +
                                             ".nmx", string.Empty);
        }

        /// <summary>
        /// Describes this software for the packet: the fixed serial text, the running revision
        /// numbers with the build cast to byte, and the transfer counters from settings.
        /// AddTestToExistingStudyAsync overwrites the revisions with the study's own.
        /// </summary>
        private PktClient CreatePktClient()
        {
            var ap = this.applicationService;

            return new PktClient
            {
                SerialNbr = CLIENT_SERIAL_NUMBER_FORMAT,
                SwRevMajor = ap.ClientMajorRev,
                SwRevMinor = ap.ClientMinorRev,
                SwRevBuild = (byte)ap.ClientBuild,
                FileXfrCount = ap.Settings.Transfers,
                FileXfrErrCount = ap.Settings.TransferErrors
            };
        }

        /// <summary>
        /// The study's PDF report (reports folder) with what the generator leaves to its caller: the
        /// practice and its address, the date and time formats, and the normal limits of the
        /// settings for the device of the study's last test, as the study page judges them.
        /// </summary>
        public static PdfReportGenerator CreateReportGenerator(MemoryMap map, StudyContainer study, Settings settings)
        {
            // LINQ Last throws when no test in the map has a device packet.
            PktDevice device = map.Last(test => test.PktDevice != null).PktDevice;
            // The report gets an empty longitudinal record list.
            return new PdfReportGenerator(study, new List<StudyLongitudinalRecord>(), settings, settings.PathReports)
            {
                Practice = settings.Practice,
                Address1 = settings.Address1,
                Address2 = settings.Address2,
                DateFormat = settings.DateFormat,
                TimeFormat = settings.TimeFormat,
                NormalLimitsOption = settings.NormalLimits.UseRecommended,
                AmpNormalLimitParams = settings.NormalLimits.GetAmplitudeNormalLimit((int)device.FwRevMajor, device.GetGenDevice),
                CvNormalLimitParams = settings.NormalLimits.GetConductionVelocityNormalLimit((int)device.FwRevMajor, device.GetGenDevice),
            };
        }
    }
}
