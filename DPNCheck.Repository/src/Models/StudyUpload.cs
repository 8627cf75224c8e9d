/*
 * Persisted record of one study, holding patient details, per-side nerve measurements, test counts
 * and its upload state; the repository finds it by MapInstanceId and queues it by UploadStatus.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace DPNCheck.Repository.Models
{
    public class StudyUpload
    {
        /// <summary>
        /// Database-generated key; UpdateStudyUpload never copies it, so it stays fixed after
        /// creation.
        /// </summary>
        [Key]
        public int Id { get; set; }
        public int? CloudId { get; set; }
        /// <summary>
        /// Lookup key the repository uses for reads and updates; nothing here enforces uniqueness,
        /// so when rows share a value the lookups take whichever row comes first.
        /// </summary>
        public string MapInstanceId { get; set; }
        /// <summary>
        /// Rows in NeedsUpload or UploadFailure are both returned as pending work.
        /// </summary>
        public StudyUploadStatus UploadStatus { get; set; }
        public int? Age { get; set; }
        public string Gender { get; set; }
        public float? Height { get; set; }
        public float? Weight { get; set; }
        public string TechnicianName { get; set; }
        public string PhysicianName { get; set; }
        public string PhysicianNPI { get; set; }
        public float? TemperatureLeft { get; set; }
        public float? TemperatureRight { get; set; }
        public bool IsLeftUndetectable { get; set; }
        public bool IsRightUndetectable { get; set; }
        public float? AmplitudeLeft { get; set; }
        public float? AmplitudeRight { get; set; }
        public float? CVLeft { get; set; }
        public float? CVRight { get; set; }
        public string TypeNormalLimit { get; set; }
        public ushort? AmplitudeNormalLimit { get; set; }
        public ushort? CVNormalLimit { get; set; }
        public string ManualInterpretation { get; set; }
        public string DeviceSerialNumber { get; set; }
        public uint? TotalTestCountLeft { get; set; }
        public uint? GoodTestCountLeft { get; set; }
        public uint? BadTestCountLeft { get; set; }
        public uint? TotalTestCountRight { get; set; }
        public uint? GoodTestCountRight { get; set; }
        public uint? BadTestCountRight { get; set; }
        public DateTime StudyDate { get; set; }
    }
}
