/*
 * Holds the reporter's plain data models: a static relay for a menu-bar-open event, NCS result
 * rows, and DTOs for login, the study list, new tests, packet fields and Cloud uploads. NcsResults
 * plays two roles. Filled in, it is a report row that renders itself as one CSV line. Built with a
 * direction and column name, it is an IComparer that sorts other rows by reflection.
 * StudyUploadRequest is filled by copying a StudyUpload in its constructor. Its six environment
 * and group name properties are not copied and stay null until a caller sets them.
 */
using System;
using DPNCheck.Repository.Models;
using Renrerio.AppLib.SLReporter.Comparators;
using Renrerio.AppLib.SLReporter.Services;
using Renrerio.ClassLibrary.SLDataStore;
using Renrerio.ClassLibrary.SLPacketLib;
using System.Collections.Generic;

namespace Renrerio.AppLib.SLReporter.Models
{
  /// <summary>
  /// Any code can subscribe to MenuBarOpen and any code can raise it through InvokeMenuBarOpen, so
  /// publishers and subscribers never hold references to each other.
  /// </summary>
  internal static class EventSender
  {
    public delegate void MenuBarOpenHandler();
    
    public static event MenuBarOpenHandler MenuBarOpen;

    public static void InvokeMenuBarOpen()
    {
      // The null-conditional call means raising the event with no subscribers does nothing and
      // does not throw.
      MenuBarOpen?.Invoke();
    }

  }

  public class NcsResults : System.Collections.IComparer
  {
    /// <summary>
    /// True keeps the comparator's order (ascending, multiplier 1); false multiplies by -1 and
    /// reverses it.
    /// </summary>
    private bool direction;
    /// <summary>
    /// Must be the exact name of a public property on the objects being compared, since Compare
    /// looks it up by reflection.
    /// </summary>
    private string columnHeader;

    public string Id { get; set; }
    public string Name { get; set; }
    public string Gender { get; set; }
    public string Age { get; set; }
    public string Technician { get; set; }
    public string NcsDate { get; set; }
    public string LeftAmp { get; set; }
    public string LeftCV { get; set; }
    public string RightAmp { get; set; }
    public string RightCV { get; set; }
    public string Interpretation { get; set; }
    public string Physician { get; set; }
    public string Practice { get; set; }
    public MemoryMap Map { get; set; }

    /// <summary>
    /// Leaves direction false and columnHeader null, so an instance built this way has no column to
    /// sort by; Compare needs one built with the other constructor.
    /// </summary>
    public NcsResults() { }

    public NcsResults(bool direction, string columnHeader)
    {
      this.direction = direction;
      this.columnHeader = columnHeader;
    }

    /// <summary>
    /// Reads the property named by columnHeader from each object, converts both values to strings
    /// and compares them with AlphanumericComparator, then applies the direction sign. For example,
    /// if the comparator returns -1 and direction is false, the result is 1. If either object lacks
    /// the property or holds null in it, the chained calls throw.
    /// </summary>
    public int Compare(object x, object y)
    {
      AlphanumericComparator comparator = new AlphanumericComparator();

      return (direction ? 1 : -1) * comparator.Compare(x.GetType().GetProperty(columnHeader).GetValue(x, null).ToString(), y.GetType().GetProperty(columnHeader).GetValue(y, null).ToString());
    }

    /// <summary>
    /// Builds one CSV row of 15 fields with no trailing comma: ID, first name, last name, date and
    /// time, sex, age, left CV, left amp, right CV, right amp, interpretation, technician,
    /// physician, practice and notes. Map, Map.PktSubject and the fields whose Replace is called
    /// directly must be non-null, or the call throws.
    /// </summary>
    public string ToString(string dateFormat, string timeFormat)
    {
      System.Text.StringBuilder line = new System.Text.StringBuilder();

      // Delimit the list entries by commas. However, if a comma is in any one of these entries,
      // it's going to screw things up if you load it into Excel. So pull these commas out
      // before rendering into the csv.
      line.Append(Id.Replace(',', ' ') + ",");                                                            // ID (usually Barcode for us)
      // Names come from the subject packet inside Map, not from the Name property.
      line.Append(Map.PktSubject.FirstName.Replace(',', ' ') + ",");                                       // First Name
      line.Append(Map.PktSubject.LastName.Replace(',', ' ') + ",");                                       // Last Name
      // Date and time share one column, joined by a single space.
      line.Append(Map.StudyDate.ToString(dateFormat) + " " + Map.StudyDate.ToString(timeFormat) + ",");  // Date, Time
      // Sex to interpretation are written as they stand, so a comma inside one shifts the
      // remaining columns.
      line.Append(Gender + ",");                                                                          // Sex
      line.Append(Age + ",");                                                                             // Age
      // For each side, CV is written before amplitude, which is the reverse of the property
      // declaration order.
      line.Append(LeftCV + ",");                                                                          // Left CV
      line.Append(LeftAmp + ",");                                                                         // Left Amp
      line.Append(RightCV + ",");                                                                         // Right CV
      line.Append(RightAmp + ",");                                                                        // Right Amp
      line.Append(Interpretation + ",");                                                                  // Interpretation
      // Only Technician uses ?., so a null technician becomes an empty field while the other
      // direct Replace calls throw on null.
      line.Append(Technician?.Replace(',', ' ') + ",");                                                   // Technician
      line.Append(Physician.Replace(',', ' ') + ",");                                                     // Physician
      line.Append(Practice.Replace(',', ' ') + ",");                                                      // Practice

      // Notes go last, so they need no trailing comma. Line breaks matching Environment.NewLine
      // become "|" so that a multi-line note stays on one CSV row.
      string notes = Map.PktSubject.Notes.Replace(',', ' ').Replace(Environment.NewLine, "|");            // Notes line
      line.Append(notes);

      return line.ToString();
    }
  }

  /// <summary>
  /// Used for NCS Report
  /// </summary>
  internal class NcsResultsModel : NcsResults
  {
    public bool IsNew { get; set; }

    public NcsResultsModel() : base() { }
  }

  public class NewTestModel
  {
    public ModelDevice ModelDevice { get; set; }
    public int IndexPacketEnd { get; set; }
    public string Id { get; set; }
  }

  public class PacketField
  {
    public string Index { get; set; }
    public string Name { get; set; }
    public string Field { get; set; }
    public string Position { get; set; }
    public string Value { get; set; }

    /// <summary>
    /// Only Name is set to empty; Index, Field, Position and Value start as null.
    /// </summary>
    public PacketField()
    {
      Name = string.Empty;
    }
  }

  /// <summary>
  /// Model for LoginView's DataContext.
  /// </summary>
  internal class LoginModel
  {
    private string username, password;

    /// <summary>
    /// Constructor. Sets cached string fields to empty.
    /// </summary>
    public LoginModel()
    {
      username = password = string.Empty;
    }

    /// <summary>
    /// Gets and sets cached username string.
    /// </summary>
    public string Username
    {
      get
      {
        return username;
      }
      set
      {
        username = value;
      }
    }

    /// <summary>
    /// Gets and sets cached password string.
    /// </summary>
    public string Password
    {
      get
      {
        return password;
      }
      set
      {
        password = value;
      }
    }
  }

  /// <summary>
  /// Model for StudyList Page's DataContext.
  /// </summary>
  internal class StudyListModel
  {
    public SearchData StudyData { get; set; }
    public DataManager DataManager { get; set; }
    public bool IsNew { get; set; }
  }

  /// <summary>
  /// Model for request to DPNCheck Cloud WebAPI (SynapticUploads controller)
  /// </summary>
  public class StudyUploadRequest
  {
    /// <summary>
    /// Copies 29 values from studyUpload. UserName, DomainName, ComputerName, SiteName,
    /// ParentGroupName and GrandparentGroupName are not copied and remain null. A null argument
    /// throws ArgumentNullException naming the parameter.
    /// </summary>
    public StudyUploadRequest(StudyUpload studyUpload)
    {
      if(studyUpload == null)
      {
        throw new ArgumentNullException("studyUpload");
      }

      CloudId = studyUpload.CloudId;
      MapInstanceId = studyUpload.MapInstanceId;
      Age = studyUpload.Age;
      Gender = studyUpload.Gender;
      Height = studyUpload.Height;
      Weight = studyUpload.Weight;
      TechnicianName = studyUpload.TechnicianName;
      PhysicianName = studyUpload.PhysicianName;
      PhysicianNPI = studyUpload.PhysicianNPI;
      TemperatureLeft = studyUpload.TemperatureLeft;
      TemperatureRight = studyUpload.TemperatureRight;
      AmplitudeLeft = studyUpload.AmplitudeLeft;
      AmplitudeRight = studyUpload.AmplitudeRight;
      CVLeft = studyUpload.CVLeft;
      CVRight = studyUpload.CVRight;
      IsLeftUndetectable = studyUpload.IsLeftUndetectable;
      IsRightUndetectable = studyUpload.IsRightUndetectable;
      TypeNormalLimit = studyUpload.TypeNormalLimit;
      AmplitudeNormalLimit = studyUpload.AmplitudeNormalLimit;
      CVNormalLimit = studyUpload.CVNormalLimit;
      ManualInterpretation = studyUpload.ManualInterpretation;
      DeviceSerialNumber = studyUpload.DeviceSerialNumber;
      TotalTestCountLeft = studyUpload.TotalTestCountLeft;
      GoodTestCountLeft = studyUpload.GoodTestCountLeft;
      BadTestCountLeft = studyUpload.BadTestCountLeft;
      TotalTestCountRight = studyUpload.TotalTestCountRight;
      GoodTestCountRight = studyUpload.GoodTestCountRight;
      BadTestCountRight = studyUpload.BadTestCountRight;
      StudyDate = studyUpload.StudyDate;
    }

    public int? CloudId { get; set; }
    public string MapInstanceId { get; set; }
    public int? Age { get; set; }
    public string Gender { get; set; }
    public float? Height { get; set; }
    public float? Weight { get; set; }
    public string TechnicianName { get; set; }
    public string PhysicianName { get; set; }
    public string PhysicianNPI { get; set; }
    public float? TemperatureLeft { get; set; }
    public float? TemperatureRight { get; set; }
    public float? AmplitudeLeft { get; set; }
    public float? AmplitudeRight { get; set; }
    public float? CVLeft { get; set; }
    public float? CVRight { get; set; }
    public bool? IsLeftUndetectable { get; set; }
    public bool? IsRightUndetectable { get; set; }
    public string TypeNormalLimit { get; set; }
    public ushort? AmplitudeNormalLimit { get; set; }
    public ushort? CVNormalLimit { get; set; }
    public string ManualInterpretation { get; set; }
    /// <summary>
    /// Not set by the constructor; the caller must assign this and the five properties below if
    /// they are to be sent.
    /// </summary>
    public string UserName { get; set; }
    public string DomainName { get; set; }
    public string ComputerName { get; set; }
    public string SiteName { get; set; }
    public string ParentGroupName { get; set; }
    public string GrandparentGroupName { get; set; }
    public string DeviceSerialNumber { get; set; }
    public uint? TotalTestCountLeft { get; set; }
    public uint? GoodTestCountLeft { get; set; }
    public uint? BadTestCountLeft { get; set; }
    public uint? TotalTestCountRight { get; set; }
    public uint? GoodTestCountRight { get; set; }
    public uint? BadTestCountRight { get; set; }
    /// <summary>
    /// Non-nullable, so it always carries the copied value and never null.
    /// </summary>
    public DateTime StudyDate { get; set; }
  }

  /// <summary>
  /// Model for response from DPNCheck Cloud WebAPI (SynapticUploads controller)
  /// </summary>
  public class StudyUploadResponse
  {
    public int Id { get; set; }
    public string CustomerId { get; set; }
    public int RecordIteration { get; set; }
    public int? Age { get; set; }
    public bool AgeGreaterThanNinety { get; set; }
    public string Gender { get; set; }
    public float? Height { get; set; }
    public float? Weight { get; set; }
    public string TechnicianName { get; set; }
    public string PhysicianName { get; set; }
    public string PhysicianNPI { get; set; }
    public float? TemperatureLeft { get; set; }
    public float? TemperatureRight { get; set; }
    public float? AmplitudeLeft { get; set; }
    public float? AmplitudeRight { get; set; }
    public float? CVLeft { get; set; }
    public float? CVRight { get; set; }
    public bool? IsLeftUndetectable { get; set; }
    public bool? IsRightUndetectable { get; set; }
    public string TypeNormalLimit { get; set; }
    public ushort? AmplitudeNormalLimit { get; set; }
    public ushort? CVNormalLimit { get; set; }
    public string ManualInterpretation { get; set; }
  }

  /// <summary>
  /// Result of synchronizing a study with the Cloud.
  /// </summary>
  public class CloudSyncResult
  {
    public int? CloudId { get; set; }
    public StudyUploadStatus UploadStatus { get; set; }
    public bool ContinueSyncing { get; set; }
  }
}
