/*
 * Turns a measured study into an upload record and later sends those records to a cloud service.
 * MarkStudyForUpload runs only when cloud upload is on and the study has at least one valid test.
 * It copies the subject's demographics (with age, height and weight capped), the normal limits in
 * use and per-limb results into a StudyUpload record, then creates or updates it through the
 * repository. SyncStudiesNeedingUpload later reads the pending records, one caller at a time under
 * syncLock. It creates a cloud entry for records with no CloudId and updates the others, saves
 * each result locally, and stops when a result says not to continue.
 */
using DPNCheck.Repository.Interfaces;
using DPNCheck.Repository.Models;
using Renrerio.AppLib.SLReporter.Interfaces;
using Renrerio.AppLib.SLReporter.Models;
using Renrerio.ClassLibrary.SLDataStore;
using Renrerio.ClassLibrary.SLPacketLib;
using Renrerio.ClassLibrary.SLReportLib;
using Renrerio.ClassLibrary.StudyContainerLib;
using Renrerio.DataContracts;
using System;
using System.Collections.Generic;
using static System.Environment;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace DPNCheck.Repository.Services
{
    /// <summary>
    /// A service that handles the uploading of studies
    /// </summary>
    public class StudyUploadService : IStudyUploadService
    {
        /// <summary>
        /// Statuses that count as a usable test; they decide whether a study is marked at all and
        /// which tests feed the per-limb fields.
        /// </summary>
        private readonly List<TestStatus> validTestStatuses;
        private readonly IStudyUploadRepository studyUploadRepository;
        private readonly ILoggerService loggerService;
        private readonly IApplicationService applicationService;
        private readonly ICloudSyncService cloudSyncService;
        private readonly IDateFormatterService dateFormatterService;
        /// <summary>
        /// Initial and maximum count of 1, so only one caller at a time gets past WaitAsync.
        /// </summary>
        private readonly SemaphoreSlim syncLock = new SemaphoreSlim(1, 1);

        public StudyUploadService(
            IStudyUploadRepository studyUploadRepository,
            ILoggerService loggerService,
            IApplicationService applicationService,
            ICloudSyncService cloudSyncService,
            IDateFormatterService dateFormatterService)
        {
            this.studyUploadRepository = studyUploadRepository;
            this.loggerService = loggerService;
            this.applicationService = applicationService;
            this.cloudSyncService = cloudSyncService;
            this.dateFormatterService = dateFormatterService;
            // Ok, OkLowStimCount, OkAmplitudeOnly and OkNR; any other status is ignored by marking
            // and copying.
            validTestStatuses = new List<TestStatus> { TestStatus.Ok, TestStatus.OkLowStimCount, TestStatus.OkAmplitudeOnly, TestStatus.OkNR };
        }

        /// <summary>
        /// Marks a study for cloud upload
        /// </summary>
        /// <param name="study">Study</param>
        /// <exception cref="ArgumentNullException">Study can't be null</exception>
        public void MarkStudyForUpload(MemoryMap study)
        {
            if (study == null)
            {
                throw new ArgumentNullException(nameof(study));
            }

            // These settings are used only for the upload switch and for formatting the log date;
            // CopyMemoryMapToStudyUpload fetches the settings again itself.
            var settings = applicationService.GetCurrentSettings();
            if (!settings.IsCloudUpload)
            {
                return;
            }

            // TrueForAll is also true for an empty study, so an empty study returns here.
            if (study.TrueForAll(test => !validTestStatuses.Contains(test.TestStatus)))
            {
                return;
            }

            try
            {
                // The record is found by MapInstanceId, so marking the same study twice updates
                // one record instead of adding a second.
                var studyToMark = studyUploadRepository.GetStudyUploadByMapInstanceId(study.MapInstanceId);
                if (studyToMark == null)
                {
                    studyToMark = new StudyUpload();
                    CopyMemoryMapToStudyUpload(study, studyToMark);
                    studyUploadRepository.CreateStudyUpload(studyToMark);
                }
                else // If exists
                {
                    CopyMemoryMapToStudyUpload(study, studyToMark);
                    studyUploadRepository.UpdateStudyUpload(studyToMark);
                }

                // The date is formatted from the record after copying, which equals
                // study.StudyDate.
                var studyDateFormatted = dateFormatterService.FormatDate(studyToMark.StudyDate, settings);
                loggerService.LogCloudMessage($"Marked study with TestDate: {studyDateFormatted} for cloud upload");
            }
            catch (Exception ex)
            {
                // Failures while building or saving the record are only logged, so the caller is
                // never told that marking failed.
                loggerService.LogCloudMessage($"An error occurred while marking study for upload: {ex.Message}");
            }
        }

        /// <summary>
        /// Syncs any studies marked for upload
        /// </summary>
        /// <param name="settings">Settings of the application</param>
        /// <returns>True or false depending on whether the next file can be uploaded or not. <see cref="CloudSyncResult.ContinueSyncing"/></returns>
        /// <exception cref="ArgumentNullException">Settings can't be null</exception>
        public async Task<bool> SyncStudiesNeedingUpload(Settings settings)
        {
            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings));
            }

            if (!settings.IsCloudUpload)
            {
                // With upload off this returns false, the same answer as a failed sync, and the
                // lock is never taken.
                return false;
            }

            // One sync at a time (start, each completed study), so a study is created once and then updated.
            await syncLock.WaitAsync().ConfigureAwait(false);
            try
            {
                return await SyncMarkedStudies(settings).ConfigureAwait(false);
            }
            finally
            {
                // Released in finally so an exception from the repository or the cloud call does
                // not leave later syncs waiting forever.
                syncLock.Release();
            }
        }

        private async Task<bool> SyncMarkedStudies(Settings settings)
        {
            // The pending list is read once; records marked while the loop runs wait for the next
            // sync.
            var studiesMarkedForUpload = studyUploadRepository.GetStudiesNeedingUpload();
            foreach (var study in studiesMarkedForUpload)
            {
                var studyDateFormatted = dateFormatterService.FormatDate(study.StudyDate, settings);
                loggerService.LogCloudMessage($"Uploading study with TestDate: {studyDateFormatted}");

                // Site and group names come from settings, while machine, domain and user names
                // come from System.Environment through the static using.
                var studyUploadRequest = new StudyUploadRequest(study)
                {
                    SiteName = settings.SiteName,
                    ParentGroupName = settings.ParentGroupName,
                    GrandparentGroupName = settings.GrandparentGroupName,
                    ComputerName = MachineName,
                    DomainName = UserDomainName,
                    UserName = UserName
                };

                CloudSyncResult cloudSyncResult;
                if (!study.CloudId.HasValue)
                {
                    // A record with no CloudId has never been created remotely, so the CloudId
                    // returned here is stored for later updates.
                    cloudSyncResult = await cloudSyncService.CreateStudyUpload(studyUploadRequest, settings).ConfigureAwait(false);
                    study.CloudId = cloudSyncResult.CloudId;
                    study.UploadStatus = cloudSyncResult.UploadStatus;
                }
                else
                {
                    cloudSyncResult = await cloudSyncService.UpdateStudyUpload(studyUploadRequest, settings).ConfigureAwait(false);
                    study.UploadStatus = cloudSyncResult.UploadStatus;
                }
                
                // The record is saved before ContinueSyncing is checked, so the status of the
                // study that stopped the loop is kept too.
                studyUploadRepository.UpdateStudyUpload(study);
                if (!cloudSyncResult.ContinueSyncing) // No use trying to upload additional studies if communication fails somewhere
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Fills an upload record from a study.
        /// </summary>
        private void CopyMemoryMapToStudyUpload(MemoryMap study, StudyUpload studyToMark)
        {
            // The device of the last test that has one decides which conduction velocity normal limit applies.
            var latestTestDevice = study.LastOrDefault(test => test.PktDevice != null)?.PktDevice;
            var currentSettings = applicationService.GetCurrentSettings();
            // With no device in any test there is no limit object, and CVs below then fall back to
            // RawCv.
            var currentCvNormalLimit = latestTestDevice == null ? null : applicationService.GetConductionVelocityNormalLimit(currentSettings, latestTestDevice.FwRevMajor, latestTestDevice.GetGenDevice);

            studyToMark.MapInstanceId = study.MapInstanceId;
            studyToMark.StudyDate = study.StudyDate;
            // Every copy resets the status to NeedsUpload, so a changed study is sent again.
            studyToMark.UploadStatus = StudyUploadStatus.NeedsUpload;
            // The option name is stored even when it is UseNone, which gives "None".
            studyToMark.TypeNormalLimit = GetUserNormalLimitOptionString(currentSettings.NormalLimits.UseRecommended);

            if (study.PktSubject != null)
            {
                var subjectGender = (Gender)study.PktSubject.Gender;
                // Age is capped at 90, so a subject computed as 94 at StudyDate is stored as 90;
                // no DOB gives null.
                studyToMark.Age = study.PktSubject.DOB == null ? null : (int?)Math.Min((int)StudyContainer.CalcAge(study.PktSubject.DOB.Value, study.StudyDate), 90);
                studyToMark.Gender = GetGenderString(subjectGender);
                studyToMark.Height = LimitHeightValueBasedOnGender(subjectGender, study.PktSubject.Height);
                studyToMark.Weight = LimitWeightValueBasedOnGender(subjectGender, study.PktSubject.Weight);
                studyToMark.TechnicianName = study.PktSubject.Technician;
                studyToMark.PhysicianName = study.PktSubject.Physician;
                studyToMark.PhysicianNPI = study.PktSubject.NPINumber;
                // The stored code is cast to Interpretation; an unmatched value maps to null.
                studyToMark.ManualInterpretation = GetInterpretationString((Interpretation)study.PktSubject.ClinicianInterCode);
            }

            // With UseNone, or no results packet, the limit fields are not written, so an updated
            // record keeps its earlier values.
            if (study.PktResults != null && currentSettings.NormalLimits.UseRecommended != NormalLimitsOption.UseNone)
            {
                // Zero or negative limits are treated as absent and stored as null.
                studyToMark.AmplitudeNormalLimit = study.PktResults.AmpNormalLimit > 0 ? study.PktResults.AmpNormalLimit : null;
                studyToMark.CVNormalLimit = study.PktResults.CVNormalLimit > 0 ? study.PktResults.CVNormalLimit : null;
            }

            // Both flags are cleared first so a re-marked study does not keep a stale true from an
            // earlier copy.
            studyToMark.IsLeftUndetectable = false;
            studyToMark.IsRightUndetectable = false;
            var validLimbTests = study.Where(test => validTestStatuses.Contains(test.TestStatus)).ToList();
            foreach (var test in validLimbTests)
            {
                if (test.Limb == (int)Limb.Left) // 1
                {
                    if (test.PktDevice != null)
                    {
                        // Each valid left test overwrites these fields, so with two valid left
                        // tests the later one's odometer values win.
                        studyToMark.GoodTestCountLeft = test.PktDevice.Odometer1;
                        studyToMark.BadTestCountLeft = test.PktDevice.Odometer2;
                        studyToMark.TotalTestCountLeft = test.PktDevice.Odometer1 + test.PktDevice.Odometer2;
                    }

                    if (test.PktLocation != null)
                    {
                        studyToMark.TemperatureLeft = GetFloatValueOrNull(test.PktLocation.Temperature);
                    }

                    if (test.PktSwResults != null)
                    {
                        // A no-response test (OkNR) reports amplitude 0 whatever the packet holds.
                        studyToMark.AmplitudeLeft = test.TestStatus == TestStatus.OkNR ? 0 : test.PktSwResults.AmpPkToPk;

                        var conductionVelocity = test.PktSwResults.CV;
                        // A CV is recorded only when it is a number and the status is Ok or
                        // OkLowStimCount.
                        var testHasCvResult = !float.IsNaN(conductionVelocity) && test.TestStatus != TestStatus.OkNR && test.TestStatus != TestStatus.OkAmplitudeOnly;
                        if (testHasCvResult)
                        {
                            // The temperature-compensated CV is sent only when the current limit
                            // enables compensation; otherwise the uncompensated RawCv is sent.
                            studyToMark.CVLeft = currentCvNormalLimit != null && currentCvNormalLimit.IsTemperatureCompensationEnabled ? conductionVelocity : test.PktSwResults.RawCv;
                        }
                    }

                    if (test.TestStatus == TestStatus.OkNR)
                    {
                        studyToMark.IsLeftUndetectable = true;
                    }
                }
                else if (test.Limb == (int)Limb.Right) // 2
                {
                    if (test.PktDevice != null)
                    {
                        studyToMark.GoodTestCountRight = test.PktDevice.Odometer1;
                        studyToMark.BadTestCountRight = test.PktDevice.Odometer2;
                        studyToMark.TotalTestCountRight = test.PktDevice.Odometer1 + test.PktDevice.Odometer2;
                    }

                    if (test.PktLocation != null)
                    {
                        studyToMark.TemperatureRight = GetFloatValueOrNull(test.PktLocation.Temperature);
                    }

                    if (test.PktSwResults != null)
                    {
                        // Same rules as the left limb: later valid right tests overwrite earlier
                        // ones, and OkNR gives amplitude 0.
                        studyToMark.AmplitudeRight = test.TestStatus == TestStatus.OkNR ? 0 : test.PktSwResults.AmpPkToPk;

                        var conductionVelocity = test.PktSwResults.CV;
                        var testHasCvResult = !float.IsNaN(conductionVelocity) && test.TestStatus != TestStatus.OkNR && test.TestStatus != TestStatus.OkAmplitudeOnly;
                        if (testHasCvResult)
                        {
                            studyToMark.CVRight = currentCvNormalLimit != null && currentCvNormalLimit.IsTemperatureCompensationEnabled ? conductionVelocity : test.PktSwResults.RawCv;
                        }
                    }
                    if (test.TestStatus == TestStatus.OkNR)
                    {
                        studyToMark.IsRightUndetectable = true;
                    }
                }
            }

            // The serial number comes from the first right-limb test when a valid right test
            // exists, else from the study's first test.
            var isLimb2 = validLimbTests.Any(test => test.Limb == (int)Limb.Right);
            // The right-limb search runs over all tests, not only valid ones; a missing device
            // yields null.
            studyToMark.DeviceSerialNumber = isLimb2 ? study.FirstOrDefault(test => test.Limb == (int)Limb.Right)?.PktDevice?.SerialNbr : study.FirstOrDefault()?.PktDevice?.SerialNbr;
        }

        /// <summary>
        /// Male and Unspecified share the male cap, Female has its own, and other gender values
        /// pass through unchanged. For example, a female height of 190 becomes 183, and NaN becomes
        /// null.
        /// </summary>
        private static float? LimitHeightValueBasedOnGender(Gender gender, float? currentHeight)
        {
            const float maxRecommendedHeightMale = 198F; // 6.5 feet
            const float maxRecommendedHeightFemale = 183F; // 6 feet

            var limitedHeight = GetFloatValueOrNull(currentHeight);
            if (limitedHeight.HasValue)
            {
                if (gender is Gender.Male or Gender.Unspecified && limitedHeight >= maxRecommendedHeightMale)
                {
                    limitedHeight = maxRecommendedHeightMale;
                }
                else if (gender == Gender.Female && limitedHeight >= maxRecommendedHeightFemale)
                {
                    limitedHeight = maxRecommendedHeightFemale;
                }
            }

            return limitedHeight;
        }

        /// <summary>
        /// Same capping as height: a male weight of 150 becomes 143, and a female weight of 120 is
        /// kept.
        /// </summary>
        private static float? LimitWeightValueBasedOnGender(Gender gender, float? currentWeight)
        {
            const float maxRecommendedWeightMale = 143F; // 315 lbs
            const float maxRecommendedWeightFemale = 133F; // 294 lbs

            var limitedWeight = GetFloatValueOrNull(currentWeight);
            if (limitedWeight.HasValue)
            {
                if (gender is Gender.Male or Gender.Unspecified && limitedWeight >= maxRecommendedWeightMale)
                {
                    limitedWeight = maxRecommendedWeightMale;
                }
                else if (gender == Gender.Female && limitedWeight >= maxRecommendedWeightFemale)
                {
                    limitedWeight = maxRecommendedWeightFemale;
                }
            }

            return limitedWeight;
        }

        private static float? GetFloatValueOrNull(float? value)
        {
            // Both null and NaN become null, so a NaN reading is never sent as a number.
            return value is not null && !float.IsNaN(value.Value) ? value : null;
        }

        /// <summary>
        /// Every value other than Male or Female maps to "Unspecified".
        /// </summary>
        private static string GetGenderString(Gender gender)
        {
            return gender switch
            {
                Gender.Male => "Male",
                Gender.Female => "Female",
                _ => "Unspecified"
            };
        }

        /// <summary>
        /// An option not listed here maps to null.
        /// </summary>
        private static string GetUserNormalLimitOptionString(NormalLimitsOption normalLimitOption)
        {
            return normalLimitOption switch
            {
                NormalLimitsOption.UseStandardized => "Standardized",
                NormalLimitsOption.UseMonographs => "Monographs",
                NormalLimitsOption.UseCustom => "Custom",
                NormalLimitsOption.UseMonographsAgeOnly => "MonographsAgeOnly",
                NormalLimitsOption.UseNone => "None",
                _ => null
            };
        }
        
        private static string GetInterpretationString(Interpretation interpretation)
        {
            return interpretation switch
            {
                Interpretation.Normal => "Normal",
                Interpretation.MildDpn => "Mild",
                Interpretation.ModerateDpn => "Moderate",
                Interpretation.SevereDpn => "Severe",
                Interpretation.Other => "Other",
                _ => null,
            };
        }

        public void LogStudiesNeedingUpload()
        {
            // Reads the pending list again from the repository; nothing is logged when the count
            // is zero.
            var notUploadedCount = studyUploadRepository.GetStudiesNeedingUpload().Count();
            if (notUploadedCount > 0)
            {
                loggerService.LogCloudMessage($"{notUploadedCount} studies are awaiting upload");
            }
        }
    }
}
