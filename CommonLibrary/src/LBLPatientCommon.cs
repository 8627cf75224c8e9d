/*
 * Holds the patient-related screen labels as public static strings, each filled from a
 * CommonLibrary.Properties.Resources entry. Resources leaves its culture null unless it is set, so
 * ResourceManager looks each string up in the current thread's UI culture. The fields are read
 * once, when the class is initialized, no later than the first access to any of them.
 * SLCultureInfo.SetCulture therefore has to run before that first access, or the labels keep the
 * earlier language. The fields are not readonly, and LBLStudiesCommon inherits them, so
 * LBLStudiesCommon.PATIENT_ID names this same field.
 */
namespace CommonLibrary {
    /// <summary>
    /// 患者関連共通用
    /// </summary>
    public class LBLPatientCommon {
        //　患者ID
        public static string PATIENT_ID = Properties.Resources.COM_0101_01_LBLPatientCommon_Label_PatientID;
        //　患者ID
        public static string PATIENT_ID_SEARCH = Properties.Resources.COM_0101_01_LBLPatientCommon_Label_PatientID_Search;
        //　患者氏名
        public static string PATIENT_NAME = Properties.Resources.COM_0101_02_LBLPatientCommon_Label_PatientName;
        //　患者氏名
        public static string PATIENT_NAME_SEARCH = Properties.Resources.COM_0101_02_LBLPatientCommon_Label_PatientName_Search;
        //　性別
        public static string GENDER = Properties.Resources.COM_0101_03_LBLPatientCommon_Label_Gender;
        //　生年月日
        public static string BIRTH = Properties.Resources.COM_0101_04_LBLPatientCommon_Label_BirthDate;
        //　生年月日(西暦)
        public static string BIRTH_LONG = Properties.Resources.COM_0101_05_LBLPatientCommon_Label_BirthDateLong;
        //　生年月日(Y)
        public static string BIRTH_DATE_Y = Properties.Resources.COM_0101_06_LBLPatientCommon_Label_Y;
        //　生年月日(M)
        public static string BIRTH_DATE_M = Properties.Resources.COM_0101_07_LBLPatientCommon_Label_M;
        //　生年月日(D)
        public static string BIRTH_DATE_D = Properties.Resources.COM_0101_08_LBLPatientCommon_Label_D;
        //　年齢
        public static string AGE = Properties.Resources.COM_0101_09_LBLPatientCommon_Label_Age;
        //　身長(cm)
        public static string HEIGHT_CM = Properties.Resources.COM_0101_10_LBLPatientCommon_Label_HeightCm;
        //　体重(kg)
        public static string WEIGHT_KG = Properties.Resources.COM_0101_11_LBLPatientCommon_Label_WeightKg;
        //　身長(ft/in)
        public static string HEIGHT_FTIN = Properties.Resources.COM_0101_12_LBLPatientCommon_Label_HeightFtin;
        //　体重(lb)
        public static string WEIGHT_LB = Properties.Resources.COM_0101_13_LBLPatientCommon_Label_WeightLb;
        //　身長
        public static string HEIGHT = Properties.Resources.COM_0101_14_LBLPatientCommon_Label_Height;
        //　体重
        public static string WEIGHT = Properties.Resources.COM_0101_15_LBLPatientCommon_Label_Weight;
        //　cm
        public static string CM = Properties.Resources.COM_0101_16_LBLPatientCommon_Label_Cm;
        //　kg
        public static string KG = Properties.Resources.COM_0101_17_LBLPatientCommon_Label_Kg;
        //　ft/in
        public static string FTIN = Properties.Resources.COM_0101_18_LBLPatientCommon_Label_Ftin;
        //　lb
        public static string LB = Properties.Resources.COM_0101_19_LBLPatientCommon_Label_Lb;
        //　名前
        public static string NAME = Properties.Resources.COM_0101_20_LBLPatientCommon_Label_Name;
        //　年齢
        public static string AGE2 = Properties.Resources.COM_0101_21_LBLPatientCommon_Label_Age2;
        //　ID
        public static string ID = Properties.Resources.COM_0101_22_LBLPatientCommon_Label_Id;

        /// <summary>
        /// These three read keys from the study section (COM_0301_03) but are declared here.
        /// Through inheritance they are also reachable as LBLStudiesCommon.PHYSCIAN2,
        /// LBLStudiesCommon.TECHNICIAN and LBLStudiesCommon.Sama.
        /// </summary>
        public static string PHYSCIAN2 = Properties.Resources.COM_0301_03_LBLStudiesCommon_Label_Physician2;
        /// <summary>
        /// TECHNICIAN and Sama share the COM_0301_03 number with PHYSCIAN2 but each reads its own
        /// resource key, so each can hold its own text.
        /// </summary>
        public static string TECHNICIAN = Properties.Resources.COM_0301_03_LBLStudiesCommon_Label_Technician;
        public static string Sama = Properties.Resources.COM_0301_03_LBLStudiesCommon_Label_Sama;
    }
}
