/*
 * Builds the in-memory model of one exam. The exam record's fields are copied first. Each NCT
 * segment's sensory, motor and F-wave records are then wrapped in containers, each paired with the
 * waveform records that match it by tid, stim site, detect site and type. The sensory containers
 * reach back through their Parent for IsDPNCheck, SensoryCollection and ExtData. Changes reported
 * by the base exam record mark the study dirty and are forwarded to subscribers. The remaining
 * members are static helpers for age, simple statistics, result formatting, display scales and
 * axis labels.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Renrerio.DataContracts;

/*
 * When results are added the following needs to occur
 * Resolve edited results - any for StimLocation/RecordSite?
 * Apply rejection rules - outside of container since configuration specific
 * Do averaging
 *  
 * All these rules can be exeuted when a result wave is added by comparing
 * what similar results were gathered
 * */

namespace Renrerio.ClassLibrary.StudyContainerLib
{
    [FlagsAttribute]
    public enum ExamTypeBitMasks
    {
        // values align with StimFlags for matching code details
        None = 0,
        General = 1,                // generic exam
        CTS = 2,
        Cubital = 4,
        Sciatica = 8,
        BackPain = 16,
        NeckPain = 32,
        Diabetes = 64,
        Polyneuropathy = 128,
        /// <summary>
        /// 0x88 is the Sciatica (8) and Polyneuropathy (128) bits together, so a flag test against
        /// LSR succeeds only when both bits are set.
        /// </summary>
        LSR = 0x0088,               // = 136,     // consequtive pass at location
        TTS = 256,                  // tripple trial
        LegPain = 1024,
  
        Screening = 512,            // 0x200
    };


    /// <summary>
    /// Primary container to hold all study data.  A study contains one exam with each exam
    /// having collections of Sensory, Fwave and Motor tests.  Each test can have multiple
    /// supporting waveforms.  Most of those are electrically acquired waveforms such as 
    /// Sensory, Motor and Fwave.  Some tests are derived from the core and include additional
    /// waveforms such as Blink, H-Reflex
    /// 
    /// This structure allows us to add context to accomodate that data
    /// </summary>
    public partial class StudyContainer : StudyExamRecord, INotifyPropertyChanged
    {
        PropertyChangedEventHandler dataChanged;

        private bool isDirty;
        private bool isDPNCheck;

        /// <summary>
        /// The waveform list passed to the constructor, searched by GetResultWave and
        /// GetResultWaves while the test containers are built.
        /// </summary>
        private List<StudyWaveformRecord> sourceWvforms;

        /// <summary>
        /// SensoryContainer.GetStudyPktTest reads this as a MemoryMap indexed by each sensory
        /// test's position in SensoryCollection; any other type makes that lookup return null.
        /// </summary>
        public object ExtData { get; set; } // external data object

        public StudyContainer(StudyExamRecord examRecord, List<StudyWaveformRecord> waveForms)
            : this(examRecord, waveForms, false)
        {
        }

        /// <summary>
        /// Copies the exam and builds one container per sensory, motor and F-wave record of its
        /// segments, each with its waveform(s) from waveForms matched by tid, sites and type.
        /// </summary>
        public StudyContainer(StudyExamRecord examRecord, List<StudyWaveformRecord> waveForms, bool isDPNCheck)
        {
            // Copy runs before the PropertyChanged subscription below, so its writes neither set
            // isDirty nor reach subscribers.
            Copy(examRecord, this);
            this.isDPNCheck = isDPNCheck;
            sourceWvforms = waveForms;
            motors = new List<MotorContainer>();
            fwaves = new List<FwaveContainer>();
            sensories = new List<SensoryContainer>();
            // A null NctSegments is treated as empty. Containers are added in segment order, and a
            // segment can contribute at most one sensory, one motor and one F-wave container.
            foreach (StudyNctSegmentRecord segment in NctSegments ?? new List<StudyNctSegmentRecord>())
            {
                StudySensoryRecord s = segment.SensoryRecord;
                if (s != null)
                    sensories.Add(new SensoryContainer(s, GetResultWave(s.Tid, s.StimLocation, s.DetectLocation, StudyWaveformRecord.WaveformType.Sensory), this));
                StudyMotorRecord m = segment.MotorRecord;
                if (m != null)
                    motors.Add(new MotorContainer(m, GetResultWave(m.Tid, m.StimLocation, m.DetectLocation, StudyWaveformRecord.WaveformType.Motor), this));
                StudyFwaveRecord f = segment.FwaveRecord;
                if (f != null)
                    fwaves.Add(new FwaveContainer(f, GetResultWaves(f.Tid, f.StimLocation, f.DetectLocation, StudyWaveformRecord.WaveformType.Fwave), this));
            }
            base.PropertyChanged += Study_PropertyChanged;
            isDirty = false;
        }


        // aggregated of tests and waveforms for the study
        private List<MotorContainer> motors;
        private List<FwaveContainer> fwaves;
        private List<SensoryContainer> sensories;


        public event PropertyChangedEventHandler PropertyChanged;

        private void Study_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any change to the base exam record marks the study dirty and is forwarded with this
            // container as the sender.
            isDirty = true;

            if (PropertyChanged != null)
                PropertyChanged(this, e);
        }

        /// <summary>
        /// status of whether the flags for a DPN check exam are set
        /// </summary>
        public bool IsDPNCheck
        {
            // Fixed at construction; SensoryContainer checks it to choose the screening rules for
            // amplitude, CV and status.
            get { return (isDPNCheck); }
        }

        public bool IsDirty
        {
            get { return isDirty; }
            set { isDirty = value; }   // keep this open to reset flags
        }

        public List<MotorContainer> MotorCollection
        {
            get { return motors; }
        }

        public List<SensoryContainer> SensoryCollection
        {
            get { return sensories; }
        }

        private StudyWaveformRecord GetResultWave(UInt64 tid, StimLocale stimSite, DetectLocale recordSite,
                                        StudyWaveformRecord.WaveformType wvType)
        {
            // Returns the first waveform whose type, tid, stim site and detect site all match, or
            // null when none does or no waveform list was given.
            StudyWaveformRecord resultWv = null;

            if (sourceWvforms != null)
            {
                foreach (StudyWaveformRecord wvRecord in sourceWvforms)
                {
                    if (wvRecord.Type == wvType && wvRecord.Tid == tid &&
                        wvRecord.StimLocation == stimSite && wvRecord.DetectLocation == recordSite)
                    {
                        return (wvRecord);
                    }
                }
            }

            return (resultWv);
        }

        private List<StudyWaveformRecord> GetResultWaves(UInt64 tid, StimLocale stimSite, DetectLocale recordSite,
                                        StudyWaveformRecord.WaveformType wvType)
        {
            // Collects every match in list order, and returns null instead of an empty list when
            // nothing matches.
            List<StudyWaveformRecord> resultWv = null;

            if (sourceWvforms != null)
            {
                foreach (StudyWaveformRecord wvRecord in sourceWvforms)
                {
                    if (wvRecord.Type == wvType && wvRecord.Tid == tid &&
                        wvRecord.StimLocation == stimSite && wvRecord.DetectLocation == recordSite)
                    {
                        if (null == resultWv)
                            resultWv = new List<StudyWaveformRecord>();
                        resultWv.Add(wvRecord);
                    }
                }
            }

            return (resultWv);
        }

        public static double CalcAge(DateTime birthday, DateTime asOf)
        {
            // Counts whole years, minus one if the birthday has not yet come round in asOf's year.
            // One day before the twentieth birthday, the year difference is 20, but asOf moved
            // back 20 years falls before the birthday, so the result is 19. If asOf is not after
            // birthday, the result is NaN.
            double ageAtTest = Double.NaN;

            if (asOf > birthday)
            {
                ageAtTest = asOf.Year - birthday.Year;
                if (birthday > asOf.AddYears((int)-ageAtTest))
                    ageAtTest--;
            }
            else
                ageAtTest = Double.NaN;

            return (ageAtTest);
        }

        public static void Copy(StudyExamRecord source, StudyExamRecord dest)
        {
            // Assigns each exam, patient, settings and collection field of the source onto dest.
            dest.StudyId = source.StudyId;
            dest.AccountId = source.AccountId;
            dest.ExamDesc = source.ExamDesc;
            dest.TestDate = source.TestDate;
            dest.CountNcTests = source.CountNcTests ;
            dest.CountEMGs = source.CountEMGs;
            dest.Flags = source.Flags;
            // Patient Information
            dest.PtFirstName = source.PtFirstName;
            dest.PtLastName = source.PtLastName;
            dest.PatientId = source.PatientId;
            dest.GroupId = source.GroupId;
            dest.PtGender = source.PtGender;
            dest.Product = source.Product;
            dest.PtDOB = source.PtDOB;
            dest.PtHeight = source.PtHeight;
            dest.PtWeight = source.PtWeight;
            dest.TestPhysician = source.TestPhysician;
            dest.NPINumber = source.NPINumber;
            dest.TestTechnician= source.TestTechnician;
            dest.ReferPhysician = source.ReferPhysician;
            dest.InterpretationCode = source.InterpretationCode;
            dest.StudyNote = source.StudyNote;

            // database stuff
            dest.Timestamp = source.Timestamp;
            dest.Settings = source.Settings;

            // "index" to collections
            dest.NctSegments = source.NctSegments;
            dest.EmgMuscleTests = source.EmgMuscleTests;
            dest.EmgGrid = source.EmgGrid;
            dest.RefStatements = source.RefStatements;
        }

        public static string ResultToString(double value, string format)
        {
            // NaN becomes "--"; any other value is formatted with the given format string.
            string result = "--";
            if (!Double.IsNaN(value))
                result = value.ToString(format);
            return (result);
        }

        /// <summary>
        /// Same steps as SensoryContainer.MilliSecPerDiv; GetTimePerDiv and GetTimeUnits pick their
        /// divisions from this table.
        /// </summary>
        public static decimal[] MSecPerDiv ={ 0.1M, 0.2M, 0.5M, 1, 2, 5, 10,
                                             20, 50, 100 };
        #region Some Lib functions that lend to reuse

        public static double Mean(double[] values)
        {
            // An empty array gives 0 / 0, which is NaN for doubles.
            double total = 0;
            for (int i = 0; i < values.Length; i++)
                total += values[i];

            return total / values.Length;
        }

        public static double Min(double[] values)
        {
            // A null array gives NaN; otherwise the array needs at least one element, since the
            // first element seeds the scan.
            double result = double.NaN;

            if (values != null)
            {
                result = values[0];

                for (int i = 1; i < values.Length; i++)
                    result = Math.Min(result, values[i]);
            }
            return result;
        }

        public static double Max(double[] values)
        {
            // Same rules as Min: NaN for a null array, and at least one element otherwise.
            double result = double.NaN;

            if (values != null)
            {
                result = values[0];

                for (int i = 1; i < values.Length; i++)
                    result = Math.Max(result, values[i]);
            }
            return result;
        }

        public static void SortArray(ref double[] array, bool ascending)
        {
            //Sort our array so we can easily calc the percentile.
            int count = array.Length;
            uint i = 0, j = 0;

            if (count > 1)
            {
                // Sorts the array in place in ascending order. For descending order, the sorted
                // array is then reversed by swapping pairs from both ends toward the middle.
                // Arrays of zero or one element are left as they are.
                Array.Sort(array);

                if (!ascending)     // reverser order
                {
                    for (i = 0, j = (uint)(count - 1); i < j; ++i, --j)
                    {
                        double temp = array[i];
                        array[i] = array[j];
                        array[j] = temp;
                    }
                }
            }
        }

        public static double Percentile(double[] dataArray, double percentile)
        {
            int count = dataArray.Length;
            double result;

            if (count <= 1)
            {
                result = Double.NaN;
            }
            else
            {
                // The caller's array is reordered, since the same array object is sorted.
                SortArray(ref dataArray, true);

                // Clamps the percentile to 0 to 100, then interpolates linearly between
                // neighbouring sorted values. For 10, 20, 30 and 40 at 50, the index is 1.5, so
                // the result is 20 + 0.5 * (30 - 20) = 25. Fewer than two values give NaN.
                percentile = Math.Min(100, Math.Max(0, percentile)) / 100;
                double index = percentile * (double)(count - 1);
                int lo = (int)index;
                int hi = (int)Math.Ceiling(index);

                result = dataArray[lo] + (index - lo) * (dataArray[hi] - dataArray[lo]);
            }
            return result;
        }

        // vertical labelers

        public static string[] GetLabelsTime(decimal[] items, bool isMicro)
        {
            // Without isMicro the items are milliseconds: 1 or more prints as msec, and smaller
            // values are multiplied by 1000 and printed with the microStr unit, so 0.5 gives 500.
            // With isMicro the items are already in the micro unit, and 1000 or more is divided
            // down to msec. The "0" format rounds each label to a whole number.
            string microStr = "\x00b5";
            string[] unitLabels = {" msec/div", " " + microStr + "sec/div" };
            string[] labels = new string[items.Length];
            for (int i = 0; i < items.Length; i++)
            {
                if (isMicro == false)
                {
                    if (items[i] >= 1)
                        labels[i] = items[i].ToString("0") + unitLabels[0];
                    else
                        labels[i] = (items[i] * 1000).ToString("0") + unitLabels[1];
                }
                else
                {
                    if (items[i] >= 1000)
                        labels[i] = (items[i] / 1000).ToString("0") + unitLabels[0];
                    else
                        labels[i] = (items[i]).ToString("0") + unitLabels[1];
                }
            }
            return labels;
        }

        public static string[] GetLabelsVolts(decimal[] items, bool isMicro)
        {
            // Same rules as GetLabelsTime, using the millivolt and microvolt unit labels.
            string microStr = "\x00b5";
            string[] unitLabels = {" mV/div", " " + microStr + "V/div" };
            string[] labels = new string[items.Length];
            for (int i = 0; i < items.Length; i++)
            {
                if (isMicro == false)
                {
                    if (items[i] >= 1)
                        labels[i] = items[i].ToString("0") + unitLabels[0];
                    else
                        labels[i] = (items[i] * 1000).ToString("0") + unitLabels[1];
                }
                else
                {
                    if (items[i] >= 1000)
                        labels[i] = (items[i] / 1000).ToString("0") + unitLabels[0];
                    else
                        labels[i] = (items[i]).ToString("0") + unitLabels[1];
                }
            }
            return labels;
        }

        /// <summary>
        /// For a given base value, find the closest available voltage per div from the table
        /// provided.   
        /// </summary>
        public static decimal GetVoltsPerDiv(decimal baseVal)
        {
            decimal[] scales ={ .000001M, .000002M, .000005M,
                                .000010M, .000020M, .000050M, .000100M, .000200M, .000500M,
                                .001M, .002M, .005M,
                                .010M, .020M, .050M,
                                .1M, .2M, .5M,
                                1, 2, 5 };


            // Returns the smallest scale at least as large as |baseVal|, so 0.00003 gives 0.00005;
            // anything above 5 falls through to 10. The scales run from 0.000001 to 5 in 1-2-5
            // steps.
            decimal result = 10;

            // no support yet for hierarchical beahior of FPGA where dependencies on first preamp must be
            // monotonic - ex: 50, 20, 10 AND 50,20,10,5 allowed, but not 50, 10, 5
            baseVal = Math.Abs(baseVal);
            for (int i = 0; i < scales.Length; i++)
            {
                if (baseVal <= scales[i])
                {
                    result = scales[i];
                    break;
                }
            }

            return (result);
        }

        public static decimal GetTimePerDiv(decimal baseValue)
        {
            baseValue = Math.Abs(baseValue);
            // Picks the smallest MSecPerDiv entry at least as large as |baseValue|, so 3 gives 5;
            // a value above 100 falls back to entry 3, which is 1.
            decimal result = MSecPerDiv[3];
            for (int i = 0; i < MSecPerDiv.Length; i++)
            {
                if (baseValue <= MSecPerDiv[i])
                {
                    result = MSecPerDiv[i];
                    break;
                }
            }

            return (result);
        }

        public static string[] GetTimeUnits(ref double minTime, ref double maxTime, out decimal timePerDiv)
        {
            // Widens the range to whole numbers, picks a division from a tenth of the span, and
            // builds ten labels upward from minTime; maxTime is then moved to span exactly ten
            // divisions. From 0.4 to 19.2 the range becomes 0 to 20 and a tenth is 2, so the
            // labels run 0, 2 up to 18 and maxTime stays 20. From 0 to 23, a tenth is 2.3, which
            // rounds up to 5, so maxTime becomes 50.
            minTime = Math.Floor(minTime);
            maxTime = Math.Ceiling(maxTime);

            // find closest from MSecPerDiv
            timePerDiv = GetTimePerDiv((decimal)((maxTime - minTime) / 10));

            string[] units = new string[10];
            for (int i = 0; i < units.Length; i++)
            {
                double sec = minTime + (double)(((decimal)i) * timePerDiv);
                units[i] = sec.ToString("##0");
            }

            maxTime = minTime + (double)(timePerDiv * 10);
            return (units);
        }

        #endregion

    }

    /// <summary>
    /// Bit flags stored in a byte; SensoryContainer sets or clears Valid on its Waveform according
    /// to the waveform record's usage state.
    /// </summary>
    [Flags]
    public enum FwaveFlags : byte
    {
        None = 0x0,
        Valid = 0x1,
        Usable = 0x2,
        UserDefined = 0x4,
        ActivityPresent = 0x10,
        LatencyValid = 0x20,            // not used
        NewAwave = 0x40,                // not used
    }

}
