namespace Renrerio.DataContracts
{
    /// <summary>
    /// Better name for this enum == 'EhrExportStatus'
    /// </summary>
    public enum EHRExportStatus : byte 
    {
        /// <summary>
        /// Zero is the default, so a record that was never touched reads as no export attempted.
        /// </summary>
        NoExportAttempted = 0,
        ExportSuccess = 1,
        ExportFailure = 2,
    }
}
