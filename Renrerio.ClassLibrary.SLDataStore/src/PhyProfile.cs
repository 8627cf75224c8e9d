using Renrerio.ClassLibrary.SLDataStore.Interfaces;

namespace Renrerio.ClassLibrary.SLDataStore
{
    /// <summary>
    /// This class holds the necessary Physician profile information used as
    /// part of the header block for a test results file.
    /// </summary>
    public class PhyProfile : IProfile
    {
        /// <summary>
        /// This is plain data with no validation, so every string may be null or empty.
        /// </summary>
        public int Id { get; set; }
        public string Name { get; set; }
        public string PracticeName { get; set; }
        public string Addr1 { get; set; }
        public string Addr2 { get; set; }
        public string Addr3 { get; set; }
        public string Technician { get; set; }
        public string NPINumber { get; set; }
        public bool IsDefault { get; set; }
        public bool IsTechnicianIncluded { get; set; }
    }//end of class PhyProfile
}//end of namespace
