/*
 * Switches the current thread's UI and formatting cultures to a named culture; a null or empty
 * name leaves both unchanged, and an unknown name throws CultureNotFoundException.
 */
namespace CommonLibrary {
    /// <summary>
    /// 環境カルチャを処理する静的クラス
    /// </summary>
    public static class SLCultureInfo {
        /// <summary>
        /// 第1引数のカルチャを処理する静的メソッド
        /// </summary>
        /// <param name="str_Culture"></param>
        public static void SetCulture(string str_Culture) {
            //　引数即時判定
            if (!string.IsNullOrEmpty(str_Culture)) {
                //　この段階で環境カルチャが設定される
                System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(str_Culture);
                // CreateSpecificCulture turns a neutral name such as "ja" into ja-JP for
                // formatting.
                System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(str_Culture);
            }
        }
    }
}
