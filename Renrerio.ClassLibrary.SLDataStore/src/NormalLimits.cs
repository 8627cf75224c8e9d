using Renrerio.ClassLibrary.SLPacketLib;
using Renrerio.ClassLibrary.SysCoreLib.Helpers;
using System;
using System.Globalization;
using System.IO;
using System.Xml;

namespace Renrerio.ClassLibrary.SLDataStore
{
    /// <summary>
    /// This object is both for retaining and persisting information about
    /// the normal limits the user has selected.  It will also be used to
    /// assess whether a test resulted in a marginal result or an error, which
    /// generates extra query questions for the user.  Whenever this object
    /// is handled, "this" instance is valid, relevant and up-to-date because
    /// it is written to disk immediately any time the user makes changes via
    /// the Options forms.
    /// </summary>
    public class NormalLimits
    {
        #region Constants
        private const string CRECOMMENDED = "Recommended";  //string to identify the recommended attribute within the author node
        private const string ISCONFIRMED = "IsConfirmed";
        private const string VALUE = "Value";
        private const string CYES = "yes"; // in NL files<4.6.10.4
        private const string CNO = "no"; // in NL files<4.6.10.4

        private const string LOWERLIMITSNORMAL = "LowerLimitsNormal";
        private const string AMPLITUDE = "Amplitude";
        private const string CV = "CV";
        private const string AUTHORIZE = "Authorize";//string to identify the authorize node
        // Following are the attribute names in amplitude and CV node. The XML file contains the attribute names in sidebar case
        private const string CONSTANT = "Constant";
        private const string AGECOEFFICIENT = "AgeCoefficient";
        private const string HEIGHTCOEFFICIENT = "HeightCoefficient";
        private const string BILATERALDIFFERENCEPERCENT = "BilateralDifferencePercent";
        #endregion

        #region Public Members
        /// <summary>
        /// New 4.1.53.3 requirement.  This member is gotten and gotten when 
        /// the normal limits are loaded from the lower limits of normal xml file.
        /// The member is referenced in NLSetupForm at various times.
        /// The member is set to "false" any time a procedure is run.
        /// </summary>
        public bool QueryAuthorization { get; set; }

        /// <summary>
        /// Defines whether dual limits are needed based on whether
        /// temperature compensation (TC) is enabled or not.
        /// </summary>
        public bool IsTemperateCompensationEnabled
        {
            get { return isTcEnabled; }
            set
            {
                isTcEnabled = value;
                if (UserDefinedAmplitude != null)
                    UserDefinedAmplitude.IsTemperatureCompensationEnabled = value;
                if (UserDefinedCV != null)
                    UserDefinedCV.IsTemperatureCompensationEnabled = value;
                nd1Amp.IsTemperatureCompensationEnabled = nd1CV.IsTemperatureCompensationEnabled = value;
                nd2Amp.IsTemperatureCompensationEnabled = nd2CV.IsTemperatureCompensationEnabled = value;
                stdAmp.IsTemperatureCompensationEnabled = stdCV.IsTemperatureCompensationEnabled = value;
            }
        }

        /// <summary>
        /// In the lower limit of normal xml file, this is assumed to be the
        /// recommended normal values. We changed this in 3.1 to
        /// allow for standardized, user defined and recommended
        /// values.  We renamed it from TreatMonographValuesAsRecomondedNormalValues
        /// to isRecomondedNormalValue.
        /// </summary>
        public NormalLimitsOption UseRecommended
        {
            get { return normalLimitOption; }
            set { normalLimitOption = value; Update_nd2CV(); }
        }

        /// <summary>
        /// Meat of this class - returns the Amplitude Normal Limit for the selected limits set.
        /// </summary>
        /// <param name="fwMajorRev"></param>
        /// <param name="getGenDevice"></param>
        /// <returns>The selected ParameterNormalLimit set</returns>
        public ParameterNormalLimit GetAmplitudeNormalLimit(int fwMajorRev, GenDevice getGenDevice)
        {

            // Monograph limits pick the second set for any Micromate and for firmware major
            // revision 2 or above. The first set is used only for other devices on revision 0 or
            // 1, so a device on revision 1 gets the 11.2 and -0.099 amplitude values.
            if( 
                normalLimitOption == NormalLimitsOption.UseMonographs || 
                normalLimitOption == NormalLimitsOption.UseMonographsAgeOnly ) 
                {
                return ((getGenDevice == GenDevice.Two || fwMajorRev >= 2) ? nd2Amp : nd1Amp);
                }
            // UseCustom returns whatever UserDefinedAmplitude holds, which is null on an instance
            // built with the parameterless constructor.
            if( normalLimitOption == NormalLimitsOption.UseCustom ) return UserDefinedAmplitude;
            if( normalLimitOption == NormalLimitsOption.UseStandardized ) return stdAmp;
            // Null, UseNone and any other option fall through to noLimit, a fresh
            // ParameterNormalLimit with no values set.
            return noLimit;
            }//end of GetAmplitude
        //------------------------------------
        /// <summary>
        /// Returns the selected Nromal Limit for Conduction Velocity
        /// </summary>
        /// <param name="fwMajorRev"></param>
        /// <param name="genDevice"></param>
        /// <returns>The selected Normal Limit for CV</returns>
        public ParameterNormalLimit GetConductionVelocityNormalLimit(int fwMajorRev, GenDevice genDevice)
        {
            // Uses the same device and firmware rule as the amplitude getter, so amplitude and CV
            // always come from the same set.
            if (
               normalLimitOption == NormalLimitsOption.UseMonographs ||
               normalLimitOption == NormalLimitsOption.UseMonographsAgeOnly
               )
            {
                // nd2CV depends on the option as it stood at the last Update_nd2CV call. Setting
                // UseRecommended refreshes it, so the age-only and age-and-height CV match the option.
                return ((genDevice == GenDevice.Two || fwMajorRev >= 2) ? nd2CV : nd1CV);
            }
            if (normalLimitOption == NormalLimitsOption.UseCustom) return UserDefinedCV;
            if (normalLimitOption == NormalLimitsOption.UseStandardized) return stdCV;
            return noLimit;
        }//end of GetConductionVelocity
        //-----------------------------------

        /// <summary>
        /// Saves the current Normal Limits Settings
        /// </summary>
        public void Save()
        {
            Save(path);
        }//end of Save
        /// <summary>
        /// Save the normal limits xml file.
        /// </summary>
        /// <param name="path"></param>
        public void Save(string path)
        {
            // Refreshes nd2CV and the limits type first, so the file and NormalLimitsType match
            // the option chosen since loading.
            Update_nd2CV();
            UpdateNormalLimitsType();
            ParameterNormalLimit saveAmp, saveCV;

            // Only the active set is written. For monograph or standardized options the custom
            // values are not persisted, so the next load reads the monograph or standardized
            // numbers back as the custom ones.
            switch (UseRecommended)
            {
                case NormalLimitsOption.UseMonographs:
                case NormalLimitsOption.UseMonographsAgeOnly:
                    saveAmp = nd2Amp;
                    saveCV = nd2CV;
                    break;
                case NormalLimitsOption.UseStandardized:
                    saveAmp = stdAmp;
                    saveCV = stdCV;
                    break;
                case NormalLimitsOption.UseCustom:
                    saveAmp = UserDefinedAmplitude;
                    saveCV = UserDefinedCV;
                    break;
                default:
                case NormalLimitsOption.Null:
                case NormalLimitsOption.UseNone:
                    saveAmp = noLimit;
                    saveCV = noLimit;
                    break;
            }

            // Uses the normalLimitOption field as the Recommended attribute, which
            // ChildNodesNameAuthorize parses back on load.
            CreateWriterXML(path, saveAmp, saveCV);
        }//end of Save(path)
        #endregion
        #region Private Members

        private ParameterNormalLimit nd1Amp;
        private ParameterNormalLimit nd1CV;
        private ParameterNormalLimit nd2Amp;
        private ParameterNormalLimit nd2CV;
        private ParameterNormalLimit stdAmp;
        private ParameterNormalLimit stdCV;
        private ParameterNormalLimit noLimit;
        private NormalLimitsOption normalLimitOption;
        private NormalLimitsType normalLimitsType;
        private bool isConfirmed;
        private bool isTcEnabled;
        private string path;
        #endregion

        #region Constructor
        public NormalLimits()
        {
        }//end of constructor 

        /// <summary>
        /// Overloaded class constructor.  Sets class members to given values.
        /// </summary>
        /// <param name="path">Full path to the normal limits xml file to be used.
        /// If the file does not exist, sets to defaults.  We created this
        /// overloaded class constructor in version 3.1 for writing a special
        /// portion of a test results file.</param>
        /// <param name="isTcEnabled">Flag as to whether temperature compensation
        /// is enabled or not.  We created this
        /// overloaded class constructor in version 3.1 for writing a special
        /// portion of a test results file.</param>
        public NormalLimits(string path, bool isTcEnabled)
        {
            // Null until the file supplies an Authorize node, so a missing or empty file leaves no
            // limits selected.
            normalLimitOption = NormalLimitsOption.Null;  //3.1: renamed from monographAgeAndHt to monographAgeOnly
            normalLimitsType = NormalLimitsType.None;
            isConfirmed = false;
            this.isTcEnabled = isTcEnabled;
            this.path = path;

            // Both branches build the custom sets before parsing, because the node handlers write
            // into them and UpdateNormalLimitsType reads them.
            if (FileHelper.CheckFileExists(path))
            {
                UserDefinedAmplitude = new ParameterNormalLimit(isTcEnabled);
                UserDefinedCV = new ParameterNormalLimit(isTcEnabled);


                XmlDocument xmlDoc = new XmlDocument();
                // A null resolver stops the loader from fetching external DTDs or entities
                // referenced by the file.
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(path);
                XmlNodeList nodeListNormalLimits = xmlDoc.GetElementsByTagName(LOWERLIMITSNORMAL);
                for (int numNode = 0; numNode < nodeListNormalLimits.Count; numNode++)
                {
                    // GetElementsByTagName already matches the name, so this check always passes.
                    // Nested LowerLimitsNormal elements would also be read, and a later node
                    // overrides an earlier one.
                    if (nodeListNormalLimits[numNode].Name == LOWERLIMITSNORMAL)
                    {
                        XmlNodeList parameterNodes = nodeListNormalLimits[numNode].ChildNodes;//LowerLimitsNormal Childnodes
                        for (int itemNbr = 0; itemNbr < parameterNodes.Count; itemNbr++)
                        {
                            // Node names are matched case-sensitively, and unknown nodes are
                            // ignored.
                            if (parameterNodes[itemNbr].Name == AMPLITUDE)
                                ChildNodesNameAmplitude(parameterNodes, itemNbr);
                            else if (parameterNodes[itemNbr].Name == CV)
                                ChildNodesNameCV(parameterNodes, itemNbr);
                            else if (parameterNodes[itemNbr].Name == AUTHORIZE)//recommended values selected
                                ChildNodesNameAuthorize(parameterNodes, itemNbr);
                            else if (parameterNodes[itemNbr].Name == ISCONFIRMED)
                                ChildNodesNameConfirmed(parameterNodes, itemNbr);   
                            
                        }
                    }
                }//end of for number of children (normal limits) loop
            }//end of if normal limt file exists
            else
            {
                UserDefinedAmplitude = new ParameterNormalLimit(isTcEnabled);
                UserDefinedCV = new ParameterNormalLimit(isTcEnabled);
            }

            // The presets are built after parsing, because Update_nd2CV inside the V2 preset reads
            // the option loaded from the Authorize node.
            PopulateRenrerioRecommendedV1(isTcEnabled);
            PopulateRenrerioRecommendedV2(isTcEnabled);
            PopulateStandardizer(isTcEnabled);

            UpdateNormalLimitsType();

            // Created last, so the getters never return null for the None option on this
            // constructor.
            noLimit = new ParameterNormalLimit(isTcEnabled);
        }//end of alternate constructor
        /// <summary>
        /// Maps the option to the type reported by NormalLimitsType. Custom limits are graded by
        /// which coefficients are zero across both parameters. For example, amplitude age 0 and CV
        /// age 0 with any nonzero height gives Height_Corrected. The check uses exact float
        /// equality, so even 0.0001 counts as a correction.
        /// </summary>
        private void UpdateNormalLimitsType()
        {
            //find our normalLimitsType
            switch (normalLimitOption)
            {
                case NormalLimitsOption.UseStandardized:
                    normalLimitsType = NormalLimitsType.Standard;
                    break;
                case NormalLimitsOption.UseMonographsAgeOnly:
                    normalLimitsType = NormalLimitsType.Age_Corrected;
                    break;
                case NormalLimitsOption.UseMonographs:
                    normalLimitsType = NormalLimitsType.Age_and_Height_Corrected;
                    break;
                case NormalLimitsOption.UseCustom:

                    // Reads the custom sets without a null check, so this needs the file-path
                    // constructor or both properties set first.
                    if (UserDefinedAmplitude.AgeCoefficient == 0 && UserDefinedCV.AgeCoefficient == 0 &&
                        UserDefinedAmplitude.HeightCoefficient == 0 && UserDefinedCV.HeightCoefficient == 0)
                    {
                        normalLimitsType = NormalLimitsType.Standard;
                        break;
                    }
                    else if (UserDefinedAmplitude.AgeCoefficient == 0 && UserDefinedCV.AgeCoefficient == 0)
                    {
                        normalLimitsType = NormalLimitsType.Height_Corrected;
                        break;
                    }
                    else if (UserDefinedAmplitude.HeightCoefficient == 0 && UserDefinedCV.HeightCoefficient == 0)
                    {
                        normalLimitsType = NormalLimitsType.Age_Corrected;
                        break;
                    }
                    else
                    {
                        normalLimitsType = NormalLimitsType.Age_and_Height_Corrected;
                        break;
                    }
                case NormalLimitsOption.Null:
                case NormalLimitsOption.UseNone:
                default:
                    normalLimitsType = NormalLimitsType.None;
                    break;
            }
        }
        //------------------------------------
        private void PopulateStandardizer(bool isTcEnabled)
        {
            // Each getter call returns a new instance, so setting the flag here does not touch
            // other users of the static values.
            stdAmp = StandarizedAmplitude;
            stdAmp.IsTemperatureCompensationEnabled = isTcEnabled;
            stdCV = StandarizedCV;
            stdCV.IsTemperatureCompensationEnabled = isTcEnabled;
        }
        //--------------------------------------------
        private void PopulateRenrerioRecommendedV2(bool isTcEnabled)
        {
            nd2Amp = MonographAmplitude;
            nd2Amp.IsTemperatureCompensationEnabled = isTcEnabled;
            Update_nd2CV();
            nd2CV.IsTemperatureCompensationEnabled = isTcEnabled;
        }//end of PopulateRenrerioRecommendedV2
        //---------------------------------------
        private void Update_nd2CV()
        {
            // Any option other than age-only, including custom and none, gets the age-and-height
            // CV.
            if (normalLimitOption == NormalLimitsOption.UseMonographsAgeOnly)
                nd2CV = MonographAgeOnlyCV;
            else
                nd2CV = MonographAgeAndHtCV;
            nd2CV.IsTemperatureCompensationEnabled = isTcEnabled;
        }
        //--------------------------------------------------
        private void PopulateRenrerioRecommendedV1(bool isTcEnabled)
        {
            //Amp
            nd1Amp = new ParameterNormalLimit(isTcEnabled);
            // These equal the MonographAmplitude values. Only the CV differs between the first and
            // second sets.
            nd1Amp.Constant = 11.2f;
            nd1Amp.AgeCoefficient = -0.099f;
            nd1Amp.HeightCoefficient = 0;
            nd1Amp.BilateralDiffPercent = 0;

            //CV
            nd1CV = new ParameterNormalLimit(isTcEnabled);
            nd1CV.Constant = 99.4f;
            nd1CV.AgeCoefficient = -0.16f;
            nd1CV.HeightCoefficient = -0.23f;
            nd1CV.BilateralDiffPercent = 0;
        }//end of PopulateRenrerioRecommendedV1
        //---------------------------------------
        /// <summary>
        /// When an Authorize node is encountered in the 
        /// Normal Limit XML file, this function is called.
        /// </summary>
        /// <param name="childNodes">list of child nodes to hunt for the 
        /// recommended flag</param>
        /// <param name="itemNbr">index into the list of child nodes</param>
        private void ChildNodesNameAuthorize(XmlNodeList childNodes, int itemNbr)
        {
            XmlNode childItemNode = childNodes[itemNbr];//this is a "node" item from above
            // Attributes may be null for non-element child nodes such as comments or text, so only
            // element nodes are expected here.
            for (int attrIndx = 0; attrIndx < childItemNode.Attributes.Count; attrIndx++)
            {
                if (childItemNode.Attributes[attrIndx].Name == CRECOMMENDED)
                {
                    // Accepts the legacy yes and no values as well as the lowercase enum names. An
                    // unrecognised value leaves the option unchanged, which is Null after
                    // construction.
                    string isRecomended = childItemNode.Attributes[attrIndx].Value.Trim().ToLower();

                    //new in version 3.1.30.33
                    if ( (isRecomended == CYES) || 
                        isRecomended == NormalLimitsOption.UseMonographs.ToString().ToLower() )
                    {
                        //added version 3.1.30.33
                        UseRecommended = NormalLimitsOption.UseMonographs; 
                    }
                    else if ((isRecomended == CNO) ||
                            isRecomended == NormalLimitsOption.UseCustom.ToString().ToLower() )
                    {
                        UseRecommended = NormalLimitsOption.UseCustom;
                    }
                    else if( isRecomended == NormalLimitsOption.UseMonographsAgeOnly.ToString().ToLower() )
                    {
                        UseRecommended = NormalLimitsOption.UseMonographsAgeOnly;
                    }
                    else if ( isRecomended == NormalLimitsOption.UseStandardized.ToString().ToLower() )
                    {
                        UseRecommended = NormalLimitsOption.UseStandardized;
                    }
                    else if( isRecomended == NormalLimitsOption.UseNone.ToString().ToLower()  )
                    {
                        UseRecommended = NormalLimitsOption.UseNone;
                    }


                } // end of recommended node
                else if (childItemNode.Attributes[attrIndx].Name == "QueryAuthorization")
                {
                    bool authorize = false;
                    // A value that fails to parse leaves authorize false. Boolean.TryParse accepts
                    // "True" and "False" in any case, which matches XmlWriter output.
                    Boolean.TryParse(childItemNode.Attributes[attrIndx].Value, out authorize);
                    QueryAuthorization = authorize;
                }
            }//end of for attribute in node item list
        }//end of ChildNodesNameAuthorize
        //---------------------------------------
        /// <summary>
        /// When a IsConfirmed node is encountered in the 
        /// Normal Limit XML file, this function is called.
        /// </summary>
        /// <param name="childNodes">list of child nodes to hunt for the 
        /// isconfirmed flag</param>
        /// <param name="itemNbr">index into the list of child nodes</param>
        private void ChildNodesNameConfirmed(XmlNodeList childNodes, int itemNbr)
        {
            XmlNode childItemNode = childNodes[itemNbr]; // this is a "node" item from above
            for (int attrIndx = 0; attrIndx < childItemNode.Attributes.Count; attrIndx++)
            {
                if (childItemNode.Attributes[attrIndx].Name == VALUE)
                {
                    bool confirm = false;
                    Boolean.TryParse(childItemNode.Attributes[attrIndx].Value, out confirm);
                    IsConfirmed = confirm;
                }
            }//end of for attribute in node item list
        }//end of ChildNodesNameConfirmed
        //---------------------------------------
        private void ChildNodesNameCV(XmlNodeList childNodes, int itemNbr)
        {
            XmlNode childItemNode = childNodes[itemNbr];//this is a "node" item from above
            for (int attrIndx = 0; attrIndx < childItemNode.Attributes.Count; attrIndx++)
            {
                string strCurrentAttribute = childItemNode.Attributes[attrIndx].Value;
                // Every attribute is parsed before its name is checked. An unparsable value stores
                // 0, which UpdateNormalLimitsType treats as no correction.
                float nonText = TryParseFloatWithInvariantCulture(strCurrentAttribute);
                switch (childItemNode.Attributes[attrIndx].Name)
                {
                    case CONSTANT:
                        UserDefinedCV.Constant = nonText;
                        break;
                    case AGECOEFFICIENT:
                        UserDefinedCV.AgeCoefficient = nonText;
                        break;
                    case HEIGHTCOEFFICIENT:
                        UserDefinedCV.HeightCoefficient = nonText;
                        break;
                    case BILATERALDIFFERENCEPERCENT:
                        UserDefinedCV.BilateralDiffPercent = nonText;
                        break;
                }
            }//end of for attribute in node item list
        }//end of childnodesnamecv

        private void ChildNodesNameAmplitude(XmlNodeList childNodes, int itemNbr)
        {
            XmlNode childItemNode = childNodes[itemNbr];//this is a "node" item from above
            for (int attrIndx = 0; attrIndx < childItemNode.Attributes.Count; attrIndx++)
            {
                string strCurrentAttribute = childItemNode.Attributes[attrIndx].Value;
                float nonText = TryParseFloatWithInvariantCulture(strCurrentAttribute);
                switch (childItemNode.Attributes[attrIndx].Name)
                {
                    case CONSTANT:
                        UserDefinedAmplitude.Constant = nonText;
                        break;
                    case AGECOEFFICIENT:
                        UserDefinedAmplitude.AgeCoefficient = nonText;
                        break;
                    case HEIGHTCOEFFICIENT:
                        UserDefinedAmplitude.HeightCoefficient = nonText;
                        break;
                    case BILATERALDIFFERENCEPERCENT:
                        UserDefinedAmplitude.BilateralDiffPercent = nonText;
                        break;
                }
            }//end of for attribute in attribute list
        }//end of childnodesnameamplitude
        private float TryParseFloatWithInvariantCulture(string textValue)
        {
            float value;
            // Commas become dots, so "11,2" written under a comma-decimal culture reads back as
            // 11.2. A value with a thousands separator such as "1,234.5" then fails and gives 0.
            float.TryParse(textValue.Trim().Replace(',', '.'), System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture, out value);
            return value;
        }
        public bool IsConfirmed
        {
            get { return isConfirmed; }
            set { isConfirmed = value; }
        }

        /// <summary>
        /// When checking to see if a test result is marginal, we check first to
        /// see if the user has selected custom lower limits.  If so, we compare
        /// the test's results to those custom limits.
        /// </summary>
        public ParameterNormalLimit UserDefinedAmplitude { get; set; }
        /// <summary>
        /// When checking to see if a test result has a result value that might instigate
        /// a 'marginal' query, we have to check the users selected lower limits.  In the
        /// case of customized limits, we check them against the users customized CV limits.
        /// </summary>
        public ParameterNormalLimit UserDefinedCV { get; set; }

        /// <summary>
        /// Accessor for "this" Normal Limit's File Path
        /// </summary>
        public string Path
        {
            get { return this.path; }
        }
        /// <summary>
        /// 3.1.38.1  This information is used by the Multiple Protocol Test script. It assumes the software is using
        /// the monographs (age and height corrected). If the type of normal limits is not monograph age and height
        /// we want to switch to that because the script will show missing results in that case. If the next procedure does not require
        /// custom normal limits, these are restored after the run to the initial custom values.
        /// </summary>
        public NormalLimitsType NormalLimitsType
        {
            get
            {
                return normalLimitsType;
            }
        }

        #endregion

        #region Static Members
        /// <summary>
        /// 3.1.38.2
        /// function to create a xml file for normal limits
        /// </summary>
        /// <param name="path"></param>
        /// <param name="saveAmp"></param>
        /// <param name="saveCV"></param>
        private void CreateWriterXML( string path, ParameterNormalLimit saveAmp,ParameterNormalLimit saveCV )
        {
            XmlWriterSettings xmlsettings = new XmlWriterSettings();
            xmlsettings.Indent = true;
            xmlsettings.OmitXmlDeclaration = false;
            xmlsettings.Encoding = System.Text.Encoding.Unicode;
            // FileMode.Create truncates an existing file. If writing fails partway, the file is
            // left incomplete.
            using (FileStream outFile = new FileStream( path, FileMode.Create ))
            {
                XmlWriter x = XmlWriter.Create( outFile, xmlsettings );
                // The true argument writes standalone="yes" in the declaration.
                x.WriteStartDocument( true );
                x.WriteComment( "This xml file is a representation of your lower limits of normal." );
                // start"LowerLimitsNormal"
                x.WriteStartElement( LOWERLIMITSNORMAL );
                //start "Authorized"
                x.WriteStartElement( AUTHORIZE );//--authorize
                x.WriteStartAttribute( CRECOMMENDED );
                // Written as the exact enum name, for example "UseMonographsAgeOnly". The reader
                // lowercases it before comparing.
                x.WriteValue( normalLimitOption.ToString() );
                x.WriteEndAttribute();
                x.WriteStartAttribute( "QueryAuthorization" );
                x.WriteValue( QueryAuthorization );
                x.WriteEndAttribute();
                x.WriteEndElement(); // end

                //start IsConfirmed added
                x.WriteStartElement( ISCONFIRMED ); // Start IsConfirmed
                x.WriteStartAttribute( VALUE );
                x.WriteValue( IsConfirmed );
                x.WriteEndAttribute();
                x.WriteEndElement(); // EndIsConfirmed

                //start amplitude
                x.WriteStartElement( AMPLITUDE );
                x.WriteStartAttribute( CONSTANT );
                // ToString uses the current culture and may write a comma decimal separator. The
                // reader's comma replacement exists to handle this.
                x.WriteValue( saveAmp.Constant.ToString() );
                x.WriteEndAttribute();
                x.WriteStartAttribute( AGECOEFFICIENT );
                x.WriteValue( saveAmp.AgeCoefficient.ToString() );
                x.WriteEndAttribute();
                x.WriteStartAttribute( HEIGHTCOEFFICIENT );
                x.WriteValue( saveAmp.HeightCoefficient.ToString() );
                x.WriteEndAttribute();
                x.WriteStartAttribute( BILATERALDIFFERENCEPERCENT );
                x.WriteValue( saveAmp.BilateralDiffPercent.ToString() );
                x.WriteEndAttribute();
                x.WriteEndElement();//end amplitude
                //start cv
                x.WriteStartElement( CV );
                x.WriteStartAttribute( CONSTANT );
                x.WriteValue( saveCV.Constant.ToString() );
                x.WriteEndAttribute();
                x.WriteStartAttribute( AGECOEFFICIENT );
                x.WriteValue( saveCV.AgeCoefficient.ToString() );
                x.WriteEndAttribute();
                x.WriteStartAttribute( HEIGHTCOEFFICIENT );
                x.WriteValue( saveCV.HeightCoefficient.ToString() );
                x.WriteEndAttribute();
                x.WriteStartAttribute( BILATERALDIFFERENCEPERCENT );
                x.WriteValue( saveCV.BilateralDiffPercent.ToString() );
                x.WriteEndAttribute();
                x.WriteEndElement();
                x.WriteEndElement();
                //dod all the open tags immediately
                x.WriteEndDocument();
                //closes the underlying stream after flushing the buffer
                x.Flush();
                outFile.Close();
            }
        }//end of CreateWriterXML
        public static ParameterNormalLimit MonographAmplitude
        {
            get
            {
                // Each access returns a new instance with temperature compensation on. Callers set
                // the flag they need afterwards.
                return new ParameterNormalLimit( true ) { Constant = 11.2f, AgeCoefficient = -.099f, HeightCoefficient = 0, BilateralDiffPercent = 0 };
            }
        }
        public static ParameterNormalLimit MonographAgeAndHtCV
        {
            get
            {
                new ParameterNormalLimit( true );
                return new ParameterNormalLimit( true ) { Constant = 85.5f, AgeCoefficient = -.13f, HeightCoefficient = -.2f, BilateralDiffPercent = 0 };
            }
        }
        public static ParameterNormalLimit MonographAgeOnlyCV
        {
            get
            {
                new ParameterNormalLimit( true );
                return new ParameterNormalLimit( true ) { Constant = 49.3f, AgeCoefficient = -.13f, HeightCoefficient = 0, BilateralDiffPercent = 0 };
            }
        }

        public static ParameterNormalLimit StandarizedAmplitude
        {
            // Only Constant is set, so the standardized limit has no age or height dependence.
            get { return new ParameterNormalLimit( true ) { Constant = 5 }; }
        }

        public static ParameterNormalLimit StandarizedCV
        {
            get { return new ParameterNormalLimit( true ) { Constant = 41 }; }
        }

        #endregion
    }
}
