namespace CommonLibrary {
    /// <summary>
    /// 共通用
    /// </summary>
    public static class LBLCommon {
        //　保存
        public static string SAVE = Properties.Resources.COM_0901_01_LBLCommon_Label_Save;

        // 変更を保存
        public static string SAVE_CHANGES = Properties.Resources.COM_0901_01_LBLCommon_Label_SaveChanges;

        //　キャンセル
        public static string CANCEL = Properties.Resources.COM_0901_02_LBLCommon_Label_Cancel;

        //　選択
        public static string SELECT = Properties.Resources.COM_0901_03_LBLCommon_Label_Select;

        //暗号化
        public static string ENCODE_STRING = Properties.Resources.COM_0901_04_LBLCommon_Label_EnCodeString;
        //データ配置
        public static string SIGN_STRING = Properties.Resources.COM_0901_05_LBLCommon_Label_SignString;
    }
}
