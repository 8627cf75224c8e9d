using System;

/// <summary>
/// Report-Time Options
/// </summary>
namespace Renrerio.DataContracts
{
	/// <summary>
	/// The low bits choose report content. The bits from 256 up are feature switches, and bit 24 is
	/// kept apart from both groups.
	/// </summary>
	[Flags]
	[Serializable]
    public enum AdvRptOptions
    {
        None = 0,
        Findings = 1, //aka "Synopsis"
        Longitudinal = 2, //aka "Modality Tables"
        AlwaysEmg = 4, //New
        AlwaysQC = 8, //New
        AlwaysDemo = 16, //New
        ReferenceStatements = 32,        
        
        //These are the CPCi-side feature-flag bits to be turned on/off.
        AutoProv = 256,
        AftrHrsAutoProv = 512,
		AutoEscalate = 1024,
		QcOverride = 2048,
		EncryptedReport = 4096,
		NoReportFaxEmail = 8192,
        EnableStudyEditing = 1 << 24,
    }
}
