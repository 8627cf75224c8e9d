/*
 * Adds study labels to the patient labels inherited from LBLPatientCommon, so one class name
 * reaches both sets.
 */
namespace CommonLibrary {
    /// <summary>
    /// 検査関連共通用
    /// </summary>
    public class LBLStudiesCommon : LBLPatientCommon {

        //　検査日
        public static string TEST_DATE = Properties.Resources.COM_0301_01_LBLStudiesCommon_Label_TestDate;
        /// <summary>
        /// Like TEST_DATE, these read their text once, in the UI culture current when the class is
        /// initialized.
        /// </summary>
        public static string INTERPRETATION = Properties.Resources.COM_0301_02_LBLStudiesCommon_Label_Interpretation;
        public static string PHYSCIAN = Properties.Resources.COM_0301_03_LBLStudiesCommon_Label_Physician;
        public static string PRACTICE = Properties.Resources.COM_0301_04_LBLStudiesCommon_Label_Practice;
        public static string NOTES = Properties.Resources.COM_0301_05_LBLStudiesCommon_Label_Notes;
    }
}
