using DPNCheck.Repository;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using System;

namespace DPNCheck.Repository.Migrations
{
    [DbContext(typeof(DataContext))]
    [Migration("20220418144216_AddsMissingFields")]
    partial class AddsMissingFields
    {
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder
                .HasAnnotation("ProductVersion", "3.1.23");

            modelBuilder.Entity("DPNCheck.Repository.Models.StudyUpload", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<int?>("Age")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("AgeGreaterThanNinety")
                        .HasColumnType("INTEGER");

                    b.Property<float?>("AmplitudeLeft")
                        .HasColumnType("REAL");

                    b.Property<ushort?>("AmplitudeNormalLimit")
                        .HasColumnType("INTEGER");

                    b.Property<float?>("AmplitudeRight")
                        .HasColumnType("REAL");

                    b.Property<uint>("BadTestCountLeft")
                        .HasColumnType("INTEGER");

                    b.Property<uint>("BadTestCountRight")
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

                    b.Property<uint>("GoodTestCountLeft")
                        .HasColumnType("INTEGER");

                    b.Property<uint>("GoodTestCountRight")
                        .HasColumnType("INTEGER");

                    b.Property<float?>("Height")
                        .HasColumnType("REAL");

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

                    b.Property<DateTime>("StudyDate")
                        .HasColumnType("TEXT");

                    b.Property<string>("TechnicianName")
                        .HasColumnType("TEXT");

                    b.Property<float?>("TemperatureLeft")
                        .HasColumnType("REAL");

                    b.Property<float?>("TemperatureRight")
                        .HasColumnType("REAL");

                    b.Property<uint>("TotalTestCountLeft")
                        .HasColumnType("INTEGER");

                    b.Property<uint>("TotalTestCountRight")
                        .HasColumnType("INTEGER");

                    b.Property<string>("TypeNormalLimit")
                        .HasColumnType("TEXT");

                    b.Property<int>("UploadStatus")
                        .HasColumnType("INTEGER");

                    b.Property<float?>("Weight")
                        .HasColumnType("REAL");

                    b.HasKey("Id");

                    b.ToTable("StudyUploads");
                });
#pragma warning restore 612, 618
        }
    }
}
