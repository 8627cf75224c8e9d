/*
 * Tests for the study-upload repository over a SQLite database built by Entity Framework Core
 * migrations. NewMigratedDatabase gives each test its own migrated database file and returns the
 * options builder that the repository takes. One test follows an upload row from creation, through
 * the list of rows needing upload, to its update with a cloud id. The other checks that the
 * migrated table's columns match the entity model.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DPNCheck.Repository;
using DPNCheck.Repository.Models;
using DPNCheck.Repository.Repositories;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Xunit;

namespace DPNCheck.Tests
{
    public class RepositoryTests
    {
        /// <summary>
        /// The builder is returned rather than a context, so each repository call can open its own
        /// context on the already migrated file.
        /// </summary>
        internal static DbContextOptionsBuilder<DataContext> NewMigratedDatabase()
        {
            string dir = Path.Combine(Path.GetTempPath(), "repo-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var options = new DbContextOptionsBuilder<DataContext>().UseSqlite("Data Source=" + Path.Combine(dir, "dpncheck.db"));
            using (var context = new DataContext(options.Options))
                context.Database.Migrate();
            return options;
        }

        [Fact]
        public void StudyUpload_IsListedUntilUpdatedWithCloudId()
        {
            var repository = new StudyUploadRepository(NewMigratedDatabase());
            repository.CreateStudyUpload(new StudyUpload { MapInstanceId = "map-1", Age = 61, StudyDate = new DateTime(2024, 5, 6), TotalTestCountLeft = 3 });

            // A new row without a cloud id or a successful status is listed as needing upload.
            Assert.Equal("map-1", Assert.Single(repository.GetStudiesNeedingUpload()).MapInstanceId);
            StudyUpload study = repository.GetStudyUploadByMapInstanceId("map-1");
            Assert.Equal(61, study.Age);
            Assert.Equal(3u, study.TotalTestCountLeft);

            study.CloudId = 42;
            study.UploadStatus = StudyUploadStatus.UploadSuccess;
            repository.UpdateStudyUpload(study);
            // Once the row has a cloud id and an upload-success status, it no longer appears in
            // the pending list.
            Assert.Empty(repository.GetStudiesNeedingUpload());
            Assert.Equal(42, repository.GetStudyUploadByMapInstanceId("map-1").CloudId);

            // A row stored before the migration that added StudyDate is still read after it.
            var options = new DbContextOptionsBuilder<DataContext>().UseSqlite("Data Source=" + Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".db"));
            using (var context = new DataContext(options.Options))
            {
                // Migrating only up to this named migration leaves the table as it was before
                // StudyDate existed. The raw insert fills just two columns, and the second Migrate
                // then applies the remaining migrations over that row.
                context.GetService<IMigrator>().Migrate("20220413190145_UpdateStudyUploadRecords");
                context.Database.ExecuteSqlRaw("INSERT INTO StudyUploads (MapInstanceId, UploadStatus) VALUES ({0}, {1})", "old", 0);
                context.Database.Migrate();
            }
            // The old row's missing StudyDate is read back as DateTime.MinValue.
            Assert.Equal(DateTime.MinValue, new StudyUploadRepository(options).GetStudyUploadByMapInstanceId("old").StudyDate);
        }

        [Fact]
        public void Migrate_EndsWithTheModelsColumns()
        {
            using (var context = new DataContext(NewMigratedDatabase().Options))
            {
                var columns = new List<string>();
                var connection = context.Database.GetDbConnection();
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    // Each row from table_info gives the column name at index 1 and its declared
                    // type at index 2.
                    command.CommandText = "PRAGMA table_info(StudyUploads)";
                    using (var reader = command.ExecuteReader())
                        while (reader.Read())
                            columns.Add(reader.GetString(1) + " " + reader.GetString(2));
                }
                var model = context.Model.FindEntityType(typeof(StudyUpload)).GetProperties()
                    .Select(p => p.GetColumnName() + " " + p.GetRelationalTypeMapping().StoreType);
                // Both lists are sorted first, so only names and store types must match, not
                // column order.
                Assert.Equal(model.OrderBy(c => c), columns.OrderBy(c => c));
            }
        }
    }
}
