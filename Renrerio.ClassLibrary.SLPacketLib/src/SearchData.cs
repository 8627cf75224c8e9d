/*
 * Flattens a MemoryMap into a summary record of subject, test date, staff, practice, device and
 * export and review status, for searching and listing. A record is built from a file, which is
 * opened without locking, or from a map that is already loaded, or it is left empty. The
 * constructors that take a map keep it in SourceMap and fill the fields through LoadData. Age is
 * computed on each read from DOB and TestOn through CalcAge, so it follows later changes to
 * either.
 */
using System;
using System.IO;

namespace Renrerio.ClassLibrary.SLPacketLib
{
    public class SearchData
    {
        public string Id { get; set; }
        public string LastName { get; set; }
        public string FirstName { get; set; }
        public DataContracts.Gender Gender { get; set; }
        public DateTime? DOB { get; set; }
        /// <summary>
        /// Truncates the fractional years from CalcAge to a byte, so 29.92 becomes 29; with no DOB
        /// the age is zero.
        /// </summary>
        public Byte Age { get { return (byte)(DOB != null ? SearchData.CalcAge((DateTime)DOB, TestOn) : 0); } }
        public float Height { get; set; }
        public float Weight { get; set; }
        public Byte Nerve { get; set; }
        public string SourceFile { get; set; }
        public DateTime TestOn { get; set; }
        public string Physician { get; set; }
        public string Technician { get; set; }
        public string Practice { get; set; }
        public int DeviceSN { get; set; }
        public int DeviceTestOrdinal { get; set; }
        public bool IsExportedToFile { get; set; }
        public bool IsEHRExportSuccess { get; set; }
        public bool IsEHRExportFailure { get; set; }
        public bool IsPulsePosted { get; set; }

        public ReviewRequestState RequestState { get; set; }

        public MemoryMap SourceMap { get { return _sourceMap; } }
        private MemoryMap _sourceMap;

        /// <summary>
        /// Any failure opening or reading the file is rethrown with a localized message that holds
        /// the file name and the original message, and the original becomes the inner exception.
        /// </summary>
        public SearchData(FileInfo fileInfo)
        {
            try
            {
                MemoryMap memoryMap = new MemoryMap(fileInfo.FullName, false/*do not lock the file*/);
                _sourceMap = memoryMap;
                LoadData(memoryMap);
            }
            catch (Exception exc)
            {
                throw new Exception(string.Format(Resources.Localization.Language.s_FileException, fileInfo.Name, exc.Message), exc);
            }
        }

        /// <summary>
        /// Unlike the file constructor, errors from LoadData pass through unwrapped; a null map
        /// leaves every field at its default.
        /// </summary>
        public SearchData(MemoryMap map)
        {
            _sourceMap = map;
            LoadData(map);
        }

        /// <summary>
        /// Leaves SourceMap null and every field at its default, for callers that set the
        /// properties themselves.
        /// </summary>
        public SearchData()
        {

        }

        /// <summary>
        /// Returns age in fractional years, counting the days since the last birthday over 365, or
        /// NaN when asOf is not after birthday.
        /// </summary>
        public static double CalcAge(DateTime birthday, DateTime asOf)
        {
            double result = Double.NaN;
            if (asOf > birthday)
            {
                int years = asOf.Year - birthday.Year;
                // The birthday is not reached yet this year, so step back a year and add the
                // fraction already elapsed. Example: born on day 60 and asOf on day 31 thirty
                // years later gives 29 + (365 − 29)/365 ≈ 29.92.
                if (asOf.DayOfYear < birthday.DayOfYear)
                {
                    int daysToBirthday = birthday.DayOfYear - asOf.DayOfYear;
                    years--;
                    result = years + ((365 - daysToBirthday) / 365.0f);
                }
                else
                {
                    // The birthday is reached or passed; a zero offset means asOf falls on the
                    // birthday itself, and the result is whole years.
                    int offset = asOf.DayOfYear - birthday.DayOfYear;
                    if (offset > 0)
                    {
                        result = years + (offset / 365.0);
                    }
                    else
                    {
                        result = years;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Copies fields out of the map; a null map returns at once and leaves every property
        /// unchanged.
        /// </summary>
        public void LoadData(MemoryMap mapSL)
        {
            if (mapSL == null)
                return;

            var subject = mapSL.PktSubject;
            Id = subject.Id.Trim();
            FirstName = subject.FirstName;
            LastName = subject.LastName;
            Gender = (DataContracts.Gender)subject.Gender;
            Height = subject.Height;
            Weight = subject.Weight;
            TestOn = mapSL.StudyDate;
            Physician = mapSL.PktSubject.Physician;
            Technician = mapSL.PktSubject.Technician;
            Practice = mapSL.PktSettings.PracticeName;
            DOB = subject.DOB;
            Nerve = DataContracts.SearchRecord.DEFAULT_NERVE; // 2021-08-31: No longer stored in packet
            SourceFile = mapSL.FileName;
            IsEHRExportSuccess = mapSL.PktSettings.EHRExportStatus == (byte)DataContracts.EHRExportStatus.ExportSuccess;
            IsEHRExportFailure = mapSL.PktSettings.EHRExportStatus == (byte)DataContracts.EHRExportStatus.ExportFailure;
            // With no review results packet the state is NA rather than null.
            RequestState = mapSL.PktReviewResults == null ? ReviewRequestState.NA : mapSL.PktReviewResults.State;
            var nbrTests = mapSL.Count;
            // Device serial and ordinal start from the last test; a serial that does not parse as
            // an integer gives DeviceSN zero.
            if (mapSL.Count > 0)
            {
                string sn = mapSL[mapSL.Count - 1].PktDevice.SerialNbr;
                int sn_int; DeviceSN = (Int32.TryParse(sn, out sn_int)) ? sn_int : 0;
                DeviceTestOrdinal = mapSL[mapSL.Count - 1].PktDevice.LifeTimeTestOrdinal;
                // Raises DeviceTestOrdinal to the highest lifetime ordinal among the tests that
                // share the last test's serial, and counts down once for each test whose pulse is
                // already recorded.
                foreach (var test in mapSL)
                {
                    if (test.PktDevice.SerialNbr == sn && test.PktDevice.LifeTimeTestOrdinal > DeviceTestOrdinal)
                        DeviceTestOrdinal = test.PktDevice.LifeTimeTestOrdinal;
                    if (test.PktDevice.IsPulseRecorded)
                        nbrTests--;
                }
            }
            else
            {
                DeviceSN = 0;
                DeviceTestOrdinal = 0;
            }
            // IsPulsePosted is true only when every test has its pulse recorded, and with no tests
            // nbrTests is zero, so it is true then as well. Example: three tests with two recorded
            // leave one, which gives false.
            if (nbrTests > 0)
                IsPulsePosted = false;
            else
                IsPulsePosted = true;
        }
    }
}
