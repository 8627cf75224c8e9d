/*
 * Upload states for a StudyUpload, stored as integers; NeedsUpload is 0.
 */
namespace DPNCheck.Repository.Models
{
    public enum StudyUploadStatus
    {
        NeedsUpload,
        UploadSuccess,
        UploadFailure
    }
}
