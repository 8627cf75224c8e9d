/*
 * Holds one study exam as a serializable data contract: patient details, staff names, product,
 * counts and interpretation code, plus lists of segment, EMG muscle, EMG grid and reference
 * statement records. Each property marked DataMember takes part in serialization. The patient,
 * staff, product, interpretation, ExamDesc and StudyId setters route through OnPropertyChanged,
 * which forwards the change to any handlers attached to PropertyChanged, and they raise it only
 * when the new value differs from the stored one. AccountId, TestDate, the counts, Flags,
 * Timestamp, Settings and the four lists are assigned without any notification.
 * StudyNctSegmentRecord refers back to an exam through its own Parent property, and nothing here
 * sets that link.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Renrerio.DataContracts
{
    [DataContract]
    public class StudyExamRecord
    {
        [Obsolete("This field is obsolete since version 1.8")]
        string examDesc = string.Empty;
        /// <summary>
        /// The string fields start as string.Empty, so a freshly constructed record returns ""
        /// rather than null. Setters other than NPINumber can still store null.
        /// </summary>
        string ptFirstName = string.Empty;
        string ptLastName = string.Empty;
        string ptId = string.Empty;
        string orgGroupId = string.Empty;
        string treatingPhysician = string.Empty;
        string npi = string.Empty;
        string studyNote = string.Empty;
        string testTech = string.Empty;
        string referPhysician = string.Empty;
        /// <summary>
        /// Each notifying setter raises this event with the property name. The class does not
        /// declare INotifyPropertyChanged, so handlers attach through this type.
        /// </summary>
        public virtual event PropertyChangedEventHandler PropertyChanged;

        public StudyExamRecord()
        {
        }

        /// <summary>
        /// Calls the attached handlers with this record as sender, and does nothing when none are
        /// attached. Because it is virtual, a derived type can override it to see every
        /// notification the setters raise.
        /// </summary>
        public virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, e);
            }
        }
        int studyId;
        [DataMember]
        public int StudyId
        {
            get { return studyId; }
            set
            {
                // Comparing before assigning means that writing the same id again raises nothing.
                if (this.studyId != value)
                {
                    studyId = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("StudyId"));
                }
            }
        }

        /// <summary>
        /// Stays 0 until assigned, and its setter raises no notification.
        /// </summary>
        int accountId = 0;
        /// <summary>
        /// Required to connect to jHealth database 
        /// </summary>
        [DataMember]
        public int AccountId
        {
            get { return accountId; }
            set { accountId = value; }
        }

        /// <summary>
        /// Although marked obsolete, it is still a DataMember and is serialized like the rest. Code
        /// that reads or writes it gets a compiler warning.
        /// </summary>
        [Obsolete("This field is obsolete since version 1.8")]
        [DataMember]
        public string ExamDesc
        {
            get { return examDesc; }
            set
            {
                if (examDesc != value)
                {
                    examDesc = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("ExamDesc"));
                }
            }
        }

        /// <summary>
        /// DateTime is a value type, so an unset record carries DateTime.MinValue. Unlike most
        /// patient fields, this setter raises no notification.
        /// </summary>
        DateTime testDate;
        /// <summary>
        /// Date and time of the start of the study
        /// </summary>
        [DataMember]
        public DateTime TestDate
        {
            get { return testDate; }
            set { testDate = value; }
        }

        /// <summary>
        /// A byte holds 0 to 255, so larger counts cannot be stored. An unchecked cast of 300 would
        /// wrap to 44.
        /// </summary>
        byte countNcTests;
        /// <summary>
        /// Motor + Fwave + Sensory + HRxflexes etc
        /// </summary>
        [DataMember]
        public byte CountNcTests
        {
            get { return countNcTests; }
            set { countNcTests = value; }
        }

        /// <summary>
        /// This uses the same 0 to 255 range as CountNcTests. Nothing compares it with the length
        /// of EmgMuscleTests.
        /// </summary>
        byte countEmgs;
        /// <summary>
        /// Number of EMG distinct needle insertions
        /// </summary>
        [DataMember]
        public byte CountEMGs
        {
            get { return countEmgs; }
            set { countEmgs = value; }
        }

        /// <summary>
        /// Assigned without notification, unlike the patient fields below.
        /// </summary>
        EndUsersFlags flags;
        [DataMember]
        public EndUsersFlags Flags
        {
            get { return flags; }
            set { flags = value; }
        }

        // Patient gender has same values as the Gender that we already have here
        Gender gender;

        /// <summary>
        /// C# string comparison is by value and case-sensitive. Assigning an equal string raises
        /// nothing, while changing "smith" to "Smith" raises PtFirstName.
        /// </summary>
        [DataMember]
        public string PtFirstName
        {
            get { return ptFirstName; }
            set
            {
                if (ptFirstName != value)
                {
                    ptFirstName = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("PtFirstName"));
                }
            }
        }
        [DataMember]
        public string PtLastName
        {
            get { return ptLastName; }
            set
            {
                if (ptLastName != value)
                {
                    ptLastName = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("PtLastName"));
                }
            }
        }
        [DataMember]
        public string PatientId
        {
            get { return ptId; }
            set
            {
                if (ptId != value)
                {
                    ptId = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("PatientId"));
                }
            }
        }
        [DataMember]
        public string GroupId
        {
            get { return orgGroupId; }
            set
            {
                if (orgGroupId != value)
                {
                    orgGroupId = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("GroupId"));
                }
            }
        }

        /// <summary>
        /// Holds the enum's zero value until assigned. The event fires only when a different enum
        /// value is written.
        /// </summary>
        [DataMember]
        public Gender PtGender
        {
            get { return gender; }
            set
            {
                if (gender != value)
                {
                    gender = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("PtGender"));
                }
            }
        }

        byte product;
        [DataMember]
        public byte Product
        {
            get { return product; }
            set
            {
                if (product != value)
                {
                    product = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("Product"));
                }
            }
        }

        DateTime? ptDOB;
        [DataMember]
        public DateTime? PtDOB
        {
            get { return ptDOB; }
            set
            {
                // Both sides map null to DateTime.MinValue before comparing, so null and MinValue
                // count as equal. With MinValue stored, assigning null leaves the field at
                // MinValue and raises nothing, and the reverse holds as well.
                if ((this.ptDOB ?? DateTime.MinValue) != (value ?? DateTime.MinValue))
                {
                    this.ptDOB = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("PtDOB"));
                }
            }
        }

        float ptHeight = 0.0f;
        [DataMember]
        public float PtHeight
        {
            get { return ptHeight; }
            set
            {
                // This is an exact float comparison. Writing 1.7f twice raises once, while
                // assigning NaN raises every time because NaN never equals itself.
                if (ptHeight != value)
                {
                    ptHeight = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("PtHeight"));
                }
            }
        }

        float ptWeight = 0.0f;
        [DataMember]
        public float PtWeight
        {
            get { return ptWeight; }
            set
            {
                if (ptWeight != value)
                {
                    ptWeight = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("PtWeight"));
                }
            }
        }

        [DataMember]
        public string TestPhysician
        {
            get { return treatingPhysician; }
            set
            {
                if (treatingPhysician != value)
                {
                    treatingPhysician = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("TestPhysician"));
                }
            }
        }
        [DataMember]
        public string NPINumber
        {
            get { return npi; }
            set
            {
                // A null assignment is ignored and the previous number is kept. Through this
                // setter npi therefore holds string.Empty or the last non-null value, never null.
                if (value != null)
                {
                    if (npi != value)
                    {
                        npi = value;
                        OnPropertyChanged(new PropertyChangedEventArgs("NPINumber"));
                    }
                }
            }
        }
        [DataMember]
        public string StudyNote
        {
            get { return studyNote; }
            set
            {
                if (studyNote != value)
                {
                    studyNote = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("StudyNote"));
                }
            }
        }
        /// <summary>
        /// Defaults to 0. A byte limits codes to 0 to 255.
        /// </summary>
        byte interpretationCode = 0;
        [DataMember]
        public byte InterpretationCode
        {
            get { return interpretationCode; }
            set
            {
                if (interpretationCode != value)
                {
                    interpretationCode = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("InterpretationCode"));
                }
            }
        }

        [DataMember]
        public string TestTechnician
        {
            get { return testTech; }
            set
            {
                if (testTech != value)
                {
                    testTech = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("TestTechnician"));
                }
            }
        }
        [DataMember]
        public string ReferPhysician
        {

            get { return referPhysician; }
            set
            {
                if (referPhysician != value)
                {
                    referPhysician = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("ReferPhysician"));
                }
            }
        }

        /// <summary>
        /// The setter keeps the caller's array reference, so later edits to that array show through
        /// this property. No notification is raised.
        /// </summary>
        byte[] timestamp;
        [DataMember]
        public byte[] Timestamp
        {
            get { return timestamp; }
            set { timestamp = value; }
        }

        /// <summary>
        /// Null until assigned, and stored as the given reference without notification.
        /// </summary>
        StudySettingsRecord settings;
        [DataMember]
        public StudySettingsRecord Settings
        {
            get { return settings; }
            set { settings = value; }
        }

        /// <summary>
        /// Null until assigned. The setter keeps the caller's list instance, and adding or removing
        /// items raises nothing.
        /// </summary>
        List<StudyNctSegmentRecord> nctSegments;
        [DataMember]
        public List<StudyNctSegmentRecord> NctSegments
        {
            get { return nctSegments; }
            set { nctSegments = value; }
        }

        List<StudyEmgMuscleRecord> emgMuscleTests;
        [DataMember]
        public List<StudyEmgMuscleRecord> EmgMuscleTests
        {
            get { return emgMuscleTests; }
            set { emgMuscleTests = value; }
        }

        /// <summary>
        /// The field has no initializer, so it is null rather than an empty list until one is
        /// assigned.
        /// </summary>
        List<StudyEmgGridRecord> emgGrid;
        /// <summary>
        /// Zero length if the product was not Northstar
        /// </summary>
        [DataMember]
        public List<StudyEmgGridRecord> EmgGrid
        {
            get { return emgGrid; }
            set { emgGrid = value; }
        }

        /// <summary>
        /// Like the other lists, it is null until set and stored by reference without notification.
        /// </summary>
        List<StudyRefStatementRecord> refStatements;
        [DataMember]
        public List<StudyRefStatementRecord> RefStatements
        {
            get { return refStatements; }
            set { refStatements = value; }
        }
    }
}
