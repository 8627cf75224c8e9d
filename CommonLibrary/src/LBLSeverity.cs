/*
 * Holds the severity-category labels as static strings, read from Resources in the thread's UI
 * culture once, when the class is initialized, so the culture must be set before first use.
 * NORMAL, MILD and MODERATE each have a plain label plus AMP and CV variants, while SEVERE,
 * UNDETECTED, UNDETECTABLE, ERROR and NOSTUDY have one label each.
 */
namespace CommonLibrary {
    /// <summary>
    /// 状態(状態区分用)
    /// </summary>
    public static class LBLSeverity {

        // 正常(NORMAL)
        public static string NORMAL = Properties.Resources.COM_0201_01_LBLSeverity_Label_SeverityNormal;
        // 正常(AMP)
        public static string NORMAL_AMP = Properties.Resources.COM_0201_02_LBL_Label_SeverityNormalAMP;
        // 正常(CV)
        public static string NORMAL_CV = Properties.Resources.COM_0201_03_LBL_Label_SeverityNormalCV;
        // 軽度(MILD)
        public static string MILD = Properties.Resources.COM_0202_01_LBLSeverity_Label_SeverityMild;
        // 軽度(AMP)
        public static string MILD_AMP = Properties.Resources.COM_0202_02_LBLSeverity_Label_SeverityMildAMP;
        // 軽度(CV)
        public static string MILD_CV = Properties.Resources.COM_0202_03_LBLSeverity_Label_SeverityMildCV;
        // 中度(MODERATE)
        public static string MODERATE = Properties.Resources.COM_0203_01_LBLSeverity_Label_SeverityModerate;
        // 中度(AMP)
        public static string MODERATE_AMP = Properties.Resources.COM_0203_02_LBLSeverity_Label_SeverityModerateAMP;
        // 中度(CV)
        public static string MODERATE_CV = Properties.Resources.COM_0203_03_LBLSeverity_Label_SeverityModerateCV;
        // 重度(SEVERE)
        public static string SEVERE = Properties.Resources.COM_0204_01_LBLSeverity_Label_SeveritySevere;
        // 未検出(UNDETECTED)
        public static string UNDETECTED = Properties.Resources.COM_0205_01_LBLSeverity_Label_SeverityUndetected;
        /// <summary>
        /// UNDETECTABLE shares the COM_0205_01 number with UNDETECTED but reads its own key,
        /// SeverityUndetectable, so the two labels can differ and are not interchangeable.
        /// </summary>
        public static string UNDETECTABLE = Properties.Resources.COM_0205_01_LBLSeverity_Label_SeverityUndetectable;
        // エラー(ERROR)
        public static string ERROR = Properties.Resources.COM_0206_01_LBLSeverity_Label_SeverityError;
        // 未検査(NO STUDY)
        public static string NOSTUDY = Properties.Resources.COM_0207_01_LBLSeverity_Label_SeverityNoStudy;
    }
}
