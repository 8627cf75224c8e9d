/*
 * Stores and reads StudyUpload records, opening a fresh DataContext from the shared options
 * builder on each call and disposing it before returning. Callers create a record once, fetch
 * pending or specific records, then write changed values back through UpdateStudyUpload, which
 * matches rows by MapInstanceId. Returned objects are no longer tracked, so edits to them persist
 * only through that update method.
 */
using DPNCheck.Repository.Interfaces;
using DPNCheck.Repository.Models;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DPNCheck.Repository.Repositories
{
    public class StudyUploadRepository : IStudyUploadRepository
    {
        /// <summary>
        /// Read afresh on every call, so each context gets the builder's current options; with no
        /// provider set, DataContext falls back to its SQLite file.
        /// </summary>
        private readonly DbContextOptionsBuilder<DataContext> dbContextOptionsBuilder;
        public StudyUploadRepository(DbContextOptionsBuilder<DataContext> dbContextOptionsBuilder)
        {
            this.dbContextOptionsBuilder = dbContextOptionsBuilder;
        }

        public void CreateStudyUpload(StudyUpload studyUpload)
        {
            using(var context = new DataContext(this.dbContextOptionsBuilder.Options))
            {
                context.StudyUploads.Add(studyUpload);
                // Saving inserts the row and fills the generated Id on the passed object.
                context.SaveChanges();
            }
        }

        public List<StudyUpload> GetStudiesNeedingUpload()
        {
            using (var context = new DataContext(this.dbContextOptionsBuilder.Options))
            {
                // Failed uploads are retried by being returned alongside never-uploaded ones;
                // ToList runs the query before the context is disposed.
                return context.StudyUploads.Where(su => su.UploadStatus == StudyUploadStatus.NeedsUpload || su.UploadStatus == StudyUploadStatus.UploadFailure).ToList();
            }
        }

        public StudyUpload GetStudyUploadByMapInstanceId(string mapInstanceId)
        {
            using (var context = new DataContext(this.dbContextOptionsBuilder.Options))
            {
                // Returns null when no row matches, and one arbitrary row when several share the
                // id.
                return context.StudyUploads.Where(su => su.MapInstanceId == mapInstanceId).FirstOrDefault();
            }
        }

        public void UpdateStudyUpload(StudyUpload studyToMark)
        {
            using (var context = new DataContext(this.dbContextOptionsBuilder.Options))
            {
                // The match is on MapInstanceId rather than Id, so the incoming object needs no
                // key of its own.
                var existingStudy = context.StudyUploads.Where(su => su.MapInstanceId.Equals(studyToMark.MapInstanceId)).FirstOrDefault();
                // An unmatched MapInstanceId is ignored silently: nothing is inserted and no error
                // is raised.
                if(existingStudy != null)
                {
                    // Every column except Id and MapInstanceId is overwritten, nulls included, so
                    // callers must pass a fully populated object rather than only the changed
                    // fields.
                    existingStudy.CloudId = studyToMark.CloudId;
                    existingStudy.UploadStatus = studyToMark.UploadStatus;
                    existingStudy.Age = studyToMark.Age;
                    existingStudy.Gender = studyToMark.Gender;
                    existingStudy.Height = studyToMark.Height;
                    existingStudy.Weight = studyToMark.Weight;
                    existingStudy.TechnicianName = studyToMark.TechnicianName;
                    existingStudy.PhysicianName = studyToMark.PhysicianName;
                    existingStudy.PhysicianNPI = studyToMark.PhysicianNPI;
                    existingStudy.TemperatureLeft = studyToMark.TemperatureLeft;
                    existingStudy.TemperatureRight = studyToMark.TemperatureRight;
                    existingStudy.IsLeftUndetectable = studyToMark.IsLeftUndetectable;
                    existingStudy.IsRightUndetectable = studyToMark.IsRightUndetectable;
                    existingStudy.AmplitudeLeft = studyToMark.AmplitudeLeft;
                    existingStudy.AmplitudeRight = studyToMark.AmplitudeRight;
                    existingStudy.CVLeft = studyToMark.CVLeft;
                    existingStudy.CVRight = studyToMark.CVRight;
                    existingStudy.TypeNormalLimit = studyToMark.TypeNormalLimit;
                    existingStudy.AmplitudeNormalLimit = studyToMark.AmplitudeNormalLimit;
                    existingStudy.CVNormalLimit = studyToMark.CVNormalLimit;
                    existingStudy.ManualInterpretation = studyToMark.ManualInterpretation;
                    existingStudy.DeviceSerialNumber = studyToMark.DeviceSerialNumber;
                    existingStudy.TotalTestCountLeft = studyToMark.TotalTestCountLeft;
                    existingStudy.GoodTestCountLeft = studyToMark.GoodTestCountLeft;
                    existingStudy.BadTestCountLeft = studyToMark.BadTestCountLeft;
                    existingStudy.TotalTestCountRight = studyToMark.TotalTestCountRight;
                    existingStudy.GoodTestCountRight = studyToMark.GoodTestCountRight;
                    existingStudy.BadTestCountRight = studyToMark.BadTestCountRight;
                    existingStudy.StudyDate = studyToMark.StudyDate;
                    // The row was loaded by this context and is tracked, so only columns whose
                    // values changed are written.
                    context.SaveChanges();
                }
            }
        }
    }
}
