namespace Renrerio.ClassLibrary.SLReportLib {
    /// <summary>
    /// data type to store the interpretation result
    /// </summary>
    public enum Interpretation : byte { Null = 0, Normal = 1, MildDpn = 2, ModerateDpn = 3, SevereDpn = 4, Other = 5 };

}
