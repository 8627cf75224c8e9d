/*
 * Removes the AgeGreaterThanNinety column from the StudyUploads table of a SQLite database by
 * rebuilding the table rather than dropping the column in place. Up moves the existing table
 * aside, creates a fresh StudyUploads with every remaining column, copies all rows across by
 * explicit column list, and then drops the moved copy. Down goes the other way by hand: it makes
 * the six test-count columns non-nullable again and adds the flag back. BuildTargetModel records
 * the entity shape that Entity Framework Core treats as current once Up has run, and later
 * migrations are diffed against it.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace DPNCheck.Repository.Migrations
{
    /// <summary>
    /// Binds the migration to DataContext, and its id string is what orders it among the other
    /// migrations and marks it as applied in the history table.
    /// </summary>
    [DbContext(typeof(DataContext))]
    [Migration("20220422145922_RemovesAgeGreaterThanNinetyFlag")]
    public class RemovesAgeGreaterThanNinetyFlag : Migration
    {
        /// <summary>
        /// The order of steps matters: the rename frees the StudyUploads name for the new table,
        /// and the old table is dropped only after the INSERT ... SELECT has copied its rows, so a
        /// failure before the drop still leaves the data in StudyUploadsOld.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Table rebuilding is the usual SQLite way to remove a column; after this rename every
            // existing row lives only in StudyUploadsOld until the copy below runs.
            migrationBuilder.RenameTable("StudyUploads", null, "StudyUploadsOld");

            // Create New Table
            migrationBuilder.CreateTable("StudyUploads", table => new
            {
                Id = table.Column<int>(nullable: false).Annotation("Sqlite:Autoincrement", true),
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
                IsRightUndetectable = table.Column<bool>(nullable: false, defaultValue: false),
                TotalTestCountLeft = table.Column<uint>(nullable: true),
                GoodTestCountLeft = table.Column<uint>(nullable: true),
                BadTestCountLeft = table.Column<uint>(nullable: true),
                TotalTestCountRight = table.Column<uint>(nullable: true),
                GoodTestCountRight = table.Column<uint>(nullable: true),
                BadTestCountRight = table.Column<uint>(nullable: true),
                DeviceSerialNumber = table.Column<string>(nullable: true),
                StudyDate = table.Column<DateTime>(nullable: true)
            },
              constraints: table =>
              {
                  // Id is copied explicitly by the insert that follows, so existing keys keep
                  // their values, and autoincrement only numbers rows added later. The new column
                  // list leaves out AgeGreaterThanNinety, which is how the flag and its stored
                  // values disappear. Any column added here must also be added to both lists of
                  // the insert, or its data is not carried over.
                  table.PrimaryKey("PK_StudyUploads", x => x.Id);
              });

            // Insert into new table
            migrationBuilder.Sql(@" 
                INSERT INTO StudyUploads
                    (Id, CloudId, MapInstanceId, UploadStatus,  
                    Age, Gender, Height, Weight, TechnicianName,  
                    PhysicianName, PhysicianNPI, TemperatureLeft,  
                    TemperatureRight, AmplitudeLeft, AmplitudeRight,  
                    CVLeft, CVRight, TypeNormalLimit, AmplitudeNormalLimit,  
                    CVNormalLimit, ManualInterpretation, IsLeftUndetectable,  
                    IsRightUndetectable, TotalTestCountLeft, GoodTestCountLeft, 
                    BadTestCountLeft, TotalTestCountRight, GoodTestCountRight,
                    BadTestCountRight, DeviceSerialNumber, StudyDate) 
                SELECT  
                    Id, CloudId, MapInstanceId, UploadStatus,  
                    Age, Gender, Height, Weight, TechnicianName,  
                    PhysicianName, PhysicianNPI, TemperatureLeft,  
                    TemperatureRight, AmplitudeLeft, AmplitudeRight,  
                    CVLeft, CVRight, TypeNormalLimit, AmplitudeNormalLimit,  
                    CVNormalLimit, ManualInterpretation, IsLeftUndetectable,  
                    IsRightUndetectable, TotalTestCountLeft, GoodTestCountLeft, 
                    BadTestCountLeft, TotalTestCountRight, GoodTestCountRight,
                    BadTestCountRight, DeviceSerialNumber, StudyDate 
                FROM StudyUploadsOld",
                                false);

            // Drop old table
            migrationBuilder.DropTable("StudyUploadsOld");
        }

        /// <summary>
        /// Restores the schema without restoring the data. Up discarded the flag values, so rows
        /// get the default rather than what they held before.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Each of the six count columns created as nullable in Up is marked non-nullable here,
            // one AlterColumn per column, keeping the INTEGER store type and uint CLR type. Rows
            // that hold a null count at this point do not fit the non-nullable definition.
            migrationBuilder.AlterColumn<uint>(
                name: "TotalTestCountRight",
                table: "StudyUploads",
                type: "INTEGER",
                nullable: false,
                oldClrType: typeof(uint),
                oldNullable: true);

            migrationBuilder.AlterColumn<uint>(
                name: "TotalTestCountLeft",
                table: "StudyUploads",
                type: "INTEGER",
                nullable: false,
                oldClrType: typeof(uint),
                oldNullable: true);

            migrationBuilder.AlterColumn<uint>(
                name: "GoodTestCountRight",
                table: "StudyUploads",
                type: "INTEGER",
                nullable: false,
                oldClrType: typeof(uint),
                oldNullable: true);

            migrationBuilder.AlterColumn<uint>(
                name: "GoodTestCountLeft",
                table: "StudyUploads",
                type: "INTEGER",
                nullable: false,
                oldClrType: typeof(uint),
                oldNullable: true);

            migrationBuilder.AlterColumn<uint>(
                name: "BadTestCountRight",
                table: "StudyUploads",
                type: "INTEGER",
                nullable: false,
                oldClrType: typeof(uint),
                oldNullable: true);

            migrationBuilder.AlterColumn<uint>(
                name: "BadTestCountLeft",
                table: "StudyUploads",
                type: "INTEGER",
                nullable: false,
                oldClrType: typeof(uint),
                oldNullable: true);

            // The flag comes back as a non-nullable INTEGER, the store type used for bool here,
            // and defaultValue false gives every existing row a value so the NOT NULL constraint
            // holds.
            migrationBuilder.AddColumn<bool>(
                name: "AgeGreaterThanNinety",
                table: "StudyUploads",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);
        }

        /// <summary>
        /// This snapshot has to match the model the code expects after Up, because the next
        /// migration is generated by comparing against it. Editing it does not change the database,
        /// only what future diffs see.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder
                .HasAnnotation("ProductVersion", "3.1.23");

            // The entity is named by its full type name as a string, so the snapshot compiles even
            // if the model class is later renamed or moved.
            modelBuilder.Entity("DPNCheck.Repository.Models.StudyUpload", b =>
                {
                    // ValueGeneratedOnAdd matches the autoincrement annotation on the table's Id
                    // column, so the database, not the caller, supplies new keys.
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<int?>("Age")
                        .HasColumnType("INTEGER");

                    b.Property<float?>("AmplitudeLeft")
                        .HasColumnType("REAL");

                    b.Property<ushort?>("AmplitudeNormalLimit")
                        .HasColumnType("INTEGER");

                    b.Property<float?>("AmplitudeRight")
                        .HasColumnType("REAL");

                    // Unsigned and short integer CLR types all map to the INTEGER store type, and
                    // float maps to REAL, just as the columns were declared when the table was
                    // built in Up.
                    b.Property<uint?>("BadTestCountLeft")
                        .HasColumnType("INTEGER");

                    b.Property<uint?>("BadTestCountRight")
                        .HasColumnType("INTEGER");

                    b.Property<float?>("CVLeft")
                        .HasColumnType("REAL");

                    b.Property<ushort?>("CVNormalLimit")
                        .HasColumnType("INTEGER");

                    b.Property<float?>("CVRight")
                        .HasColumnType("REAL");

                    b.Property<int?>("CloudId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("DeviceSerialNumber")
                        .HasColumnType("TEXT");

                    b.Property<string>("Gender")
                        .HasColumnType("TEXT");

                    b.Property<uint?>("GoodTestCountLeft")
                        .HasColumnType("INTEGER");

                    b.Property<uint?>("GoodTestCountRight")
                        .HasColumnType("INTEGER");

                    b.Property<float?>("Height")
                        .HasColumnType("REAL");

                    // The two undetectable flags stay non-nullable bools stored as INTEGER,
                    // matching the false defaults they were given in the rebuilt table.
                    b.Property<bool>("IsLeftUndetectable")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IsRightUndetectable")
                        .HasColumnType("INTEGER");

                    b.Property<string>("ManualInterpretation")
                        .HasColumnType("TEXT");

                    b.Property<string>("MapInstanceId")
                        .HasColumnType("TEXT");

                    b.Property<string>("PhysicianNPI")
                        .HasColumnType("TEXT");

                    b.Property<string>("PhysicianName")
                        .HasColumnType("TEXT");

                    // DateTime is stored as TEXT in SQLite. Here the property is declared without
                    // a nullable marker, while the table column created in Up allows nulls.
                    b.Property<DateTime>("StudyDate")
                        .HasColumnType("TEXT");

                    b.Property<string>("TechnicianName")
                        .HasColumnType("TEXT");

                    b.Property<float?>("TemperatureLeft")
                        .HasColumnType("REAL");

                    b.Property<float?>("TemperatureRight")
                        .HasColumnType("REAL");

                    b.Property<uint?>("TotalTestCountLeft")
                        .HasColumnType("INTEGER");

                    b.Property<uint?>("TotalTestCountRight")
                        .HasColumnType("INTEGER");

                    b.Property<string>("TypeNormalLimit")
                        .HasColumnType("TEXT");

                    b.Property<int>("UploadStatus")
                        .HasColumnType("INTEGER");

                    b.Property<float?>("Weight")
                        .HasColumnType("REAL");

                    // The key here and the PK_StudyUploads constraint in Up both rest on Id. The
                    // table name on the next line ties the entity to the rebuilt table rather than
                    // to StudyUploadsOld.
                    b.HasKey("Id");

                    b.ToTable("StudyUploads");
                });
#pragma warning restore 612, 618
        }
    }
}
