/*
 * Groups the results of one test on a nerve and limb side within a study exam. It holds device,
 * firmware and software revision numbers, the limb temperature, and slots for a motor, Fwave,
 * sensory and H-reflex record. It declares INotifyPropertyChanged, and every setter stores its
 * value and then raises PropertyChanged through OnPropertyChanged, even for an unchanged value.
 * Parent points to the owning StudyExamRecord, which lists segments in NctSegments, while the
 * motor and H-reflex records point back here through their own Parent. No setter keeps either side
 * of these links in step.
 */
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Renrerio.DataContracts
{
    /// <summary>
    /// The parent of a single tests type Motor, Fwave, Sensory, HReflex or FAhi
    /// </summary>
    [DataContract]
    public class StudyNctSegmentRecord : INotifyPropertyChanged
    {
        /// <summary>
        /// Implements INotifyPropertyChanged. Each notification carries the property name, for
        /// example "MotorRecord" rather than the field name motor.
        /// </summary>
        public virtual event PropertyChangedEventHandler PropertyChanged;

        public StudyNctSegmentRecord()
        {
        }
        /// <summary>
        /// Calls the attached handlers with this segment as sender, and does nothing when none are
        /// attached.
        /// </summary>
        public virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, e);
            }
        }

        // StudyId is the StudyId of the parent; should have the same value
        int studyId;
        /// <summary>
        /// JHealth Study in which this wave was included
        /// </summary>
        [DataMember]
        public int StudyId
        {
            get { return studyId; }
            // The setter does not read Parent.StudyId, so keeping the two equal is left to
            // callers.
            set { studyId = value; OnPropertyChanged(new PropertyChangedEventArgs("StudyId")); }
        }

        StudyExamRecord parent;
        [DataMember]
        public StudyExamRecord Parent
        {
            get { return parent; }
            // Setting Parent does not add this segment to the exam's NctSegments list.
            set { parent = value; OnPropertyChanged(new PropertyChangedEventArgs("Parent")); }
        }
        
        /// <summary>
        /// Identifies the nerve on which the test was done
        /// </summary>
        Nerve nerve;
        [DataMember]
        public Nerve Nerve
        {
            get { return nerve; }
            set { nerve = value; OnPropertyChanged(new PropertyChangedEventArgs("Nerve")); }
        }

        LimbSide limbSide;
        [DataMember]
        public LimbSide LimbSide
        {
            get { return limbSide; }
            set { limbSide = value; OnPropertyChanged(new PropertyChangedEventArgs("LimbSide")); }
        }

        int testNbr;
        /// <summary>
        /// Unusued 
        /// </summary>
        [DataMember]
        public int TestNbr
        {
            get { return testNbr; }
            set { testNbr = value; OnPropertyChanged(new PropertyChangedEventArgs("TestNbr")); }
        }

        /// <summary>
        /// A 64-bit unsigned identifier that is 0 until assigned.
        /// </summary>
        ulong tid;
        /// <summary>
        /// Unique identifier of the device 
        /// </summary>
        [DataMember]
        public ulong Tid
        {
            get { return tid; }
            set { tid = value; OnPropertyChanged(new PropertyChangedEventArgs("Tid")); }
        }

        ElectrodeType electrodeType;
        /// <summary>
        /// Indicates left versus right limb
        /// See ElectrodeType
        /// </summary>
        [DataMember]
        public ElectrodeType ElectrodeType
        {
            get { return electrodeType; }
            set { electrodeType = value; OnPropertyChanged(new PropertyChangedEventArgs("ElectrodeType")); }
        }

        /// <summary>
        /// FwMajorRev and FwMinorRev are separate bytes, each 0 to 255. For example, firmware 3.12
        /// is stored as 3 and 12.
        /// </summary>
        byte fwMajorRev;
        /// <summary>
        /// Firmware version
        /// </summary>
        [DataMember]
        public byte FwMajorRev
        {
            get { return fwMajorRev; }
            set { fwMajorRev = value; OnPropertyChanged(new PropertyChangedEventArgs("FwMajorRev")); }
        }
        byte fwMinorRev;
        [DataMember]
        public byte FwMinorRev
        {
            get { return fwMinorRev; }
            set { fwMinorRev = value; OnPropertyChanged(new PropertyChangedEventArgs("FwMinorRev")); }
        }
        /// <summary>
        /// The three SwRev bytes together form major.minor.build. For example, 2.10.5 is stored as
        /// 2, 10 and 5, each limited to 255.
        /// </summary>
        byte swRevMajor;
        /// <summary>
        /// The EP6W software revision number
        /// </summary>
        [DataMember]
        public byte SwRevMajor
        {
            get { return swRevMajor; }
            set { swRevMajor = value; OnPropertyChanged(new PropertyChangedEventArgs("SwRevMajor")); }
        }
        byte swRevMinor;
        [DataMember]
        public byte SwRevMinor
        {
            get { return swRevMinor; }
            set { swRevMinor = value; OnPropertyChanged(new PropertyChangedEventArgs("SwRevMinor")); }
        }
        byte swRevBuild;
        [DataMember]
        public byte SwRevBuild
        {
            get { return swRevBuild; }
            set { swRevBuild = value; OnPropertyChanged(new PropertyChangedEventArgs("SwRevBuild")); }
        }

        /// <summary>
        /// The motor and H-reflex records have their own Temperature, and setting this one does not
        /// change theirs.
        /// </summary>
        float tempr;
        /// <summary>
        /// The temperature for the limb
        /// </summary>
        [DataMember]
        public float Temperature
        {
            get { return tempr; }
            set { tempr = value; OnPropertyChanged(new PropertyChangedEventArgs("Temperature")); }
        }

        StudyMotorRecord motor;
        /// <summary>
        /// Each child slot is null until assigned. Assigning replaces the reference and raises the
        /// event named after the property, but it does not set the child's Parent.
        /// </summary>
        [DataMember]
        public StudyMotorRecord MotorRecord
        {
            get { return motor; }
            set { motor = value; OnPropertyChanged(new PropertyChangedEventArgs("MotorRecord")); }
        }

        StudyFwaveRecord fwave;
        /// <summary>
        /// Like MotorRecord, this stores only the reference and raises FwaveRecord.
        /// </summary>
        [DataMember]
        public StudyFwaveRecord FwaveRecord
        {
            get { return fwave; }
            set { fwave = value; OnPropertyChanged(new PropertyChangedEventArgs("FwaveRecord")); }
        }

        StudySensoryRecord sensory;
        /// <summary>
        /// Stores the reference as given and raises SensoryRecord.
        /// </summary>
        [DataMember]
        public StudySensoryRecord SensoryRecord
        {
            get { return sensory; }
            set { sensory = value; OnPropertyChanged(new PropertyChangedEventArgs("SensoryRecord")); }
        }
        StudyHReflexRecord hreflex;
        /// <summary>
        /// Storing an H-reflex record here does not set its Parent to this segment.
        /// </summary>
        [DataMember]
        public StudyHReflexRecord HReflexRecord
        {
            get { return hreflex; }
            set { hreflex = value; OnPropertyChanged(new PropertyChangedEventArgs("HReflexRecord")); }
        }
    }
}
