/*
 * Defines four serializable study records: reference statements, sensory results, per-study
 * settings and recorded waveforms. Each class keeps its values in private fields and exposes them
 * as [DataMember] properties, so DataContractSerializer reads and writes them through the property
 * accessors. Most setters store the value and then raise PropertyChanged through a virtual
 * OnPropertyChanged. StudySettingsRecord mostly raises only when the value really changes, while
 * the other classes raise on every assignment. The classes share no state and need no call order;
 * a listener only has to subscribe to PropertyChanged before the values it cares about are set.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Renrerio.DataContracts
{
  /// <summary>
  /// Plain holder with an empty constructor region, so fields start at their defaults: zero
  /// numbers, null Prose and Timestamp, false IsSelected, and Flags at the zero value of
  /// RefStatementFlags.
  /// </summary>
  [DataContract]
  public class StudyRefStatementRecord
  {
    #region members
    private int studyId;
    private short itemNbr;
    private int libraryId;
    private int libraryVersion;
    private string prose;
    private RefStatementFlags flags;
    private bool isSelected;
    private byte[] timestamp;
    #endregion

    #region INotifyPropertyChanged implementation
    /// <summary>
    /// Declared virtual along with OnPropertyChanged so a derived class can change how
    /// notifications are raised. Unlike StudyWaveformRecord, this class does not declare
    /// INotifyPropertyChanged, so the event is reachable only through this class type.
    /// </summary>
    public virtual event PropertyChangedEventHandler PropertyChanged;

    public virtual void OnPropertyChanged(PropertyChangedEventArgs e)
    {
      // With no subscribers the event is null and the call is skipped, so setters run without
      // effect on a new or freshly deserialized object.
      if (PropertyChanged != null)
      {
        this.PropertyChanged(this, e);
      }
    }
    #endregion

    #region public properties
    [DataMember]
    public int StudyId
    {
      get { return studyId; }
      set { studyId = value; OnPropertyChanged(new PropertyChangedEventArgs("StudyId")); }
    }

    /// <summary>
    /// Serialized under the name StatementNbr but stored in itemNbr; as a short it holds values
    /// from -32768 to 32767.
    /// </summary>
    [DataMember]
    public short StatementNbr
    {
      get { return itemNbr; }
      // Raises on every assignment, even when the new value equals the old one, as do all setters
      // in this class.
      set { itemNbr = value; OnPropertyChanged(new PropertyChangedEventArgs("StatementNbr")); }
    }

    [DataMember]
    public int LibraryId
    {
      get { return libraryId; }
      set { libraryId = value; OnPropertyChanged(new PropertyChangedEventArgs("LibraryId")); }
    }

    [DataMember]
    public int LibraryVersion
    {
      get { return libraryVersion; }
      set { libraryVersion = value; OnPropertyChanged(new PropertyChangedEventArgs("LibraryVersion")); }
    }

    [DataMember]
    public string Prose
    {
      get { return prose; }
      set { prose = value; OnPropertyChanged(new PropertyChangedEventArgs("Prose")); }
    }

    [DataMember]
    public RefStatementFlags Flags
    {
      get { return flags; }
      set { flags = value; OnPropertyChanged(new PropertyChangedEventArgs("Flags")); }
    }

    [DataMember]
    public bool IsSelected
    {
      get { return isSelected; }
      set { isSelected = value; OnPropertyChanged(new PropertyChangedEventArgs("IsSelected")); }
    }
    /// <summary>
    /// The setter keeps the caller's array reference rather than a copy, so editing that array
    /// later changes this record without any PropertyChanged.
    /// </summary>
    [DataMember]
    public Byte[] Timestamp
    {
      get { return timestamp; }
      set { timestamp = value; OnPropertyChanged(new PropertyChangedEventArgs("Timestamp")); }
    }

    #endregion

    #region constructor

    #endregion
  }

  /// <summary>
  /// Holds one sensory result: onset, peak, duration, amplitude, distance and Cv values as floats,
  /// plus the locations, limb, flags and temperature stored with them. Parent is a DataMember too,
  /// so serializing this record also serializes the parent segment record it points to.
  /// </summary>
  [DataContract]
  public class StudySensoryRecord
  {
    #region members
    private int studyId;
    private StudyNctSegmentRecord parent;
    private UInt64 tid;
    private StimLocale stimLocation;
    private DetectLocale detectLocation;
    private EndUsersFlags flags;
    private float onset;
    private float negPeak;
    private float posPeak;
    private float durBaseToPeak;
    private float durPeakToPeak;
    private float amplBaseToPeak;
    private float ampPeakToPeak;
    private float onsetCV;
    private float cvNegPeak;
    private float srDistance;
    private StimLocale toStimLocation;
    private float segDistance;
    private float cvSegOnset;
    private float temperature;
    private WaveResultsStatus wvResultStatus;
    private byte[] timestamp;
    private DateTime? testDate;
    private Limb limb;
    #endregion

    #region INotifyPropertyChanged implementation
    public virtual event PropertyChangedEventHandler PropertyChanged;

    public virtual void OnPropertyChanged(PropertyChangedEventArgs e)
    {
      if (this.PropertyChanged != null)
      {
        this.PropertyChanged(this, e);
      }
    }
    #endregion

    #region public properties
    /// <summary>
    /// No check ties this value to Parent; the two are set independently.
    /// </summary>
    [DataMember]
    public int StudyId
    {
      get { return studyId; }
      set { studyId = value; OnPropertyChanged(new PropertyChangedEventArgs("StudyId")); }
    }

    /// <summary>
    /// Set without a change check, so assigning the same parent again still raises Parent.
    /// </summary>
    [DataMember]
    public StudyNctSegmentRecord Parent
    {
      get { return parent; }
      set { parent = value; OnPropertyChanged(new PropertyChangedEventArgs("Parent")); }
    }

    [DataMember]
    public UInt64 Tid
    {
      get { return tid; }
      set { tid = value; OnPropertyChanged(new PropertyChangedEventArgs("Tid")); }
    }

    [DataMember]
    public StimLocale StimLocation
    {
      get { return stimLocation; }
      set { stimLocation = value; OnPropertyChanged(new PropertyChangedEventArgs("StimLocation")); }
    }

    [DataMember]
    public DetectLocale DetectLocation
    {
      get { return detectLocation; }
      set { detectLocation = value; OnPropertyChanged(new PropertyChangedEventArgs("DetectLocation")); }
    }

    [DataMember]
    public EndUsersFlags Flags
    {
      get { return flags; }
      set { flags = value; OnPropertyChanged(new PropertyChangedEventArgs("Flags")); }
    }

    /// <summary>
    /// None of the float values are computed or checked here; whatever a caller stores, including
    /// negative numbers or NaN, is kept and serialized as is.
    /// </summary>
    [DataMember]
    public float Onset
    {
      get { return onset; }
      set { onset = value; OnPropertyChanged(new PropertyChangedEventArgs("Onset")); }
    }

    [DataMember]
    public float NegativePeak
    {
      get { return negPeak; }
      set { negPeak = value; OnPropertyChanged(new PropertyChangedEventArgs("NegativePeak")); }
    }

    [DataMember]
    public float PositivePeak
    {
      get { return posPeak; }
      set { posPeak = value; OnPropertyChanged(new PropertyChangedEventArgs("PositivePeak")); }
    }

    [DataMember]
    public float DurBaseToPeak
    {
      get { return durBaseToPeak; }
      set { durBaseToPeak = value; OnPropertyChanged(new PropertyChangedEventArgs("DurBaseToPeak")); }
    }

    [DataMember]
    public float DurPeakToPeak
    {
      get { return durPeakToPeak; }
      set { durPeakToPeak = value; OnPropertyChanged(new PropertyChangedEventArgs("DurPeakToPeak")); }
    }

    [DataMember]
    public float AmpBaseToPeak
    {
      get { return amplBaseToPeak; }
      set { amplBaseToPeak = value; OnPropertyChanged(new PropertyChangedEventArgs("AmpBaseToPeak")); }
    }

    [DataMember]
    public float AmpPeakToPeak
    {
      get { return ampPeakToPeak; }
      set { ampPeakToPeak = value; OnPropertyChanged(new PropertyChangedEventArgs("AmpPeakToPeak")); }
    }

    [DataMember]
    public float CvOnset
    {
      get { return onsetCV; }
      set { onsetCV = value; OnPropertyChanged(new PropertyChangedEventArgs("CvOnset")); }
    }

    [DataMember]
    public float CvNegPeak
    {
      get { return cvNegPeak; }
      set { cvNegPeak = value; OnPropertyChanged(new PropertyChangedEventArgs("CvNegPeak")); }
    }

    [DataMember]
    public float SRDistance
    {
      get { return srDistance; }
      set { srDistance = value; OnPropertyChanged(new PropertyChangedEventArgs("SRDistance")); }
    }

    /// <summary>
    /// Uses the same StimLocale type as StimLocation. SegDistance and CvSegOnset below are separate
    /// stored floats and are not derived from these locations in this class.
    /// </summary>
    [DataMember]
    public StimLocale ToStimLocation
    {
      get { return toStimLocation; }
      set { toStimLocation = value; OnPropertyChanged(new PropertyChangedEventArgs("ToStimLocation")); }
    }


    [DataMember]
    public float SegDistance
    {
      get { return segDistance; }
      set { segDistance = value; OnPropertyChanged(new PropertyChangedEventArgs("SegDistance")); }
    }

    [DataMember]
    public float CvSegOnset
    {
      get { return cvSegOnset; }
      set { cvSegOnset = value; OnPropertyChanged(new PropertyChangedEventArgs("CvSegOnset")); }
    }

    [DataMember]
    public float Temperature
    {
      get { return temperature; }
      set { temperature = value; OnPropertyChanged(new PropertyChangedEventArgs("Temperature")); }
    }
    [DataMember]
    public WaveResultsStatus WaveResultStatus
    {
      get { return wvResultStatus; }
      set { wvResultStatus = value; OnPropertyChanged(new PropertyChangedEventArgs("WaveResultStatus")); }
    }
    /// <summary>
    /// Like the other Timestamp properties, stores the array reference itself and always raises.
    /// </summary>
    [DataMember]
    public Byte[] Timestamp
    {
      get { return timestamp; }
      set { timestamp = value; OnPropertyChanged(new PropertyChangedEventArgs("Timestamp")); }
    }
    [DataMember]
    //optional field, null means not set
    public DateTime? TestDate
    {
      get { return testDate; }
      set { testDate = value; OnPropertyChanged(new PropertyChangedEventArgs("TestDate")); }
    }
    [DataMember]
    public Limb Limb
    {
      get { return limb; }
      set { limb = value; OnPropertyChanged(new PropertyChangedEventArgs("Limb")); }
    }
    #endregion

    #region constructor

    #endregion
  }

  /// <summary>
  /// Per-study display and export settings. Unlike the other records, most setters here compare old
  /// and new values and stay silent when nothing changed; StudyId and Timestamp still raise on
  /// every assignment.
  /// </summary>
  [DataContract]
  public class StudySettingsRecord
  {
    #region members
    private int studyId;
    private StudyExamRecord parent;
    private int walUTCDiff;
    private int devUTCDiff;
    /// <summary>
    /// Strings start empty rather than null and the option enums start at their Null member, but
    /// DataContractSerializer does not run field initializers when it creates an object, so a
    /// payload lacking one of these members leaves it null or zero instead.
    /// </summary>
    private string dateFormat = string.Empty;
    private string timeFormat = string.Empty;
    private string practice = string.Empty;
    private string address1 = string.Empty;
    private string address2 = string.Empty;
    private int localeId;
    private MeasureUnits measureUnits = MeasureUnits.Null;
    /// <summary>
    /// No initializer, so EHRExportStatus and ResultsTableStyle start at the zero value of their
    /// enum types.
    /// </summary>
    private EHRExportStatus exportStatus;
    private AdvMotorParamOptions motorParams = AdvMotorParamOptions.Null;
    private AdvFwaveParamOptions fwaveParams = AdvFwaveParamOptions.Null;
    private AdvSensoryParamOptions sensoryParams = AdvSensoryParamOptions.Null;
    private AdvHReflexParamOptions hreflexParams = AdvHReflexParamOptions.Null;
    private ResultsTableStyles resultsTableStyle;
    private float hreflexTraceSpread;
    private float fwaveTraceSpread;
    private byte[] timestamp;
    #endregion

    #region INotifyPropertyChanged implementation
    public virtual event PropertyChangedEventHandler PropertyChanged;

    public virtual void OnPropertyChanged(PropertyChangedEventArgs e)
    {
      if (PropertyChanged != null)
      {
        PropertyChanged(this, e);
      }
    }
    #endregion

    #region public properties
    [DataMember]
    public int StudyId
    {
      get { return studyId; }
      set { studyId = value; OnPropertyChanged(new PropertyChangedEventArgs("StudyId")); }
    }

    [DataMember]
    public StudyExamRecord Parent
    {
      get { return parent; }
      set
      {
        // Compared with !=, so what counts as a change follows that operator for StudyExamRecord.
        if (parent != value)
        {
          parent = value;
          OnPropertyChanged(new PropertyChangedEventArgs("Parent"));
        }
      }
    }

    [DataMember]
    public int WalUTCDiff
    {
      get { return walUTCDiff; }
      // Plain int with no range check; the guard means assigning the current value, such as 0 on a
      // new record, raises nothing.
      set { if (walUTCDiff != value) { walUTCDiff = value; OnPropertyChanged(new PropertyChangedEventArgs("WalUTCDiff")); } }
    }

    [DataMember]
    public int DevUTCDiff
    {
      get { return devUTCDiff; }
      set { if (devUTCDiff != value) { devUTCDiff = value; OnPropertyChanged(new PropertyChangedEventArgs("DevUTCDiff")); } }
    }

    [DataMember]
    public string DateFormat
    {
      get { return dateFormat; }
      // String != compares contents, so setting the same text again raises nothing, while
      // switching between an empty string and null counts as a change and raises.
      set { if (dateFormat != value) { dateFormat = value; OnPropertyChanged(new PropertyChangedEventArgs("DateFormat")); } }
    }

    [DataMember]
    public string TimeFormat
    {
      get { return timeFormat; }
      set { if (timeFormat != value) { timeFormat = value; OnPropertyChanged(new PropertyChangedEventArgs("TimeFormat")); } }
    }

    [DataMember]
    public string Practice
    {
      get { return practice; }
      set { if (practice != value) { practice = value; OnPropertyChanged(new PropertyChangedEventArgs("Practice")); } }
    }

    [DataMember]
    public string PracticeAddress1
    {
      get { return address1; }
      set { if (address1 != value) { address1 = value; OnPropertyChanged(new PropertyChangedEventArgs("PracticeAddress1")); } }
    }

    /// <summary>
    /// The property name and the string passed to PropertyChangedEventArgs must stay identical,
    /// here PraticeAddress2, or listeners that match by name stop seeing updates.
    /// </summary>
    [DataMember]
    public string PraticeAddress2
    {
      get { return address2; }
      set { if (address2 != value) { address2 = value; OnPropertyChanged(new PropertyChangedEventArgs("PraticeAddress2")); } }
    }

    [DataMember]
    public int LocaleId
    {
      get { return localeId; }
      set { if (localeId != value) { localeId = value; OnPropertyChanged(new PropertyChangedEventArgs("LocaleId")); } }
    }

    [DataMember]
    public MeasureUnits MeasureUnits
    {
      get { return measureUnits; }
      set { if (measureUnits != value) { measureUnits = value; OnPropertyChanged(new PropertyChangedEventArgs("MeasureUnits")); } }
    }

    [DataMember]
    public EHRExportStatus EHRExportStatus
    {
      get { return exportStatus; }
      set { if (exportStatus != value) { exportStatus = value; OnPropertyChanged(new PropertyChangedEventArgs("EHRExportStatus")); } }
    }
    [DataMember]
    public AdvMotorParamOptions MotorParams
    {
      get { return motorParams; }
      set
      {
        // Enum comparison is by numeric value, so assigning a combination equal to the current one
        // raises nothing.
        if (motorParams != value)
        {
          motorParams = value;
          OnPropertyChanged(new PropertyChangedEventArgs("MotorParams"));
        }
      }
    }
    [DataMember]
    public AdvFwaveParamOptions FwaveParams
    {
      get { return fwaveParams; }
      set
      {
        if (fwaveParams != value)
        {
          fwaveParams = value;
          OnPropertyChanged(new PropertyChangedEventArgs("FwaveParams"));
        }
      }
    }
    [DataMember]
    public AdvSensoryParamOptions SensoryParams
    {
      get { return sensoryParams; }
      set
      {
        if (sensoryParams != value)
        {
          sensoryParams = value;
          OnPropertyChanged(new PropertyChangedEventArgs("SensoryParams"));
        }
      }
    }
    [DataMember]
    public AdvHReflexParamOptions HReflexParams
    {
      get { return hreflexParams; }
      set
      {
        if (hreflexParams != value)
        {
          hreflexParams = value;
          OnPropertyChanged(new PropertyChangedEventArgs("HReflexParams"));
        }
      }
    }
    [DataMember]
    public ResultsTableStyles ResultsTableStyle
    {
      get { return resultsTableStyle; }
      set
      {
        if (resultsTableStyle != value)
        {
          resultsTableStyle = value;
          OnPropertyChanged(new PropertyChangedEventArgs("ResultsTableStyle"));
        }
      }
    }

    [DataMember]
    public float HReflexTraceSpread
    {
      get { return hreflexTraceSpread; }
      set
      {
        // For floats != is exact: NaN never equals itself, so assigning NaN raises every time,
        // while 0.0f and -0.0f compare equal, so assigning one over the other raises nothing and
        // keeps the old sign.
        if (hreflexTraceSpread != value)
        {
          hreflexTraceSpread = value;
          OnPropertyChanged(new PropertyChangedEventArgs("HReflexTraceSpread"));
        }
      }
    }

    [DataMember]
    public float FwaveTraceSpread
    {
      get { return fwaveTraceSpread; }
      set
      {
        if (fwaveTraceSpread != value)
        {
          fwaveTraceSpread = value;
          OnPropertyChanged(new PropertyChangedEventArgs("FwaveTraceSpread"));
        }
      }
    }

    /// <summary>
    /// Always raises, unlike the guarded setters above, and stores the array reference itself.
    /// </summary>
    [DataMember]
    public Byte[] Timestamp
    {
      get { return timestamp; }
      set { timestamp = value; OnPropertyChanged(new PropertyChangedEventArgs("Timestamp")); }
    }
    #endregion

    #region constructor
    #endregion
  }

  /// <summary>
  /// One recorded trace with its sample arrays, cursor positions, sampling period and the nerve,
  /// muscle, limb and locations it belongs to. It is the only class here that declares
  /// INotifyPropertyChanged.
  /// </summary>
  [DataContract]
  public class StudyWaveformRecord : INotifyPropertyChanged
  {
    #region waveformtype
    /// <summary>
    /// Stored as a byte: Motor through HReflex take 0 to 4 in order, EMG is 128 and Null is 255. A
    /// new record's Type is 0, which is Motor, not Null, until it is set.
    /// </summary>
    public enum WaveformType : byte
    {
      Motor,
      Fwave,
      Sensory,
      Awave,
      HReflex,
      EMG = 128,
      Null = 255
    }
    #endregion

    #region states
    /// <summary>
    /// Bit flags: NotUsable is 1 and EDITED is 2, so a trace that is both has UsageState 3. Normal
    /// is 0 and means no bit is set, so test it by equality, since HasFlag(Normal) is true for
    /// every value.
    /// </summary>
    [Flags]
    public enum States : byte
    {
      Normal = 0,
      NotUsable = 1,
      EDITED = 2
    }

    #endregion

    #region members
    private int studyId;
    private UInt64 tid;
    private WaveformType waveType;
    private int index;
    private States state;
    private Nerve nerve;
    private int observationNbr;
    private int muscleId;
    private Limb limb;
    private StimLocale stimLocation;
    private DetectLocale detectLocation;
    private float cursorX1;
    private float cursorX2;
    private float cursorX3;
    private float samplingPeriod;

    /// <summary>
    /// Both arrays are stored by reference; nothing here checks that XSamples and YSamples have the
    /// same length or agree with SamplingPeriod.
    /// </summary>
    private float[] xSamples;
    private float[] ySamples;
    #endregion

    #region INotifyPropertyChanged implementation
    public virtual event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Public, so code outside the class can also raise the event, passing any property name it
    /// chooses.
    /// </summary>
    public virtual void OnPropertyChanged(PropertyChangedEventArgs e)
    {
      if (PropertyChanged != null)
      {
        PropertyChanged(this, e);
      }
    }
    #endregion

    #region public properties
    [DataMember]
    public int StudyId
    {
      get { return studyId; }
      set { studyId = value; OnPropertyChanged(new PropertyChangedEventArgs("StudyId")); }
    }

    [DataMember]
    public UInt64 Tid
    {
      get { return tid; }
      set { tid = value; OnPropertyChanged(new PropertyChangedEventArgs("Tid")); }
    }

    [DataMember]
    public WaveformType Type
    {
      get { return waveType; }
      set { waveType = value; OnPropertyChanged(new PropertyChangedEventArgs("Type")); }
    }

    [DataMember]
    public int Index
    {
      get { return index; }
      set { index = value; OnPropertyChanged(new PropertyChangedEventArgs("Index")); }
    }

    /// <summary>
    /// Serialized and announced as UsageState, not under the field or enum name.
    /// </summary>
    [DataMember]
    public States UsageState
    {
      get { return state; }
      set { state = value; OnPropertyChanged(new PropertyChangedEventArgs("UsageState")); }
    }

    [DataMember]
    public Nerve Nerve
    {
      get { return nerve; }
      set { nerve = value; OnPropertyChanged(new PropertyChangedEventArgs("Nerve")); }
    }

    [DataMember]
    public int ObservationNbr
    {
      get { return observationNbr; }
      set { observationNbr = value; OnPropertyChanged(new PropertyChangedEventArgs("ObservationNbr")); }
    }

    [DataMember]
    public int MuscleId
    {
      get { return muscleId; }
      set { muscleId = value; OnPropertyChanged(new PropertyChangedEventArgs("MuscleId")); }
    }

    [DataMember]
    public Limb Limb
    {
      get { return limb; }
      set { limb = value; OnPropertyChanged(new PropertyChangedEventArgs("Limb")); }
    }

    [DataMember]
    public StimLocale StimLocation
    {
      get { return stimLocation; }
      set { stimLocation = value; OnPropertyChanged(new PropertyChangedEventArgs("StimLocation")); }
    }

    [DataMember]
    public DetectLocale DetectLocation
    {
      get { return detectLocation; }
      set { detectLocation = value; OnPropertyChanged(new PropertyChangedEventArgs("DetectLocation")); }
    }

    /// <summary>
    /// The three cursor positions are independent floats; nothing here orders them or keeps them
    /// inside the sample range.
    /// </summary>
    [DataMember]
    public float CursorX1
    {
      get { return cursorX1; }
      set { cursorX1 = value; OnPropertyChanged(new PropertyChangedEventArgs("CursorX1")); }
    }

    [DataMember]
    public float CursorX2
    {
      get { return cursorX2; }
      set { cursorX2 = value; OnPropertyChanged(new PropertyChangedEventArgs("CursorX2")); }
    }

    [DataMember]
    public float CursorX3
    {
      get { return cursorX3; }
      set { cursorX3 = value; OnPropertyChanged(new PropertyChangedEventArgs("CursorX3")); }
    }

    [DataMember]
    public float SamplingPeriod
    {
      get { return samplingPeriod; }
      set { samplingPeriod = value; OnPropertyChanged(new PropertyChangedEventArgs("SamplingPeriod")); }
    }

    /// <summary>
    /// Unlike every other property in this class, XSamples and YSamples raise no PropertyChanged,
    /// so listeners are not told when either array is replaced or edited in place.
    /// </summary>
    [DataMember]
    public float[] XSamples
    {
      get { return xSamples; }
      set { xSamples = value; }
    }

    [DataMember]
    public float[] YSamples
    {
      get { return ySamples; }
      set { ySamples = value; }
    }
    #endregion

    #region constructor

    #endregion
  }
}
