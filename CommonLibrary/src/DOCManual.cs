namespace CommonLibrary {
    /// <summary>
    /// 操作マニュアル用定数
    /// </summary>
    public static class DOCManual {
        //著作権
        public static string Software = Properties.Resources.COM_9901_01_DOCManual_Software;
        // NCS 正常値データについて
        public static string NormativeData = Properties.Resources.COM_9901_02_DOCManual_NormativeData;
        // CSV ファイルへの出力
        public static string CsvOutput = Properties.Resources.COM_9901_03_DOCManual_CsvOutput;
        // トラブルシューティング
        public static string TroubleShooting = Properties.Resources.COM_9901_04_DOCManual_TroubleShooting;
        // 正しい測定時のNCS値の推検値
        public static string CorrectlyMeasure = Properties.Resources.COM_9901_05_DOCManual_CorrectlyMeasure;
    }
}
