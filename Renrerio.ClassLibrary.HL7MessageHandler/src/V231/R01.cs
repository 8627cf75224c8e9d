using System;
using System.Linq;
using System.Text;
using Renrerio.ClassLibrary.SLDataStore;
using NHapi.Base;
using NHapi.Base.Model;
using NHapi.Base.Parser;
using NHapi.Base.validation;
using NHapi.Base.validation.impl;
using NHapi.Model.V231.Datatype;
using NHapi.Model.V231.Group;
using NHapi.Model.V231.Segment;
using NHapi.Model.V231.Message;
using Renrerio.ClassLibrary.SLPacketLib;

namespace Renrerio.ClassLibrary.HL7MessageHandler.V231
{
    /// <summary>
    /// Builds an HL7 v2.3.1 ORU_R01 lab-result message from the static EMRDataObject fields rather
    /// than from the message passed in. SetMessage must run before Parse or either Output method,
    /// because they all read the message field it creates.
    /// </summary>
    public class R01 : IParser
    {  //CRITICAL: If changing the MessageType of this R01 class to something non-default (other than ORU_R01) then investigate significant changes required to the way the message is constructed!  The structure overall of the message plays an integral role in how it is constructed.  And you might do well to KEEP the default type so you don't have to rewrite quite so much code.
        //these dates are format per www.mitove.com/technicalDetails.php/hl7-standards/hl7-datetime-types.html
        private const string DATETIME_FORMAT = "yyyyMMddHHmmss";
        private const string DATETIME_FORMAT_SHORT = "yyyyMMdd";

        //Hard coded strings for NTE notes.
        private const string RESULTS_STATEMENT_1 = "DPNCheck sural nerve conduction test results.";
        private const string RESULTS_ARTICLE = "The";
        private const string RESULTS_AMPLITUDE = "amplitude";
        private const string RESULTS_CONDUCTIONVELOCITY = "conduction velocity";
        private const string RESULTS_VERB = "was";
        private const string RESULTS_NORMAL = "normal.";
        private const string RESULTS_ABNORMAL = "outside normal limits.";
        private const string RESULTS_UNDETECTABLE = "response was undetectable.";
        private const string NORM_LIMITS_TYPE = "Normal Limits Type: ";
        private const string NORM_LIMITS_GENERIC = "generic.";
        private const string NORM_LIMITS_AGE_HT_CORR = "age and height corrected.";
        private const string NORM_LIMITS_AGE_CORR = "age corrected.";
        private const string NORM_LIMITS_HT_CORR = "height corrected.";
        private const string NORM_LIMITS_NONE = "no normal limits.";
        private const string INTERPRET_GUIDE = "Peripheral Neuropathy Interpretation Guide (informational purposes only). NORMAL: both amplitude and conduction velocity normal. MILD: conduction velocity outside normal limits with normal amplitude. MODERATE: amplitude outside normal limits. SEVERE: undetectable response.";
        private const string INTERPRET_SELECTED = "Selected Interpretation: ";
        private const string INTERPRET_NORMAL = "Normal.";
        private const string INTERPRET_MILD = "Mild peripheral neuropathy.";
        private const string INTERPRET_MODERATE = "Moderate peripheral neuropathy.";
        private const string INTERPRET_SEVERE = "Severe peripheral neuropathy.";
        private const string INTERPRET_OTHER = "Other.";
        private const string INTERPRET_NOT_PROVIDED = "Not Provided.";
        private const string INTERPRET_NOTES = "Interpretation Notes:";
        private const string TRACE_INFO = "Trace Information.";

        private ORU_R01 message;

        // https://oifdocs.org/index.php?title=Common_API_for_HL7_Version_2_including_concept_of_Static_Message_Definition
        public void SetMessage(IMessage msg) //CRITICAL: If changing the MessageType of this R01 class then investigate significant changes required to this method!
        {
            // The msg argument is never read. Every call replaces any message built earlier with a
            // new one filled from EMRDataObject.Data.
            message = new ORU_R01();
            message.ValidationContext = new DefaultValidation();

            //START OF MSH
            MSH mshseg = message.MSH;
            mshseg.FieldSeparator.Value = "|";
            mshseg.EncodingCharacters.Value = "^~\\&";
            mshseg.SendingApplication.NamespaceID.Value = "DPNCheck Reporter";
            mshseg.DateTimeOfMessage.TimeOfAnEvent.Set(DateTime.Now, DATETIME_FORMAT);
            mshseg.ProcessingID.ProcessingID.Value = "P";
            mshseg.GetCharacterSet(0).Value = "UNICODE";
            //END OF MSH

            //START OF PID
            ORU_R01_PATIENT pidparenthier = message.GetPATIENT_RESULT(0).PATIENT;
            PID pidseg = pidparenthier.PID;
            pidseg.SetIDPID.Value = "1";
            CX pidcx = pidseg.GetPatientIdentifierList(0);
            pidcx.ID.Value = EMRDataObject.Data.Id;
            pidcx.IdentifierTypeCode.Value = "MR";
            if (EMRDataObject.Data.DOB.HasValue)
            {
                pidseg.DateTimeOfBirth.TimeOfAnEvent.Set(EMRDataObject.Data.DOB.Value, DATETIME_FORMAT_SHORT);
            }
            string gstr = EMRDataObject.Data.Gender.ToString();
            // This takes the first letter of the enum name as the sex code. It throws if the name
            // is empty. Names that start with the same letter would collapse to one code.
            pidseg.Sex.Value = gstr.Substring(0, 1);
            XPN xp = pidseg.GetPatientName(0);
            xp.FamilyLastName.FamilyName.Value = EMRDataObject.Data.Last;
            xp.GivenName.Value = EMRDataObject.Data.First;
            xp.MiddleInitialOrName.Value = EMRDataObject.Data.Middle;
            xp.PrefixEgDR.Value = EMRDataObject.Data.Prefix;
            xp.SuffixEgJRorIII.Value = EMRDataObject.Data.Suffix;
            //END OF PID

            //START OF OBR
            ORU_R01_ORDER_OBSERVATION obrparenthier = message.GetPATIENT_RESULT(0).GetORDER_OBSERVATION(0);
            OBR obrseg = obrparenthier.OBR;
            obrseg.SetIDOBR.Value = "1";
            obrseg.ResultStatus.Value = "F";
            // With no observations, the OBR gets no ordering provider or technician. The
            // observation date is also left unset, because only the OBX loop below sets it.
            if (EMRDataObject.Data.Observations.Count > 0)
            {
                // The facility and technician come from the first observation only. Performers on
                // later observations are never written here.
                obrseg.GetOrderingProvider(0).AssigningFacility.NamespaceID.Value = EMRDataObject.Data.Observations[0].Performer.Organization;
                obrseg.GetOrderingProvider(0).FamilyLastName.FamilyName.Value = EMRDataObject.Data.Reviewer.Name;
                obrseg.GetTechnician(0).Name.FamilyName.Value = EMRDataObject.Data.Observations[0].Performer.Name;
                if (string.IsNullOrEmpty(EMRDataObject.Data.NPINumber) == false)
                {
                    obrseg.GetOrderingProvider(0).IDNumber.Value = EMRDataObject.Data.NPINumber;                    
                    obrseg.GetOrderingProvider(0).IdentifierTypeCode.Value = "NPI";  //TRICKY:  You can make up your own codes but NPI is likely the intent here
                }
            }
            //END OF OBR


            //START PATIENT_RESULT Structure of R01
            //BELOW here, ORU_R01_ORDER_OBSERVATION parenthiers already built and stored in obrparenthier.  Just reuse as needed.

            //START PATIENT_RESULT[R01] --> NTE & NTE[R01]
            NTE ntesegiter = obrparenthier.GetNTE(0);
            ntesegiter.SetIDNTE.Value = "1";
            ntesegiter.SourceOfComment.Value = "L";
            //START COMMENTS NTE FROM CHECKER TEST RESULTS
            string bigresult_amp_value = RESULTS_NORMAL;  //default to normal until we determine otherwise
            string normresult_stmt = RESULTS_STATEMENT_1;
            int ampValue;
            foreach (EMRExportData.Observation observ in EMRDataObject.Data.Observations)
            {
                string obslocst = observ.Site.ToString().ToLower();  //yielded value is either Median or Ulnar (server safe strings don't have any spaces)
                bool bWasUnDetectableAmp = false;
                // An amplitude that fails to parse adds no amplitude sentence. The conduction
                // sentence below is still tried.
                if (int.TryParse(observ.Amplitude.Value, out ampValue))  //TRICKY:  EMR Site can be Left or Right but amplitude and conduction are tracked individually for Median and Ulnar sites because a single can test those independently
                {
                    // A zero amplitude reports the site as undetectable and suppresses its
                    // conduction sentence, even when a conduction value is present.
                    if (ampValue == 0)  //amplitude is undetectable so emit a specific message for this
                    {
                        normresult_stmt += " " + RESULTS_ARTICLE + " " + obslocst + " " + RESULTS_UNDETECTABLE;
                        bWasUnDetectableAmp = true;
                    }
                    else if (EMRDataObject.Data.AmpNormalLimit > 0)  //details means that the amplitude is NOT undetectable and normal limits are defined so compute an interesting statement for the NTE
                    {
                        bigresult_amp_value = RESULTS_NORMAL;
                        // A value equal to the limit counts as normal. Example: with a limit of 4,
                        // an amplitude of 4 is normal and 3 is outside normal limits.
                        if (ampValue < EMRDataObject.Data.AmpNormalLimit)
                        {
                            bigresult_amp_value = RESULTS_ABNORMAL;
                        }
                        normresult_stmt += " " + RESULTS_ARTICLE + " " + obslocst + " " + RESULTS_AMPLITUDE + " " + RESULTS_VERB + " " + bigresult_amp_value;
                    }
                }
                string bigresult_cv_value = RESULTS_NORMAL;  //default to normal until we determine otherwise
                int cvValue;
                // Conduction is judged only if the amplitude was not zero, the value parses as an
                // integer, and a positive limit exists.
                if (bWasUnDetectableAmp == false && int.TryParse(observ.CV.Value, out cvValue) && EMRDataObject.Data.CVNormalLimit > 0)
                {
                    bigresult_cv_value = RESULTS_NORMAL;
                    if (cvValue < EMRDataObject.Data.CVNormalLimit)
                    {
                        bigresult_cv_value = RESULTS_ABNORMAL;
                    }
                    normresult_stmt += " " + RESULTS_ARTICLE + " " + obslocst + " " + RESULTS_CONDUCTIONVELOCITY + " " + RESULTS_VERB + " " + bigresult_cv_value;
                }
            }
            // With no observations, the comment is just the opening statement.
            ntesegiter.GetComment(0).Value = normresult_stmt ?? "";
            //END COMMENTS NTE FROM CHECKER TEST RESULTS

            //START COMMENTS NTE TO EXPLAIN NORMAL LIMITS TYPE
            ntesegiter = obrparenthier.GetNTE(1);
            ntesegiter.SetIDNTE.Value = "2";
            ntesegiter.SourceOfComment.Value = "L";
            //Compute a result string for what normal limits we have
            string result_norm_limits = NORM_LIMITS_TYPE;
            // Any value not listed, including an unset one, is reported as "no normal limits."
            switch (EMRDataObject.Data.NormalLimitsType)
            {
                case NormalLimitsType.Age_and_Height_Corrected:
                    result_norm_limits += NORM_LIMITS_AGE_HT_CORR;
                    break;
                case NormalLimitsType.Age_Corrected:
                    result_norm_limits += NORM_LIMITS_AGE_CORR;
                    break;
                case NormalLimitsType.Height_Corrected:
                    result_norm_limits += NORM_LIMITS_HT_CORR;
                    break;
                case NormalLimitsType.Standard:
                    result_norm_limits += NORM_LIMITS_GENERIC;
                    break;
                default:
                    result_norm_limits += NORM_LIMITS_NONE;
                    break;
            }
            ntesegiter.GetComment(0).Value = result_norm_limits ?? "";
            //END COMMENTS NTE TO EXPLAIN NORMAL LIMITS TYPE

            //START COMMENTS NTE TO EXPLAIN INTERPRETATION GUIDE
            ntesegiter = obrparenthier.GetNTE(2);
            ntesegiter.SetIDNTE.Value = "3";
            ntesegiter.SourceOfComment.Value = "L";
            //Compose an interpretation guide message
            ntesegiter.GetComment(0).Value = INTERPRET_GUIDE;
            //END COMMENTS NTE TO EXPLAIN INTERPRETATION GUIDE

            //START COMMENTS NTE TO EXPLAIN HOW AND WHY COMMENTS FILLED IN
            //Compute an interpretations string for what user selected or user didn't select
            ntesegiter = obrparenthier.GetNTE(3);
            ntesegiter.SetIDNTE.Value = "4";
            ntesegiter.SourceOfComment.Value = "L";
            string result_interpretation = INTERPRET_SELECTED;
            // Any interpretation not listed falls through to "Not Provided."
            switch (EMRDataObject.Data.Interpretation)
            {
                case ClinicalInterpretation.Normal:
                    result_interpretation += INTERPRET_NORMAL;
                    break;
                case ClinicalInterpretation.MildDPN:
                    result_interpretation += INTERPRET_MILD;
                    break;
                case ClinicalInterpretation.ModerateDPN:
                    result_interpretation += INTERPRET_MODERATE;
                    break;
                case ClinicalInterpretation.SevereDPN:
                    result_interpretation += INTERPRET_SEVERE;
                    break;
                case ClinicalInterpretation.Other:
                    result_interpretation += INTERPRET_OTHER;
                    break;
                default:
                    result_interpretation += INTERPRET_NOT_PROVIDED;
                    break;
            }
            if (string.IsNullOrEmpty(EMRDataObject.Data.Comments) == false)
            {
                // A period is always appended. Comments that already end in a period will show
                // two.
                result_interpretation += " " + INTERPRET_NOTES + " " + EMRDataObject.Data.Comments + ".";
            }
            ntesegiter.GetComment(0).Value = result_interpretation ?? "";
            //END COMMENTS NTE TO EXPLAIN HOW AND WHY COMMENTS FILLED IN

            //START SOME INTERESTING INFORMATION ABOUT THE TRACES
            ntesegiter = obrparenthier.GetNTE(4);
            ntesegiter.SetIDNTE.Value = "5";
            ntesegiter.SourceOfComment.Value = "L";
            string perfinfo = string.Empty;
            // The technician line comes only from the first observation, and the email is added
            // only when the name is present.
            if (EMRDataObject.Data.Observations.Count > 0 && string.IsNullOrEmpty(EMRDataObject.Data.Observations[0].Performer.Name) == false)
            {
                perfinfo = "Technician: " + EMRDataObject.Data.Observations[0].Performer.Name;
                if (string.IsNullOrEmpty(EMRDataObject.Data.Observations[0].Performer.Email) == false)
                {
                    perfinfo += ", " + EMRDataObject.Data.Observations[0].Performer.Email;
                }
                perfinfo += ".";
            }
            // These are the machine and Windows account that build the message, not details from
            // the test data.
            string traceinfo = " System Name: " + Environment.MachineName + ".";
            string traceinfo2 = " Local Domain/User Name: " + Environment.UserDomainName + "/" + Environment.UserName + ".";
            string bigNotice = TRACE_INFO + " " + perfinfo + traceinfo + traceinfo2;
            ntesegiter.GetComment(0).Value = bigNotice ?? "";
            //END SOME INTERESTING INFORMATION ABOUT THE TRACES

            //START OBSERVATION[R01], OBX[R01]
            //BELOW here, must iterate OBR per site to make OBX segments, can't make multiple OBR segments else HL7 spec violation
            //Start of OBR/ORC things to build in here
            int obrobx_cntr = 0;  //must be tracked per OBX, or as per HL7 spec, there will be HL7 spec violation from use of a single OBR with multiple OBX
            // This is reused by both TryParse calls. After the conduction parse it holds the
            // conduction value, not the amplitude.
            int parsedValue;
            foreach (EMRExportData.Observation observ in EMRDataObject.Data.Observations)
            {
                ORU_R01_OBSERVATION obrobx = obrparenthier.GetOBSERVATION(obrobx_cntr);
                OBX obxseg = obrobx.OBX;
                // OBX set IDs start at 1, while the group index starts at 0.
                obxseg.SetIDOBX.Value = (obrobx_cntr + 1).ToString();  //ID does not like a 0, could also use SequenceIndex.  Sequence ID should track per each site.
                //IMPORTANT: DWeb code thinks value name is identifier.  And DWeb display is going to be based upon the ValueType/DataType of the message. 
                //Give everyone a break and use LONG here, now we know that server will parse as a long and we know that say Amp field will be long value and presumably DWeb can parse and display as such.
                obxseg.ValueType.Value = "NM";  //http://hl7-definition.caristix.com/v2/HL7v2.5/Tables/0125 is the list and the code for a "long" is NM, "short is SI, String is ST
                obxseg.ObservationIdentifier.Identifier.Value = "DPNCheck-" + observ.Site.ToString();
                // The text is set equal to the identifier.
                obxseg.ObservationIdentifier.Text.Value = "DPNCheck-" + observ.Site.ToString();  //this is really a required field according to the HL7 spec and its not the identifier.
                obxseg.ObservationIdentifier.NameOfCodingSystem.Value = "L";  //must use L for locally defined coding system

                // This stays zero when the amplitude fails to parse, so no range or flag is
                // written for that OBX. The OBX is still emitted with no value.
                int normalval = 0;
                if (int.TryParse(observ.Amplitude.Value, out parsedValue))
                {
                    NM hl7num = new NM(message);
                    hl7num.Value = observ.Amplitude.Value;
                    NHapi.Base.Model.Varies hl7val = obxseg.GetObservationValue(0);
                    hl7val.Data = hl7num;
                    obxseg.Units.Identifier.Value = observ.Amplitude.Units;
                    normalval = EMRDataObject.Data.AmpNormalLimit;
                }

                string thresh = string.Empty;
                if (normalval > 0)
                {
                    // This writes the limit as an exclusive lower bound. Example: a limit of 4
                    // becomes ">3", which matches the rule below that flags values under 4.
                    thresh = ">" + (normalval - 1).ToString();
                    obxseg.ReferencesRange.Value = thresh;
                    // An integer below the limit gets abnormal flag "L" (low). Equal or higher
                    // values get no flag.
                    if (parsedValue < normalval)
                    {
                        ID abnormalFlag = obxseg.GetAbnormalFlags(0);
                        abnormalFlag.Value = "L";
                    }
                }
                obxseg.ObservationResultStatus.Value = "F";
                // This dereferences Date.Value, so an observation without a date throws here.
                obxseg.DateTimeOfTheObservation.TimeOfAnEvent.Set(observ.Date.Value, DATETIME_FORMAT);  //TRICKY:  OBSERVATION Message OBX Time is for each individual amplitude or CV, whereas OBR Time is when an overall report looks like it was made
                // The OBR observation time is taken from the first observation only, once the
                // counter is still at zero.
                if (obrobx_cntr == 0 && EMRDataObject.Data.Observations.Count > 0)  //TRICKY:  In the event that a user puts an amplitude or conduction velocity per a site somewhere other than 1st position in amp or cv lists... we can just go ahead and use this date to be successful in having this field set which is a requirement
                {
                    obrseg.ObservationDateTime.TimeOfAnEvent.Set(observ.Date.Value, DATETIME_FORMAT);
                }

                //START BUT ONLY IF CONDUCTION WAS TESTED
                if (int.TryParse(observ.CV.Value, out parsedValue))
                {
                    // The counter is advanced here so the conduction OBX lands in the next
                    // observation group after the amplitude OBX.
                    obrobx_cntr++;  //must be tracked per OBX, or as per HL7 spec, there will be HL7 spec violation from use of a single OBR with multiple OBX

                    //raw structures are built for the OBR and the OBX on the message obj type, so we median an OBR and OBX and then again for a Ulnar (only if conduction test was performed).  Unlike for a LeftMedian OBR and a RightMedian OBR.                    
                    obrobx = obrparenthier.GetOBSERVATION(obrobx_cntr);
                    obxseg = obrobx.OBX;
                    obxseg.SetIDOBX.Value = (obrobx_cntr + 1).ToString();  //ID does not like a 0, could also use SequenceIndex.  Sequence ID should track per each site.
                    //IMPORTANT: DWeb code thinks value name is identifier.  And DWeb display is going to be based upon the ValueType/DataType of the message. 
                    //Give everyone a break and use LONG here, now we know that server will parse as a long and we know that say Amp field will be long value and presumably DWeb can parse and display as such.
                    obxseg.ValueType.Value = "NM";  //http://hl7-definition.caristix.com/v2/HL7v2.5/Tables/0125 is the list and the code for a "long" is NM, "short is SI, String is ST
                    obxseg.ObservationIdentifier.Identifier.Value = "DPNCheck-" + observ.Site.ToString();
                    obxseg.ObservationIdentifier.Text.Value = "DPNCheck-" + observ.Site.ToString();  //this is really a required field according to the HL7 spec and its not the identifier.
                    obxseg.ObservationIdentifier.NameOfCodingSystem.Value = "L";  //must use L for locally defined coding system

                    NM hl7num = new NM(message);
                    hl7num.Value = observ.CV.Value;
                    NHapi.Base.Model.Varies hl7val = obxseg.GetObservationValue(0);
                    hl7val.Data = hl7num;
                    obxseg.Units.Identifier.Value = observ.CV.Units;
                    // This overwrites the amplitude limit in normalval. Nothing after this point
                    // in the iteration reads the amplitude limit.
                    normalval = EMRDataObject.Data.CVNormalLimit;
                    if (normalval > 0)
                    {
                        thresh = ">" + (normalval - 1).ToString();
                        obxseg.ReferencesRange.Value = thresh;
                        if (parsedValue < normalval)
                        {
                            ID abnormalFlag = obxseg.GetAbnormalFlags(0);
                            abnormalFlag.Value = "L";
                        }
                    }
                    obxseg.ObservationResultStatus.Value = "F";
                    obxseg.DateTimeOfTheObservation.TimeOfAnEvent.Set(observ.Date.Value, DATETIME_FORMAT);  //TRICKY:  OBSERVATION Message OBX Time is for each individual amplitude or CV, whereas OBR Time is when an overall report looks like it was made
                }
                //END BUT ONLY IF CONDUCTION WAS TESTED

                obrobx_cntr++;  //must be tracked per OBX, or as per HL7 spec, there will be HL7 spec violation from use of a single OBR with multiple OBX
            }

            //Add the PDF Report, embedded in an OBX segment.
            //TRICKY:  This does not look like a typical OBX Structure.  Good news is that this seems integrate-able/copyable without issue.  It likely requires special consideration by recieving system - but other messages approximate this approach with the PDF - so that makes sense.
            ORU_R01_OBSERVATION lastobrobx = obrparenthier.GetOBSERVATION(obrobx_cntr);
            OBX lastpdf = lastobrobx.OBX;
            lastpdf.SetIDOBX.Value = (obrobx_cntr + 1).ToString();
            lastpdf.ValueType.Value = "ED";
            lastpdf.ObservationIdentifier.Identifier.Value = "DPNCheck Report";
            Varies lastedvals = lastpdf.GetObservationValue(0);
            ED ed = new ED(message, "PDF Report Content");
            ed.SourceApplication.NamespaceID.Value = "DPNCheck Reporter";
            // HL7 ED type "AP" (application) with subtype "PDF" and Base64 encoding. The data is
            // used exactly as supplied in EMRDataObject.
            ed.TypeOfData.Value = "AP";
            ed.DataSubtype.Value = "PDF";
            ed.Encoding.Value = "Base64";
            // This is written without checking for null or empty.
            ed.Data.Value = EMRDataObject.Base64EncodedStringOfPdfReport;
            lastedvals.Data = ed;

            //END PATIENT_RESULT Structure of R01
        }

        public string Parse()
        {
            // Returns the text produced by Ack for the built message, not a parse of any incoming
            // text. SetMessage must be called first.
            Ack ack = new Ack();
            ack.SetMessage(message);
            return ack.GetAckMessage();
        }

        public string OutputPipeFormat()
        {
            try
            {
                PipeParser parser = new PipeParser();
                parser.ValidationContext = new DefaultValidation();
                // Encoding runs DefaultValidation again. A field that fails its rules raises
                // ValidationException, which is rethrown as HL7Exception with the original kept as
                // the inner exception.
                return parser.Encode(message);
            }
            catch (ValidationException e)
            {
                throw new HL7Exception(e.Message, (Exception)e);
            }
        }

        public string OutputXMLFormat()
        {
            try
            {
                // Produces the XML encoding of the same message under the same validation rules as
                // the pipe output.
                DefaultXMLParser parser = new DefaultXMLParser();
                parser.ValidationContext = new DefaultValidation();
                return parser.Encode(message);
            }
            catch (ValidationException e)
            {
                throw new HL7Exception(e.Message, (Exception)e);
            }
        }
    }
}
