/*
 * Extends the StudyUploads table with eight columns as an Entity Framework Core migration, whose
 * identifier and target model come from the attributes and BuildTargetModel in the other part of
 * the AddsMissingFields class. The migrations runner calls Up to apply the change and Down to
 * revert it. Down drops exactly the columns Up adds, so applying and then reverting leaves the
 * table's columns as they were before.
 */
using Microsoft.EntityFrameworkCore.Migrations;

namespace DPNCheck.Repository.Migrations
{
    public partial class AddsMissingFields : Migration
    {
        /// <summary>
        /// Adds the eight columns, so rows already in StudyUploads keep their data and hold NULL in
        /// each new column but StudyDate until a later write sets it.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The counts come in left and right pairs (bad, good and total), and each is added as
            // nullable so the change succeeds on a table that already has rows, with no default
            // value to supply.
            migrationBuilder.AddColumn<uint?>(
                name: "BadTestCountLeft",
                table: "StudyUploads",
                nullable: true);

            migrationBuilder.AddColumn<uint?>(
                name: "BadTestCountRight",
                table: "StudyUploads",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "DeviceSerialNumber",
                table: "StudyUploads",
                nullable: true);

            migrationBuilder.AddColumn<uint?>(
                name: "GoodTestCountLeft",
                table: "StudyUploads",
                nullable: true);

            migrationBuilder.AddColumn<uint?>(
                name: "GoodTestCountRight",
                table: "StudyUploads",
                nullable: true);

            // The model snapshot maps StudyDate to a non-nullable SQLite TEXT column. Existing
            // rows get DateTime.MinValue, the model's unset value, so they can still be read.
            migrationBuilder.AddColumn<System.DateTime>(
                name: "StudyDate",
                table: "StudyUploads",
                nullable: false,
                defaultValue: System.DateTime.MinValue);

            migrationBuilder.AddColumn<uint?>(
                name: "TotalTestCountLeft",
                table: "StudyUploads",
                nullable: true);

            migrationBuilder.AddColumn<uint?>(
                name: "TotalTestCountRight",
                table: "StudyUploads",
                nullable: true);
        }

        /// <summary>
        /// Reverting discards whatever was written to the eight columns, while the other columns
        /// and their rows are left as they are.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(
                name: "BadTestCountLeft",
                table: "StudyUploads");

            migrationBuilder.DropColumn(
                name: "BadTestCountRight",
                table: "StudyUploads");

            migrationBuilder.DropColumn(
                name: "DeviceSerialNumber",
                table: "StudyUploads");

            migrationBuilder.DropColumn(
                name: "GoodTestCountLeft",
                table: "StudyUploads");

            migrationBuilder.DropColumn(
                name: "GoodTestCountRight",
                table: "StudyUploads");

            // StudyDate values, including the DateTime.MinValue filled in by Up, are lost here,
            // and running Up again would set every existing row back to that value.
            migrationBuilder.DropColumn(
                name: "StudyDate",
                table: "StudyUploads");

            migrationBuilder.DropColumn(
                name: "TotalTestCountLeft",
                table: "StudyUploads");

            migrationBuilder.DropColumn(
                name: "TotalTestCountRight",
                table: "StudyUploads");
        }
    }
}
