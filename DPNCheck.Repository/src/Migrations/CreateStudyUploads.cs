/*
 * Creates the StudyUploads table in the SQLite database. The table holds one row per study upload:
 * a local autoincrement key, the cloud's id, the upload status, patient and physician details, the
 * practice address, and the left and right measurements with their normal limits. EF Core runs Up
 * when the database is migrated (App.CreateStudyUploadService calls Database.Migrate) and runs
 * Down when migrating back below this migration.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace DPNCheck.Repository.Migrations
{
    /// <summary>
    /// Creates StudyUploads as it stood before UpdateStudyUploadRecords, which renames it and copies
    /// these columns (its Down restores the practice address columns), so a new database can be
    /// migrated from the start.
    /// </summary>
    [DbContext(typeof(DataContext))]
    [Migration("20220411000000_CreateStudyUploads")]
    public class CreateStudyUploads : Migration
    {
        /// <summary>
        /// EF Core runs Up once, when the database's migration history lacks this migration's id,
        /// and the table starts empty.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Only Id, UploadStatus and the two undetectable flags are required; every other
            // column accepts null, so a row can hold any subset of the patient, practice and
            // measurement values. The flags default to false, so an insert that omits them stores
            // false instead of failing.
            migrationBuilder.CreateTable(
                name: "StudyUploads",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    CloudId = table.Column<int>(nullable: true),
                    MapInstanceId = table.Column<string>(nullable: true),
                    UploadStatus = table.Column<int>(nullable: false),
                    Age = table.Column<int>(nullable: true),
                    Gender = table.Column<string>(nullable: true),
                    Height = table.Column<float>(nullable: true),
                    Weight = table.Column<float>(nullable: true),
                    TechnicianName = table.Column<string>(nullable: true),
                    PhysicianName = table.Column<string>(nullable: true),
                    PhysicianNPI = table.Column<string>(nullable: true),
                    Addr1 = table.Column<string>(nullable: true),
                    Addr2 = table.Column<string>(nullable: true),
                    City = table.Column<string>(nullable: true),
                    State = table.Column<string>(nullable: true),
                    ZipCode = table.Column<string>(nullable: true),
                    TemperatureLeft = table.Column<float>(nullable: true),
                    TemperatureRight = table.Column<float>(nullable: true),
                    AmplitudeLeft = table.Column<float>(nullable: true),
                    AmplitudeRight = table.Column<float>(nullable: true),
                    CVLeft = table.Column<float>(nullable: true),
                    CVRight = table.Column<float>(nullable: true),
                    TypeNormalLimit = table.Column<string>(nullable: true),
                    AmplitudeNormalLimit = table.Column<ushort>(nullable: true),
                    CVNormalLimit = table.Column<ushort>(nullable: true),
                    ManualInterpretation = table.Column<string>(nullable: true),
                    IsLeftUndetectable = table.Column<bool>(nullable: false, defaultValue: false),
                    IsRightUndetectable = table.Column<bool>(nullable: false, defaultValue: false)
                },
                constraints: table =>
                {
                    // SQLite assigns the autoincrement Id on insert; CloudId is a separate
                    // nullable column with no key or index of its own.
                    table.PrimaryKey("PK_StudyUploads", x => x.Id);
                });
        }

        /// <summary>
        /// Drops the table with all of its rows; EF Core calls this only when migrating back, after
        /// the Down of each later migration.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(name: "StudyUploads");
        }
    }
}
