/*
 * Rebuilds the SQLite StudyUploads table to a new column layout while keeping its rows, and can
 * partly revert that layout. Up renames the existing table aside, creates a fresh StudyUploads
 * with the target columns, copies the shared columns across with raw SQL, and then drops the
 * renamed copy. These steps must run in that order, because the new table reuses the old name and
 * the copy reads from the renamed table. Down works in place on the current table, removing one
 * column and adding back six nullable text columns.
 */
using Microsoft.EntityFrameworkCore.Migrations;

namespace DPNCheck.Repository.Migrations
{
    public partial class UpdateStudyUploadRecords : Migration
    {
        /// <summary>
        /// Old columns that are not listed in the INSERT below are left out of the new table, so
        /// their data goes when StudyUploadsOld is dropped.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The rename has to come first, because CreateTable below needs the StudyUploads name
            // to be free.
            migrationBuilder.RenameTable(
                name: "StudyUploads",
                newName: "StudyUploadsOld");

            // AgeGreaterThanNinety and the two Undetectable flags are non-nullable with a default
            // of false. Any row that is copied without a value for them gets false.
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
                    AgeGreaterThanNinety = table.Column<bool>(nullable: false, defaultValue: false),
                    Gender = table.Column<string>(nullable: true),
                    Height = table.Column<float>(nullable: true),
                    Weight = table.Column<float>(nullable: true),
                    TechnicianName = table.Column<string>(nullable: true),
                    PhysicianName = table.Column<string>(nullable: true),
                    PhysicianNPI = table.Column<string>(nullable: true),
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
                    table.PrimaryKey("PK_StudyUploads", x => x.Id);
                });

                // This copies each row column by column. AgeGreaterThanNinety is not in either
                // list, so every migrated row takes its default of false. Id is copied explicitly,
                // so existing keys keep their values.
                migrationBuilder.Sql(
                    @" 
                INSERT INTO StudyUploads
                    (Id, CloudId, MapInstanceId, UploadStatus, 
                    Age, Gender, Height, Weight, TechnicianName, 
                    PhysicianName, PhysicianNPI, TemperatureLeft, 
                    TemperatureRight, AmplitudeLeft, AmplitudeRight, 
                    CVLeft, CVRight, TypeNormalLimit, AmplitudeNormalLimit, 
                    CVNormalLimit, ManualInterpretation, IsLeftUndetectable, 
                    IsRightUndetectable)
                SELECT 
                    Id, CloudId, MapInstanceId, UploadStatus, 
                    Age, Gender, Height, Weight, TechnicianName, 
                    PhysicianName, PhysicianNPI, TemperatureLeft, 
                    TemperatureRight, AmplitudeLeft, AmplitudeRight, 
                    CVLeft, CVRight, TypeNormalLimit, AmplitudeNormalLimit, 
                    CVNormalLimit, ManualInterpretation, IsLeftUndetectable, 
                    IsRightUndetectable 
                FROM StudyUploadsOld"
                );

                // The drop runs only after the copy. Dropping the table earlier would lose the
                // rows.
                migrationBuilder.DropTable("StudyUploadsOld");
        }

        /// <summary>
        /// This reverses the schema only. None of the removed data is brought back.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Removing this column loses every stored AgeGreaterThanNinety value.
            migrationBuilder.DropColumn(
                name: "AgeGreaterThanNinety",
                table: "StudyUploads");

            // Each column that is added back is nullable TEXT, so existing rows get null in it
            // rather than the values they had before Up.
            migrationBuilder.AddColumn<string>(
                name: "Addr1",
                table: "StudyUploads",
                type: "TEXT",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "Addr2",
                table: "StudyUploads",
                type: "TEXT",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "City",
                table: "StudyUploads",
                type: "TEXT",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "PhysicianName",
                table: "StudyUploads",
                type: "TEXT",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "State",
                table: "StudyUploads",
                type: "TEXT",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "ZipCode",
                table: "StudyUploads",
                type: "TEXT",
                nullable: true);
        }
    }
}
