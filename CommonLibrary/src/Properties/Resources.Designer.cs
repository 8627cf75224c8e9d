namespace CommonLibrary.Properties {
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("CommonLibrary.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、すべての resource lookup に対する現在のスレッドの CurrentUICulture
        ///   プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string COM_0101_01_LBLPatientCommon_Label_PatientID {
            get {
                return ResourceManager.GetString("COM_0101_01_LBLPatientCommon_Label_PatientID", resourceCulture);
            }
        }
        
        internal static string COM_0101_01_LBLPatientCommon_Label_PatientID_Search {
            get {
                return ResourceManager.GetString("COM_0101_01_LBLPatientCommon_Label_PatientID_Search", resourceCulture);
            }
        }
        
        internal static string COM_0101_02_LBLPatientCommon_Label_PatientName {
            get {
                return ResourceManager.GetString("COM_0101_02_LBLPatientCommon_Label_PatientName", resourceCulture);
            }
        }
        
        internal static string COM_0101_02_LBLPatientCommon_Label_PatientName_Search {
            get {
                return ResourceManager.GetString("COM_0101_02_LBLPatientCommon_Label_PatientName_Search", resourceCulture);
            }
        }
        
        internal static string COM_0101_03_LBLPatientCommon_Label_Gender {
            get {
                return ResourceManager.GetString("COM_0101_03_LBLPatientCommon_Label_Gender", resourceCulture);
            }
        }
        
        internal static string COM_0101_04_LBLPatientCommon_Label_BirthDate {
            get {
                return ResourceManager.GetString("COM_0101_04_LBLPatientCommon_Label_BirthDate", resourceCulture);
            }
        }
        
        internal static string COM_0101_05_LBLPatientCommon_Label_BirthDateLong {
            get {
                return ResourceManager.GetString("COM_0101_05_LBLPatientCommon_Label_BirthDateLong", resourceCulture);
            }
        }
        
        internal static string COM_0101_06_LBLPatientCommon_Label_Y {
            get {
                return ResourceManager.GetString("COM_0101_06_LBLPatientCommon_Label_Y", resourceCulture);
            }
        }
        
        internal static string COM_0101_07_LBLPatientCommon_Label_M {
            get {
                return ResourceManager.GetString("COM_0101_07_LBLPatientCommon_Label_M", resourceCulture);
            }
        }
        
        internal static string COM_0101_08_LBLPatientCommon_Label_D {
            get {
                return ResourceManager.GetString("COM_0101_08_LBLPatientCommon_Label_D", resourceCulture);
            }
        }
        
        internal static string COM_0101_09_LBLPatientCommon_Label_Age {
            get {
                return ResourceManager.GetString("COM_0101_09_LBLPatientCommon_Label_Age", resourceCulture);
            }
        }
        
        internal static string COM_0101_10_LBLPatientCommon_Label_HeightCm {
            get {
                return ResourceManager.GetString("COM_0101_10_LBLPatientCommon_Label_HeightCm", resourceCulture);
            }
        }
        
        internal static string COM_0101_11_LBLPatientCommon_Label_WeightKg {
            get {
                return ResourceManager.GetString("COM_0101_11_LBLPatientCommon_Label_WeightKg", resourceCulture);
            }
        }
        
        internal static string COM_0101_12_LBLPatientCommon_Label_HeightFtin {
            get {
                return ResourceManager.GetString("COM_0101_12_LBLPatientCommon_Label_HeightFtin", resourceCulture);
            }
        }
        
        internal static string COM_0101_13_LBLPatientCommon_Label_WeightLb {
            get {
                return ResourceManager.GetString("COM_0101_13_LBLPatientCommon_Label_WeightLb", resourceCulture);
            }
        }
        
        internal static string COM_0101_14_LBLPatientCommon_Label_Height {
            get {
                return ResourceManager.GetString("COM_0101_14_LBLPatientCommon_Label_Height", resourceCulture);
            }
        }
        
        internal static string COM_0101_15_LBLPatientCommon_Label_Weight {
            get {
                return ResourceManager.GetString("COM_0101_15_LBLPatientCommon_Label_Weight", resourceCulture);
            }
        }
        
        internal static string COM_0101_16_LBLPatientCommon_Label_Cm {
            get {
                return ResourceManager.GetString("COM_0101_16_LBLPatientCommon_Label_Cm", resourceCulture);
            }
        }
        
        internal static string COM_0101_17_LBLPatientCommon_Label_Kg {
            get {
                return ResourceManager.GetString("COM_0101_17_LBLPatientCommon_Label_Kg", resourceCulture);
            }
        }
        
        internal static string COM_0101_18_LBLPatientCommon_Label_Ftin {
            get {
                return ResourceManager.GetString("COM_0101_18_LBLPatientCommon_Label_Ftin", resourceCulture);
            }
        }
        
        internal static string COM_0101_19_LBLPatientCommon_Label_Lb {
            get {
                return ResourceManager.GetString("COM_0101_19_LBLPatientCommon_Label_Lb", resourceCulture);
            }
        }
        
        internal static string COM_0101_20_LBLPatientCommon_Label_Name {
            get {
                return ResourceManager.GetString("COM_0101_20_LBLPatientCommon_Label_Name", resourceCulture);
            }
        }
        
        internal static string COM_0101_21_LBLPatientCommon_Label_Age2 {
            get {
                return ResourceManager.GetString("COM_0101_21_LBLPatientCommon_Label_Age2", resourceCulture);
            }
        }
        
        internal static string COM_0101_22_LBLPatientCommon_Label_Id {
            get {
                return ResourceManager.GetString("COM_0101_22_LBLPatientCommon_Label_Id", resourceCulture);
            }
        }
        
        internal static string COM_0201_01_LBLSeverity_Label_SeverityNormal {
            get {
                return ResourceManager.GetString("COM_0201_01_LBLSeverity_Label_SeverityNormal", resourceCulture);
            }
        }
        
        internal static string COM_0201_02_LBL_Label_SeverityNormalAMP {
            get {
                return ResourceManager.GetString("COM_0201_02_LBL_Label_SeverityNormalAMP", resourceCulture);
            }
        }
        
        internal static string COM_0201_03_LBL_Label_SeverityNormalCV {
            get {
                return ResourceManager.GetString("COM_0201_03_LBL_Label_SeverityNormalCV", resourceCulture);
            }
        }
        
        internal static string COM_0202_01_LBLSeverity_Label_SeverityMild {
            get {
                return ResourceManager.GetString("COM_0202_01_LBLSeverity_Label_SeverityMild", resourceCulture);
            }
        }
        
        internal static string COM_0202_02_LBLSeverity_Label_SeverityMildAMP {
            get {
                return ResourceManager.GetString("COM_0202_02_LBLSeverity_Label_SeverityMildAMP", resourceCulture);
            }
        }
        
        internal static string COM_0202_03_LBLSeverity_Label_SeverityMildCV {
            get {
                return ResourceManager.GetString("COM_0202_03_LBLSeverity_Label_SeverityMildCV", resourceCulture);
            }
        }
        
        internal static string COM_0203_01_LBLSeverity_Label_SeverityModerate {
            get {
                return ResourceManager.GetString("COM_0203_01_LBLSeverity_Label_SeverityModerate", resourceCulture);
            }
        }
        
        internal static string COM_0203_02_LBLSeverity_Label_SeverityModerateAMP {
            get {
                return ResourceManager.GetString("COM_0203_02_LBLSeverity_Label_SeverityModerateAMP", resourceCulture);
            }
        }
        
        internal static string COM_0203_03_LBLSeverity_Label_SeverityModerateCV {
            get {
                return ResourceManager.GetString("COM_0203_03_LBLSeverity_Label_SeverityModerateCV", resourceCulture);
            }
        }
        
        internal static string COM_0204_01_LBLSeverity_Label_SeveritySevere {
            get {
                return ResourceManager.GetString("COM_0204_01_LBLSeverity_Label_SeveritySevere", resourceCulture);
            }
        }
        
        internal static string COM_0205_01_LBLSeverity_Label_SeverityUndetectable {
            get {
                return ResourceManager.GetString("COM_0205_01_LBLSeverity_Label_SeverityUndetectable", resourceCulture);
            }
        }
        
        internal static string COM_0205_01_LBLSeverity_Label_SeverityUndetected {
            get {
                return ResourceManager.GetString("COM_0205_01_LBLSeverity_Label_SeverityUndetected", resourceCulture);
            }
        }
        
        internal static string COM_0206_01_LBLSeverity_Label_SeverityError {
            get {
                return ResourceManager.GetString("COM_0206_01_LBLSeverity_Label_SeverityError", resourceCulture);
            }
        }
        
        internal static string COM_0207_01_LBLSeverity_Label_SeverityNoStudy {
            get {
                return ResourceManager.GetString("COM_0207_01_LBLSeverity_Label_SeverityNoStudy", resourceCulture);
            }
        }
        
        internal static string COM_0301_01_LBLStudiesCommon_Label_TestDate {
            get {
                return ResourceManager.GetString("COM_0301_01_LBLStudiesCommon_Label_TestDate", resourceCulture);
            }
        }
        
        internal static string COM_0301_02_LBLStudiesCommon_Label_Interpretation {
            get {
                return ResourceManager.GetString("COM_0301_02_LBLStudiesCommon_Label_Interpretation", resourceCulture);
            }
        }
        
        internal static string COM_0301_03_LBLStudiesCommon_Label_Physician {
            get {
                return ResourceManager.GetString("COM_0301_03_LBLStudiesCommon_Label_Physician", resourceCulture);
            }
        }
        
        internal static string COM_0301_03_LBLStudiesCommon_Label_Physician2 {
            get {
                return ResourceManager.GetString("COM_0301_03_LBLStudiesCommon_Label_Physician2", resourceCulture);
            }
        }
        
        internal static string COM_0301_03_LBLStudiesCommon_Label_Sama {
            get {
                return ResourceManager.GetString("COM_0301_03_LBLStudiesCommon_Label_Sama", resourceCulture);
            }
        }
        
        internal static string COM_0301_03_LBLStudiesCommon_Label_Technician {
            get {
                return ResourceManager.GetString("COM_0301_03_LBLStudiesCommon_Label_Technician", resourceCulture);
            }
        }
        
        internal static string COM_0301_04_LBLStudiesCommon_Label_Practice {
            get {
                return ResourceManager.GetString("COM_0301_04_LBLStudiesCommon_Label_Practice", resourceCulture);
            }
        }
        
        internal static string COM_0301_05_LBLStudiesCommon_Label_Notes {
            get {
                return ResourceManager.GetString("COM_0301_05_LBLStudiesCommon_Label_Notes", resourceCulture);
            }
        }
        
        internal static string COM_0901_01_LBLCommon_Label_Save {
            get {
                return ResourceManager.GetString("COM_0901_01_LBLCommon_Label_Save", resourceCulture);
            }
        }
        
        internal static string COM_0901_01_LBLCommon_Label_SaveChanges {
            get {
                return ResourceManager.GetString("COM_0901_01_LBLCommon_Label_SaveChanges", resourceCulture);
            }
        }
        
        internal static string COM_0901_02_LBLCommon_Label_Cancel {
            get {
                return ResourceManager.GetString("COM_0901_02_LBLCommon_Label_Cancel", resourceCulture);
            }
        }
        
        internal static string COM_0901_03_LBLCommon_Label_Select {
            get {
                return ResourceManager.GetString("COM_0901_03_LBLCommon_Label_Select", resourceCulture);
            }
        }
        
        internal static string COM_0901_04_LBLCommon_Label_EnCodeString {
            get {
                return ResourceManager.GetString("COM_0901_04_LBLCommon_Label_EnCodeString", resourceCulture);
            }
        }
        
        internal static string COM_0901_05_LBLCommon_Label_SignString {
            get {
                return ResourceManager.GetString("COM_0901_05_LBLCommon_Label_SignString", resourceCulture);
            }
        }
        
        internal static string COM_9901_01_DOCManual_Software {
            get {
                return ResourceManager.GetString("COM_9901_01_DOCManual_Software", resourceCulture);
            }
        }
        
        internal static string COM_9901_02_DOCManual_NormativeData {
            get {
                return ResourceManager.GetString("COM_9901_02_DOCManual_NormativeData", resourceCulture);
            }
        }
        
        internal static string COM_9901_03_DOCManual_CsvOutput {
            get {
                return ResourceManager.GetString("COM_9901_03_DOCManual_CsvOutput", resourceCulture);
            }
        }
        
        internal static string COM_9901_04_DOCManual_TroubleShooting {
            get {
                return ResourceManager.GetString("COM_9901_04_DOCManual_TroubleShooting", resourceCulture);
            }
        }
        
        internal static string COM_9901_05_DOCManual_CorrectlyMeasure {
            get {
                return ResourceManager.GetString("COM_9901_05_DOCManual_CorrectlyMeasure", resourceCulture);
            }
        }
    }
}
