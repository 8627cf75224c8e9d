using Renrerio.ClassLibrary.SLDataStore;

namespace Renrerio.ClassLibrary.HL7MessageHandler
{
    /// <summary>
    /// Static input shared by the whole process. It must be filled before SetMessage runs, and
    /// concurrent builds would overwrite each other's data.
    /// </summary>
    public static class EMRDataObject  //This is the most elegant way I can imagine to pass data to this .net dll.  Using the system clipboard is 2nd.
    {
        public static EMRExportData Data;
        public static string NameOfPdfReport;
        /// <summary>
        /// This is placed unchanged into the PDF OBX, so it must already be Base64 text.
        /// </summary>
        public static string Base64EncodedStringOfPdfReport;
    }
}
