/*
 * Declares storage operations for StudyUpload records: create one, list those needing upload, find
 * one by map instance id, and save changes.
 */
using System.Collections.Generic;
using DPNCheck.Repository.Models;

namespace DPNCheck.Repository.Interfaces
{
    public interface IStudyUploadRepository
    {
        void CreateStudyUpload(StudyUpload studyUpload);
        List<StudyUpload> GetStudiesNeedingUpload();
        StudyUpload GetStudyUploadByMapInstanceId(string mapInstanceId);
        void UpdateStudyUpload(StudyUpload studyToMark);
    }
}
