/*
 * Keeps an in-memory list of study summaries loaded from the *.nmx files in one folder, and
 * converts between a device memory map and the study container used for display and editing.
 * Refresh clears the list, picks files by creation time and loads them in parallel, newest first.
 * FillStudyContainer builds a study from a map by adding the filter correction to the timing
 * values. UpdateMemMap writes edits back into the map by subtracting that correction again, then
 * rebuilds the matching summary. The hiding Add, Insert and Remove overloads raise
 * SearchItemAction, but loading during Refresh bypasses them.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Collections.Concurrent;

using Renrerio.DataContracts;
using Renrerio.ClassLibrary.SLPacketLib;
using Renrerio.ClassLibrary.SysCoreLib;
using Renrerio.ClassLibrary.StudyContainerLib;
using Renrerio.ClassLibrary.SysCoreLib.Helpers;
using Renrerio.ClassLibrary.SysCoreLib.Exceptions;
using Renrerio.ClassLibrary.SLDataStore.Resources.Localization;


namespace Renrerio.ClassLibrary.SLDataStore
{
	public class DataManager : List<SearchData>
    {
        #region locals
        /// <summary>
        /// Raised by the hiding Add, Insert, Remove and RemoveAt methods of this class. Calls made
        /// through a List&lt;SearchData&gt; reference reach the base methods and raise nothing.
        /// </summary>
        public event EventHandler<CollectionChangeEventArg> SearchItemAction;

        /// <summary>
        /// Default date and time formats, used only when the map has no settings packet.
        /// </summary>
        private const String M_D_YYYY = "M/d/yyyy";
        private const String HH_MM_SS = "hh:mm:ss";
        #endregion

        #region constructors
		/// <summary>
		/// Leaves Folder null and loads nothing.
		/// </summary>
		public DataManager() : base() { }
		public DataManager(string folder) : this(folder, null, null) { }
		/// <summary>
		/// Loads the folder right away, so a missing or inaccessible folder makes the constructor
		/// throw.
		/// </summary>
		public DataManager(string folder, DateTime? dtFrom, DateTime? dtTo)
		{
			Folder = folder;
			Refresh(folder, dtFrom, dtTo);
		}
        #endregion

        #region public methods
		public string Folder { get;  }

		/// <summary>
		/// Null until a file fails to load during Refresh. It is created lazily by the parallel
		/// workers.
		/// </summary>
		public List<Exception> ExceptionCollection { get; private set; }

        public DateTime FromDate { get; private set; }
        public DateTime ToDate { get; private set; }

		/// <summary>
		/// Number of loaded summaries that report an EHR export failure. It is recomputed on each
		/// Refresh.
		/// </summary>
		public int CountOfExportFailures { get; private set; }

        /// <summary>
        /// Copies the edited patient and settings fields from the study back into the map's packets
        /// and stores the map on the study. Only a study with at least one sensory test also
        /// updates the map's tests. In that case the summary with the same MapInstanceId is
        /// replaced by one built from the updated map, so searches show the new values. If no
        /// summary matches, the list is left alone.
        /// </summary>
        public void UpdateMemMap(MemoryMap map, StudyContainer study)
        {
            map.PktSubject.DOB = study.PtDOB;
            map.PktSubject.ExamDesc = study.ExamDesc;
            map.PktSubject.FirstName = study.PtFirstName;
            map.PktSubject.LastName = study.PtLastName;
            map.PktSubject.Gender = (byte)study.PtGender;
            map.PktSubject.Height = study.PtHeight;
            map.PktSubject.Weight = study.PtWeight;
            map.PktSubject.Id = study.PatientId;
			map.PktSubject.Physician = study.TestPhysician;
			map.PktSubject.NPINumber = study.NPINumber;
            map.PktSubject.Technician = study.TestTechnician;
            map.PktSubject.RefPhysician = study.ReferPhysician;
            map.PktSubject.Notes = study.StudyNote;
            map.PktSubject.ClinicianInterCode = (ClinicalInterpretation)study.InterpretationCode;

            if (map.PktSettings != null)
            {
                map.PktSettings.PracticeName = study.Settings.Practice;
				map.PktSettings.PracticeAddr1 = study.Settings.PracticeAddress1;
				map.PktSettings.PracticeAddr2 = study.Settings.PraticeAddress2;
                map.PktSettings.EHRExportStatus = (byte)study.Settings.EHRExportStatus;
            }

            study.ExtData = map;

			if (study.SensoryCollection.Count >= 1)
			{
				UpdateSensoryCollection(map, study);

                SearchData searchItem = (from sd in this.Where(sd => sd.SourceMap.MapInstanceId == map.MapInstanceId) select sd).FirstOrDefault();

				if (searchItem != null)
				{
					int idx = IndexOf(searchItem);
					this[idx] = new SearchData(map);
				}
			}

			return;
  
        }

        /// <summary>
        /// Writes each sensory result of the study into the map test whose Odometer1 + Odometer2
        /// equals its Tid. This is the same sum MapSLNotNull stores as Tid. Only the first matching
        /// test is updated for each result.
        /// </summary>
        private static void UpdateSensoryCollection(MemoryMap map, StudyContainer study)
		{
			for (int i = 0; i < study.SensoryCollection.Count; i++)
			{
				for (int j = 0; j < map.Count; j++)
				{
					if ((map[j].PktDevice.Odometer1 + map[j].PktDevice.Odometer2) == study.SensoryCollection[i].Tid)
					{
						// The limb is updated even for a test without results, before the break
						// below.
						map[j].Limb = (byte)study.SensoryCollection[i].Limb;

						if (map[j].PktSwResults == null)
							break;

						// Reverses the correction that StudyWaveformResultNotNull added. With
						// FilterCorrection 0.3, a study onset of 2.5 is stored as 2.2. The
						// correction is only subtracted when the old map value is a number not
						// below the correction; otherwise the study value is stored unchanged.
						if (!Single.IsNaN(map[j].PktSwResults.Onset) && map[j].PktSwResults.Onset >= map[j].PktSwResults.FilterCorrection)
						{
							map[j].PktSwResults.Onset = study.SensoryCollection[i].Onset - map[j].PktSwResults.FilterCorrection;
						}
						else
						{
							map[j].PktSwResults.Onset = study.SensoryCollection[i].Onset;
						}

						if (!Single.IsNaN(map[j].PktSwResults.NegativePeak) && map[j].PktSwResults.NegativePeak >= map[j].PktSwResults.FilterCorrection)
						{
							map[j].PktSwResults.NegativePeak = study.SensoryCollection[i].NegativePeak - map[j].PktSwResults.FilterCorrection;
						}
						else
						{
							map[j].PktSwResults.NegativePeak = study.SensoryCollection[i].NegativePeak;
						}

						if (!Single.IsNaN(map[j].PktSwResults.PositivePeak) && map[j].PktSwResults.PositivePeak >= map[j].PktSwResults.FilterCorrection)
						{
							map[j].PktSwResults.PositivePeak = study.SensoryCollection[i].PositivePeak - map[j].PktSwResults.FilterCorrection;
						}
						else
						{
							map[j].PktSwResults.PositivePeak = study.SensoryCollection[i].PositivePeak;
						}

						map[j].PktSwResults.AmpPkToPk = study.SensoryCollection[i].AmpPeakToPeak;
						map[j].PktSwResults.CV = study.SensoryCollection[i].CvOnset;

						// The status is only re-derived for tests that already had one of these
						// result statuses. Other statuses are kept.
						if (map[j].TestStatus == TestStatus.Ok || map[j].TestStatus == TestStatus.OkAmplitudeOnly ||
                            map[j].TestStatus == TestStatus.ErrorNoise || map[j].TestStatus == TestStatus.OkNR)
						{
							AfterStatus(map, j);
						}

						break;
					}
				}
			}
		}

        /// <summary>
        /// Re-derives a test's status from its edited amplitude and CV. NaN or non-positive
        /// amplitude leaves the status unchanged. Amplitude 1.2 gives OkNR. Amplitude 5.0 with CV
        /// 45 gives Ok, unless the status is already Ok or ErrorNoise. Amplitude 5.0 with NaN or
        /// non-positive CV gives OkAmplitudeOnly and clears CV to NaN.
        /// </summary>
        private static void AfterStatus(MemoryMap map, int j)
        {
            if (!Single.IsNaN(map[j].PktSwResults.AmpPkToPk))
            {
                if (map[j].PktSwResults.AmpPkToPk > 0.0f)
                {
                    if (map[j].PktSwResults.AmpPkToPk < 1.5f)
                    {
                        map[j].TestStatus = TestStatus.OkNR;
                    }
                    else if (!Single.IsNaN(map[j].PktSwResults.CV) && map[j].PktSwResults.CV > 0.0f)
                    {
                        if (map[j].TestStatus != TestStatus.Ok && map[j].TestStatus != TestStatus.ErrorNoise)
                        {
                            map[j].TestStatus = TestStatus.Ok;
                        }
					}
                    else
                    {
                        map[j].TestStatus = TestStatus.OkAmplitudeOnly;
                        map[j].PktSwResults.CV = Single.NaN;
                    }
                }
            }
        }

        /// <summary>
        /// Builds a study container from a map: one exam record plus one NCT segment for each test,
        /// and a waveform for each test that has software results. Settings come from the settings
        /// packet when present, or from fixed defaults otherwise.
        /// </summary>
        public static StudyContainer FillStudyContainer(MemoryMap mapSL, bool isTemperatureCompensationEnabled)
		{
			StudyExamRecord tmpExamRecord = new StudyExamRecord();
			List<StudyWaveformRecord> tmpWaveforms = new List<StudyWaveformRecord>();

			tmpExamRecord.AccountId = 123;
			tmpExamRecord.CountEMGs = 0;
			tmpExamRecord.CountNcTests = 1;
			tmpExamRecord.EmgGrid = null;
			tmpExamRecord.EmgMuscleTests = null;
			tmpExamRecord.ExamDesc = mapSL.PktSubject.ExamDesc;
			tmpExamRecord.Flags = 0;
			tmpExamRecord.GroupId = string.Empty;
			tmpExamRecord.NctSegments = new List<StudyNctSegmentRecord>();
			tmpExamRecord.PatientId = mapSL.PktSubject.Id;
			tmpExamRecord.Product = mapSL.PktProduct.Product;
			tmpExamRecord.PtDOB = mapSL.PktSubject.DOB;
			tmpExamRecord.PtFirstName = mapSL.PktSubject.FirstName;
			tmpExamRecord.PtLastName = mapSL.PktSubject.LastName;
			tmpExamRecord.PtGender = (Gender)mapSL.PktSubject.Gender;
			tmpExamRecord.PtHeight = mapSL.PktSubject.Height;
			tmpExamRecord.PtWeight = mapSL.PktSubject.Weight;
			tmpExamRecord.RefStatements = null;
			tmpExamRecord.Settings = new StudySettingsRecord();
			tmpExamRecord.StudyId = 0;

            // The exam date comes from the first test, converted from Unix UTC to local time. An
            // empty map falls back to the current time.
            if (mapSL.Count == 0)
            {	// if empty set time to now
                tmpExamRecord.TestDate = DateTime.Now;
            }
            else
            {   // use test 0 date
				tmpExamRecord.TestDate = UnixUtcTime.ToLocalTime(mapSL[0].TestDateTime);
            }
			tmpExamRecord.TestPhysician = mapSL.PktSubject.Physician;
			tmpExamRecord.NPINumber = mapSL.PktSubject.NPINumber;
			tmpExamRecord.TestTechnician = mapSL.PktSubject.Technician;
			tmpExamRecord.ReferPhysician = mapSL.PktSubject.RefPhysician;
			tmpExamRecord.StudyNote = mapSL.PktSubject.Notes;
			tmpExamRecord.InterpretationCode = (byte)mapSL.PktSubject.ClinicianInterCode;

			tmpExamRecord.Timestamp = null;
			// Offset of local time from UTC in whole minutes, read once so both fields agree. A
			// UTC-5 zone gives -300.
			DateTime now = DateTime.Now;
			tmpExamRecord.Settings.DevUTCDiff = (int)now.Subtract(now.ToUniversalTime()).TotalMinutes;
			tmpExamRecord.Settings.FwaveParams = AdvFwaveParamOptions.Null;
			tmpExamRecord.Settings.FwaveTraceSpread = Single.NaN;
			tmpExamRecord.Settings.HReflexParams = AdvHReflexParamOptions.Null;
			tmpExamRecord.Settings.HReflexTraceSpread = Single.NaN;
			tmpExamRecord.Settings.MotorParams = AdvMotorParamOptions.Null;
			tmpExamRecord.Settings.Parent = tmpExamRecord;
			tmpExamRecord.Settings.ResultsTableStyle = ResultsTableStyles.Standard;
			tmpExamRecord.Settings.StudyId = tmpExamRecord.StudyId;
			tmpExamRecord.Settings.Timestamp = null;
			tmpExamRecord.Settings.WalUTCDiff = tmpExamRecord.Settings.DevUTCDiff;

            if (mapSL.PktSettings != null)
            {
                tmpExamRecord.Settings.DateFormat = mapSL.PktSettings.DateFormat;
                tmpExamRecord.Settings.TimeFormat = mapSL.PktSettings.TimeFormat;
                tmpExamRecord.Settings.Practice = mapSL.PktSettings.PracticeName;
                tmpExamRecord.Settings.PracticeAddress1 = mapSL.PktSettings.PracticeAddr1;
                tmpExamRecord.Settings.PraticeAddress2 = mapSL.PktSettings.PracticeAddr2;
                tmpExamRecord.Settings.LocaleId = mapSL.PktSettings.LocaleId;
                tmpExamRecord.Settings.MeasureUnits = (MeasureUnits)mapSL.PktSettings.MeasureUnits;
                tmpExamRecord.Settings.EHRExportStatus = (EHRExportStatus)mapSL.PktSettings.EHRExportStatus;
                tmpExamRecord.Settings.SensoryParams = (AdvSensoryParamOptions)mapSL.PktSettings.ResultsParamMask;

                // Enabled compensation ANDs the mask with the constant, which keeps only the bits
                // set in it. Disabled compensation ORs in TemperatureCompensationOff instead.
                if (isTemperatureCompensationEnabled)
                {
                    tmpExamRecord.Settings.SensoryParams &= ((AdvSensoryParamOptions)0x7FFFFF7F);
                }
                else
                {
                    tmpExamRecord.Settings.SensoryParams |= AdvSensoryParamOptions.TemperatureCompensationOff;
                }
            }
            else
            {
                tmpExamRecord.Settings.DateFormat = M_D_YYYY;
                tmpExamRecord.Settings.TimeFormat = HH_MM_SS;
                tmpExamRecord.Settings.Practice = MemoryMap.Practice;
                tmpExamRecord.Settings.PracticeAddress1 = string.Empty;
                tmpExamRecord.Settings.PraticeAddress2 = string.Empty;
                tmpExamRecord.Settings.LocaleId = 1033;
                tmpExamRecord.Settings.MeasureUnits = MeasureUnits.US;
                tmpExamRecord.Settings.SensoryParams = 0;
            }

            // Passes 1 as the sample offset that StudyWaveformResultNotNull adds to each sample
            // index.
            if (mapSL.Count > 0)
            {
                int numSensoryRecords = 1;
				MapSLNotNull(mapSL, isTemperatureCompensationEnabled, tmpExamRecord, numSensoryRecords, tmpWaveforms);
            }

            return new StudyContainer(tmpExamRecord, tmpWaveforms, true);


		}
		/// <summary>
		/// Appends one sensory segment to examRecord for each test, numbered from 1 in map order.
		/// Its Tid is the sum of the two odometer values, which UpdateSensoryCollection later uses
		/// to find the test again.
		/// </summary>
		private static void MapSLNotNull(MemoryMap mapSL, bool isTemperatureCompensationEnabled, StudyExamRecord examRecord, int cshunt, List<StudyWaveformRecord> waveforms)
        {
			int segmentNbr = 0;
            foreach (PktTest pktTest in mapSL)
            {
                StudyNctSegmentRecord test = new StudyNctSegmentRecord();
                test.ElectrodeType = ElectrodeType.Sural;
                test.FwaveRecord = null;
                test.FwMajorRev = pktTest.PktDevice.FwRevMajor;
                test.FwMinorRev = pktTest.PktDevice.FwRevMinor;
				test.SwRevMajor = pktTest.PktClient.SwRevMajor;
				test.SwRevMinor = pktTest.PktClient.SwRevMinor;
				test.SwRevBuild = pktTest.PktClient.SwRevBuild;
                test.HReflexRecord = null;
                test.MotorRecord = null;
                test.Parent = examRecord;
                test.SensoryRecord = new StudySensoryRecord();
                test.StudyId = examRecord.StudyId;
                // A test without a location packet gets NaN temperature and, below, no stimulus or
                // record sites.
                test.Temperature = pktTest.PktLocation?.Temperature ?? Single.NaN;
                test.TestNbr = ++segmentNbr;
                test.Tid = (UInt64)(pktTest.PktDevice.Odometer1 + pktTest.PktDevice.Odometer2);
				test.LimbSide = (pktTest.Limb == (byte)Limb.Right) ? LimbSide.RightLeg : LimbSide.LeftLeg;
				test.Nerve = (Nerve)pktTest.Nerve;

				if (pktTest.PktLocation != null)
                {
					test.SensoryRecord.StimLocation = (StimLocale)pktTest.PktLocation.StimSite;
					test.SensoryRecord.DetectLocation = (DetectLocale)pktTest.PktLocation.RecordSite;
					test.SensoryRecord.SRDistance = pktTest.PktLocation.StimRecDistance;
                }
                else
                {
					test.SensoryRecord.StimLocation = StimLocale.None;
					test.SensoryRecord.DetectLocation = DetectLocale.None;
					test.SensoryRecord.SRDistance = Single.NaN;
				}

				test.SensoryRecord.CvSegOnset = Single.NaN;
				test.SensoryRecord.DurBaseToPeak = Single.NaN;
				test.SensoryRecord.DurPeakToPeak = Single.NaN;
				test.SensoryRecord.SegDistance = Single.NaN;
				test.SensoryRecord.Flags = 0;
				test.SensoryRecord.Limb = (Limb)pktTest.Limb;
				test.SensoryRecord.Parent = test;
                test.SensoryRecord.StudyId = examRecord.StudyId;
                test.SensoryRecord.Temperature = test.Temperature;
                test.SensoryRecord.Tid = test.Tid;
                test.SensoryRecord.Timestamp = null;
                test.SensoryRecord.ToStimLocation = StimLocale.None;
                test.SensoryRecord.TestDate = UnixUtcTime.ToLocalTime(pktTest.TestDateTime);


                StudyWaveformRecord wave = new StudyWaveformRecord();

                // The results helper must run before the cursor assignments below, because they
                // copy the onset and peaks it writes into the sensory record.
                if (pktTest.PktSwResults != null)
                {
					StudyWaveformResultNotNull(isTemperatureCompensationEnabled, pktTest, test, wave, cshunt, waveforms);
                }
                else
                {
					// Tests without results get NaN values and NotValid status. Their waveform is
					// never added to the waveforms list, so the container holds no waveform for
					// them.
					StudyWaveformResultNull(test, wave);
				}

				examRecord.NctSegments.Add(test);

                wave.CursorX1 = test.SensoryRecord.Onset;
                wave.CursorX2 = test.SensoryRecord.NegativePeak;
                wave.CursorX3 = test.SensoryRecord.PositivePeak;
                wave.DetectLocation = test.SensoryRecord.DetectLocation;
                wave.Index = 0;
                wave.Limb = (test.LimbSide == LimbSide.RightLeg) ? Limb.Right : Limb.Left;
                wave.MuscleId = 0;
                wave.Nerve = test.Nerve;
                wave.ObservationNbr = 0;
                // Without results the sampling period is not set.
                if (pktTest.PktSwResults != null)
                    wave.SamplingPeriod = pktTest.PktSwResults.SamplingPeriod;
                wave.StimLocation = test.SensoryRecord.StimLocation;
                wave.StudyId = test.SensoryRecord.StudyId;
                wave.Tid = test.SensoryRecord.Tid;
                wave.Type = StudyWaveformRecord.WaveformType.Sensory;
            }
		}
		/// <summary>
		/// Marks a test without software results as having no measurements and no samples.
		/// </summary>
		private static void StudyWaveformResultNull(StudyNctSegmentRecord test, StudyWaveformRecord wave)
		{
			test.SensoryRecord.AmpBaseToPeak = Single.NaN;
			test.SensoryRecord.AmpPeakToPeak = Single.NaN;
			test.SensoryRecord.CvNegPeak = Single.NaN;
			test.SensoryRecord.CvOnset = Single.NaN;
			test.SensoryRecord.NegativePeak = Single.NaN;
			test.SensoryRecord.Onset = Single.NaN;
			test.SensoryRecord.PositivePeak = Single.NaN;
			test.SensoryRecord.WaveResultStatus = WaveResultsStatus.NotValid;
			wave.UsageState = StudyWaveformRecord.States.Normal;
			wave.YSamples = null;
			wave.XSamples = null;

		}
		/// <summary>
		/// Copies the software results into the sensory record, shifting onset and both peaks by
		/// FilterCorrection. With onset 2.0 and correction 0.3, the record gets 2.3. A NaN value
		/// becomes 0 here instead of staying NaN. It then trims the leading samples and adds the
		/// waveform to the list.
		/// </summary>
		private static void StudyWaveformResultNotNull(bool isTemperatureCompensationEnabled, PktTest pktTest, StudyNctSegmentRecord test, StudyWaveformRecord wave, int cshunt,
															List<StudyWaveformRecord> waveforms)
		{
			if (!Single.IsNaN(pktTest.PktSwResults.Onset))
			{
				test.SensoryRecord.Onset = pktTest.PktSwResults.Onset + pktTest.PktSwResults.FilterCorrection;
			}
			else
			{
				test.SensoryRecord.Onset = 0.0f;
			}

			if (!Single.IsNaN(pktTest.PktSwResults.NegativePeak))
			{
				test.SensoryRecord.NegativePeak = pktTest.PktSwResults.NegativePeak + pktTest.PktSwResults.FilterCorrection;
			}
			else
			{
				test.SensoryRecord.NegativePeak = 0.0f;
			}

			if (!Single.IsNaN(pktTest.PktSwResults.PositivePeak))
			{
				test.SensoryRecord.PositivePeak = pktTest.PktSwResults.PositivePeak + pktTest.PktSwResults.FilterCorrection;
			}
			else
			{
				test.SensoryRecord.PositivePeak = 0.0f;
			}

			if (!Single.IsNaN(pktTest.PktSwResults.AmpPkToPk))
			{
				test.SensoryRecord.AmpPeakToPeak = pktTest.PktSwResults.AmpPkToPk;
			}
			else
			{
				test.SensoryRecord.AmpPeakToPeak = 0.0f;
			}

			if (!Single.IsNaN(pktTest.PktSwResults.CV))
			{
				// CvOnset always takes the corrected CV. Without temperature compensation, the
				// segment CV takes the raw CV instead.
				test.SensoryRecord.CvOnset = test.SensoryRecord.CvSegOnset = pktTest.PktSwResults.CV;
				if (!isTemperatureCompensationEnabled)
				{
					test.SensoryRecord.CvSegOnset = pktTest.PktSwResults.RawCv;
				}
			}
			else
			{
				test.SensoryRecord.CvOnset = test.SensoryRecord.CvSegOnset = 0.0f;
			}

            test.SensoryRecord.WaveResultStatus = pktTest.WaveResultStatus;
			wave.UsageState = StudyWaveformRecord.States.NotUsable;

			if (pktTest.PktSwResults.VoltageSamples != null)
			{
				// The number of leading samples to drop is FilterCorrection times ten, truncated.
				// A correction of 0.35 drops 3 samples.
				int startwaveNbr = (int)(pktTest.PktSwResults.FilterCorrection * 10.0f);


				wave.YSamples = new Single[pktTest.PktSwResults.VoltageSamples.Length - startwaveNbr];
				wave.XSamples = new Single[wave.YSamples.Length];

				int x = 0;

				for (int k = startwaveNbr; k < pktTest.PktSwResults.VoltageSamples.Length; k++)
				{
					wave.YSamples[x] = pktTest.PktSwResults.VoltageSamples[k];
					// X values are offset by cshunt sample periods. With cshunt 1, sample k = 3 is
					// placed at StartTime + 4 × SamplingPeriod.
					wave.XSamples[x] = pktTest.PktSwResults.StartTime + pktTest.PktSwResults.SamplingPeriod * (k + cshunt);
					x++;
				}

			}
			else
			{
				wave.YSamples = null;
				wave.XSamples = null;
			}
			waveforms.Add(wave);
		}

		/// <summary>
		/// Returns the most recent summary, by TestOn, for the given device serial number, or null
		/// if there is none.
		/// </summary>
		public SearchData MaxOrdinal(int devSN)
        {
            return  (from searchItem in Filter(searchItem => searchItem.DeviceSN == devSN) select searchItem).FirstOrDefault<SearchData>();
        }

        /// <summary>
        /// Returns a new list of the matches sorted newest first. Changing it does not change this
        /// collection.
        /// </summary>
        public IList<SearchData> Filter(Func<SearchData, bool> predicate)
        {
            return (from searchItem in this.Where(predicate) orderby searchItem.TestOn descending select searchItem).ToList<SearchData>();
        }

        /// <summary>
        /// Returns the first summary whose SourceFile equals fileName, or null if none does. With
        /// ignoreExt, both names are compared without their text from the last dot. For example,
        /// "study.v2.nmx" matches "study.v2.dat". A name whose only dot is its first character is
        /// compared whole.
        /// </summary>
        public SearchData Find(string fileName, bool ignoreExt)
        {
            if (!ignoreExt)
            {
                foreach (SearchData sd in this)
                    if (sd.SourceFile == fileName)
                        return sd;
            }

            else
            {
                Int32 nIdx = fileName.LastIndexOf('.');
                String keyWord = (nIdx > 0) ? fileName.Substring(0, nIdx) : fileName;

                foreach (SearchData sd in this)
                {
                    Int32 index = sd.SourceFile.LastIndexOf('.');
                    String keyWordFile = (index > 0) ? sd.SourceFile.Substring(0, index) : sd.SourceFile;

                    if (keyWordFile == keyWord)
                        return sd;
                }
            }

            return null;
        }

        /// <summary>
        /// Replaces the contents with the *.nmx files in the top folder only, whose creation time
        /// lies within the range, bounds included. Without a start, a fixed early date is used.
        /// Without an end, tomorrow is used, so files created today are included. Clearing the list
        /// raises no event.
        /// </summary>
        public void Refresh(string directoryPath, DateTime? dtFrom, DateTime? dtTo)
        {
            Clear();

            if (!dtFrom.HasValue)
                dtFrom = new DateTime(2011, 04, 20);

            if (!dtTo.HasValue)
                dtTo = DateTime.Today.AddDays(1);

            FromDate = dtFrom.Value;
            ToDate = dtTo.Value;
			ExceptionCollection = null;

			// A missing folder is reported before any file is read.
			if (!FileHelper.CheckDirectoryExists(directoryPath))
				throw new DirectoryNotFoundExtendedException(String.Format(Resources.Localization.Language.s_AccessToPathIsDenied, directoryPath), directoryPath);

			List<FileInfo> filesInfo = new List<FileInfo>();

			try
			{
				DirectoryInfo dirInfo = new DirectoryInfo(directoryPath);

				filesInfo = dirInfo.EnumerateFiles("*.nmx", SearchOption.TopDirectoryOnly).Where(
								f => ((f.CreationTime >= dtFrom) && (f.CreationTime <= dtTo))).OrderByDescending(f => f.CreationTime).ToList<FileInfo>();
			}
			catch (Exception)
			{
				// If listing fails while the folder still exists, the error is swallowed and the
				// list stays empty.
				if (!FileHelper.CheckDirectoryExists(directoryPath))
					throw new DirectoryNotFoundExtendedException(String.Format(Resources.Localization.Language.s_AccessToPathIsDenied, directoryPath), directoryPath);
			}

			LoadFilesInParallel(filesInfo, directoryPath);

			// FromDate is narrowed to the oldest loaded test, which can be later than the
			// requested start.
			SearchData sdFrom = (from sd in this.OrderBy(sd => sd.TestOn) select sd).FirstOrDefault<SearchData>();

			if (sdFrom != null)
				FromDate = sdFrom.TestOn;

			return;
        }

		/// <summary>
		/// Builds a summary for each file on parallel workers. A file that fails to load is
		/// recorded in ExceptionCollection and the load goes on. If the folder itself disappears, a
		/// DirectoryNotFoundExtendedException is thrown, which Parallel.For rethrows wrapped in an
		/// AggregateException.
		/// </summary>
		private void LoadFilesInParallel(List<FileInfo> files, string directoryPath)
		{
			CountOfExportFailures = 0;

			// BlockingCollection lets the parallel workers add items concurrently. It is sorted
			// newest first once all of them finish. It is also the lock for ExceptionCollection,
			// a plain list that the workers fill.
			using (BlockingCollection<SearchData> threadSafeList = new BlockingCollection<SearchData>())
			{
				System.Threading.Tasks.Parallel.For(0, files.Count(), i =>
				{
					try
					{
						SearchData sd = new SearchData(new MemoryMap(files.ElementAt(i), false));
						threadSafeList.Add(sd);
					}
					catch (FileNotFoundException ex)
					{
						if (FileHelper.CheckDirectoryExists(directoryPath))
						{
							lock (threadSafeList)
							{
								if (ExceptionCollection == null)
									ExceptionCollection = new List<Exception>();

								this.ExceptionCollection.Add(ex);
							}
						}
						else
							throw new DirectoryNotFoundExtendedException(String.Format(Resources.Localization.Language.s_AccessToPathIsDenied, directoryPath), directoryPath);
					}
					catch (Exception ex)
					{
						if (!FileHelper.CheckDirectoryExists(directoryPath))
							throw new DirectoryNotFoundExtendedException(String.Format(Resources.Localization.Language.s_AccessToPathIsDenied, directoryPath), directoryPath);

						lock (threadSafeList)
						{
							if (ExceptionCollection == null)
								ExceptionCollection = new List<Exception>();

							this.ExceptionCollection.Add(ex);
						}
					}
				});

				threadSafeList.CompleteAdding();
				// Worker completion order is arbitrary, so the items are sorted newest first
				// before the export failures are counted.
				var items = (from sd in (threadSafeList.OrderByDescending(sd => sd.TestOn)) select sd).ToList<SearchData>();

				CountOfExportFailures = (from sd in items.Where(sdit => sdit.IsEHRExportFailure) select sd).Count();

				// base.Add is used so loading raises no SearchItemAction events.
				foreach (SearchData sd in items)
					base.Add(sd);        

				return;
			}

		}


        /// <summary>
        /// Raises SearchItemAction with this collection as sender. Nothing happens when there are
        /// no handlers.
        /// </summary>
        public virtual void OnSearchItemAction(CollectionChangeEventArg e)
        {
            if (SearchItemAction != null)
                SearchItemAction(this, e);

            return;
        }
        #endregion

        #region overrides
        public new void Add(SearchData item)
        {
            base.Add(item);
            OnSearchItemAction(new CollectionChangeEventArg(item, ActionEventType.ItemAdded));
        }

        public new void Insert(int index, SearchData item)
        {
            base.Insert(index, item);
            OnSearchItemAction(new CollectionChangeEventArg(item, ActionEventType.ItemInserted));
            return;
        }

        /// <summary>
        /// Inserts before the first item that is not newer (when descending) or not older (when
        /// ascending), so an item is placed ahead of items with an equal date. For example,
        /// descending [10:00, 8:00] with a 9:00 item gives index 1. If no item qualifies, it is
        /// appended. Either path raises the matching event.
        /// </summary>
        public void InsertByDate(SearchData item, System.Boolean isDescending)
        {
            DateTime dt = item.TestOn;
            int nIdx = 0;

            for (; nIdx < this.Count; nIdx++)
            {
                // item date/time >= list item date/time
                if (isDescending && (dt >= this[nIdx].TestOn))
                    break;

                else if (!isDescending && (dt <= this[nIdx].TestOn))
                    break;
            }

            if (nIdx < this.Count)
                Insert(nIdx, item);

            else
                Add(item);

            return;
        }

        /// <summary>
        /// Matches by MapInstanceId rather than by reference, so a summary rebuilt from the same
        /// map still removes the stored one. The ItemRemoved event is raised with the given item
        /// even when nothing was removed.
        /// </summary>
        public new bool Remove(SearchData item)
        {
            SearchData sd = (from test in this where test.SourceMap.MapInstanceId == item.SourceMap.MapInstanceId select test).FirstOrDefault();
            bool result = false;

            if (sd != null)
                result = base.Remove(sd);

            OnSearchItemAction(new CollectionChangeEventArg(item, ActionEventType.ItemRemoved));

            return result;
        }

        /// <summary>
        /// Removes the item at idx through base.Remove, which drops the first equal occurrence. An
        /// out-of-range idx throws before anything is removed.
        /// </summary>
        public bool RemoveAt(int idx)
        {
            SearchData item = this[idx];
            bool result = base.Remove(item);
            OnSearchItemAction(new CollectionChangeEventArg(item, ActionEventType.ItemRemoved));

            return result;
        }

        /// <summary>
        /// Moves a study's file from fromDM's folder into this folder, then moves its summary
        /// between the two lists and raises events on both. The file is moved first, so a failed
        /// move leaves both lists unchanged. Every failure is rethrown with the localized
        /// move-failed text in front of the original message.
        /// </summary>
        public void Move(DataManager fromDM, SearchData fromItem)
        {
            try
            {
                Int32 nIdx = fromDM.IndexOf(fromItem);

                if (nIdx < 0)
                    throw new Exception(Language.s_ItemNotFound);

                string path = Path.Combine(fromDM.Folder, fromItem.SourceFile);

                FileInfo fi = new FileInfo(path);

                if (!fi.Exists)
                    throw new Exception(Language.s_StudyNotFound);

                // Set new directory
                string new_path = Path.Combine(Folder, fromItem.SourceFile);

                fi.MoveTo(new_path);

                fromDM.RemoveAt(nIdx);

                nIdx = 0;

                // Places the item before the first stored item with a later TestOn.
                for (Int32 i = 0; i < this.Count; i++)
                {
                    if (fromItem.TestOn < this[i].TestOn)
                    {
                        nIdx = i; break;
                    }
                }

                Insert(nIdx, fromItem);
            }

            catch (Exception ex)
            {
                throw new Exception(Language.s_DatastoreMoveFailed + ex.Message, ex);
            }
        }
        #endregion
    }
}
