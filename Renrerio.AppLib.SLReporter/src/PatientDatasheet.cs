/*
 * Builds a printable patient datasheet from one study's contents and prints it through a
 * System.Drawing PrintDocument. The constructor captures the study and its treatment record. Print
 * calls PreparePrint, which hooks the print events and calls CreateDocument to fill a Document
 * with header, footer and body items in a fixed order. Each PrintPage event sets
 * hundredth-of-an-inch units and calls PrintPage, which lays the Document out once and then draws
 * the requested page. The pageNbr and layoutComplete fields are shared between preparation and the
 * event handlers, and BeginPrint resets the page counter so each print or preview pass starts at
 * page one.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

using Renrerio.ClassLibrary.DrawingCoreLib;
using Renrerio.ClassLibrary.SLPacketLib;
using Renrerio.ClassLibrary.SysCoreLib;
using Renrerio.DataContracts;

using Application = System.Windows.Application;

namespace Renrerio.AppLib.SLReporter
{
    /// <summary>
    /// An instance is tied to one study. The Document it prints is rebuilt on every call to Print,
    /// because PreparePrint always calls CreateDocument.
    /// </summary>
    public class PatientDatasheet
    {
        #region Constant references

        /// <summary>
        /// Placed in front of the rights text on the second footer line.
        /// </summary>
        private const char RegTradeMark = '®';
        private const string TIMES_NEW_ROMAN_FONT_FAMILY_NAME = "Times New Roman";
        /// <summary>
        /// Shown as the large centred title in both page headers.
        /// </summary>
        private const string PRODUCT_NAME_HEADER_COLUMN = "DPNCheck";
        /// <summary>
        /// The custom numeric format "0" rounds to a whole number, so an amplitude of 12.6 prints
        /// as "13".
        /// </summary>
        private const string AMPLITUDE_FORMAT = "0";
        /// <summary>
        /// The same whole-number rounding applies to conduction velocity, so 47.3 prints as "47".
        /// </summary>
        private const string CONDUCTION_VELOCITY_FORMAT = "0";
        /// <summary>
        /// Printed in place of the velocity when the measured value is NaN.
        /// </summary>
        private const string NO_VALUE_CONSTANT = "--";
        /// <summary>
        /// Printed in the last-test-date field when the treatment has no previous test date greater
        /// than zero.
        /// </summary>
        private const string CONTENT_NA = "N/A";

        #endregion
        #region Private fields

        /// <summary>
        /// Source of every value on the sheet. The constructor rejects null, and PreparePrint
        /// checks it again before building the document.
        /// </summary>
        private MemoryMap studyContent;
        /// <summary>
        /// Never null once the constructor has run, so the render methods read its fields without
        /// checking.
        /// </summary>
        private PktTreatment treatment;
        private string reportName;
        /// <summary>
        /// Page number handed to PrintPage. Each PrintPage event post-increments it, and it is
        /// reset to 1 before each print pass.
        /// </summary>
        private int pageNbr = 1;
        /// <summary>
        /// When true, Print shows a preview first and returns false unless the dialog result is OK.
        /// </summary>
        private bool wantPrintPreviewDialog;
        /// <summary>
        /// When true, Print shows the printer dialog and stops unless the user confirms with OK.
        /// </summary>
        private bool wantPrintDialog;
        /// <summary>
        /// Set false whenever a document is built, and set true after the first PrintPage lays that
        /// document out. Layout therefore runs once per built document, even across a preview pass
        /// and a print pass.
        /// </summary>
        private bool layoutComplete;
        /// <summary>
        /// Built by CreateDocument. While it is null, PrintPage draws nothing and reports no
        /// further pages.
        /// </summary>
        private Document doc;
        /// <summary>
        /// Printable area in hundredths of an inch, computed by CreateDocument from the default
        /// page bounds minus the margins.
        /// </summary>
        private SizeF pageDrawSize = SizeF.Empty;

        #endregion

        #region Report Creation

        /// <summary>
        /// Requires a non-null study. A study without a treatment record gets an empty
        /// PktTreatment, so the goal, referral and medication sections still render, using that
        /// object's default values.
        /// </summary>
        public PatientDatasheet( MemoryMap studyContent )
        {
            this.studyContent = studyContent;

            if( this.studyContent == null )
                throw new Exception( Application.Current.FindResource("m_MissingStudyContent").ToString() );

            this.treatment = this.studyContent.PktTreatment;

            if( this.treatment == null )
            {
                this.treatment = new PktTreatment();
            }


            // FindResource throws when a key is missing, so every resource key used in this class
            // must exist in the application's resources. This default name can be replaced through
            // ReportName before Print.
            this.reportName = Application.Current.FindResource("m_PatientDatasheet").ToString();
        }

        /// <summary>
        /// Runs at the start of every print or preview pass. Print resets pageNbr only once, before
        /// both passes, so this reset is what lets a preview followed by a real print both start at
        /// page 1.
        /// </summary>
        private void Pd_BeginPrint( object sender, PrintEventArgs e )
        {
            pageNbr = 1;

            // None of the branches takes any action, so every print action is treated the same
            // way.
            switch( e.PrintAction )
            {
                case PrintAction.PrintToFile:
                    break;

                case PrintAction.PrintToPreview:
                    break;

                case PrintAction.PrintToPrinter:
                    break;
            }
        }

        private void Pd_QueryPageSettings( object sender, QueryPageSettingsEventArgs e )
        {

        }

        /// <summary>
        /// Turns the event into a PrintPage call. The returned flag becomes HasMorePages, so the
        /// print system keeps raising this event until PrintPage returns false.
        /// </summary>
        private void Pd_PrintPage( object sender, PrintPageEventArgs e )
        {
            Graphics grfx = e.Graphics;
            // With PageUnit Inch and PageScale 0.01, one drawing unit is a hundredth of an inch,
            // which is the unit the DesignUnit.Inch coordinates below are written in (for
            // example 230 means 2.3 inches down).
            grfx.PageUnit = GraphicsUnit.Inch;
            grfx.PageScale = 0.01f;
            // pageNbr++ passes the current number and then advances it, so the first event draws
            // page 1, the second page 2, and so on.
            e.HasMorePages = PrintPage( grfx, pageNbr++ );
        }

        private void Pd_EndPrint( object sender, PrintEventArgs e )
        {

        }

        /// <summary>
        /// Becomes the PrintDocument's name and the preview window caption. It must be set before
        /// Print, because PreparePrint copies it at that point.
        /// </summary>
        public string ReportName
        {
            get { return reportName; }
            set { reportName = value; }
        }

        /// <summary>
        /// Returns false when a requested dialog is closed without OK, and true once pd.Print has
        /// been called. PreparePrint runs first so that the document and handlers exist before any
        /// dialog asks for pages.
        /// </summary>
        public bool Print( PrintDocument pd )
        {
            PreparePrint( pd );
            pageNbr = 1;

            // The preview dialog renders its pages through the same handlers, so the pages are
            // drawn once for the preview and again by pd.Print below.
            if( this.wantPrintPreviewDialog )
            {
                PrintPreviewDialog dlg = new PrintPreviewDialog();
                dlg.Document = pd;
                dlg.Name = pd.DocumentName;
                dlg.UseAntiAlias = true;
                dlg.Text = pd.DocumentName;

                if( dlg.ShowDialog() != DialogResult.OK )
                    return false;
            }

            if( wantPrintDialog )
            {
                PrintDialog dlg = new PrintDialog();
                dlg.Document = pd;

                if( dlg.ShowDialog() != DialogResult.OK )
                    return false;
            }

            // pd.Print raises BeginPrint, then PrintPage until HasMorePages is false, and then
            // EndPrint.
            pd.Print();
            return true;
        }

        /// <summary>
        /// Resets the paging state, names the document, attaches the four handlers to pd and builds
        /// the Document. It must run before pd prints, since PrintPage draws nothing while doc is
        /// null.
        /// </summary>
        private void PreparePrint( PrintDocument pd )
        {
            this.pageNbr = 1;
            this.layoutComplete = false;

            pd.DocumentName = this.ReportName;

            if( studyContent == null )
                throw new Exception( Application.Current.FindResource("m_PatientDatasheetPublisherRequiresContents").ToString() );

            pd.BeginPrint += new PrintEventHandler( Pd_BeginPrint );
            pd.QueryPageSettings += new QueryPageSettingsEventHandler( Pd_QueryPageSettings );
            pd.PrintPage += new PrintPageEventHandler( Pd_PrintPage );
            pd.EndPrint += new PrintEventHandler( Pd_EndPrint );

            // The document is built before any dialog is shown, so its size comes from pd's
            // default page settings as they stand at this call.
            this.CreateDocument( pd );
        }

        /// <summary>
        /// Layout runs only on the first call after a document is built, using that call's
        /// Graphics; later calls reuse the layout and only draw. The value from doc.Draw is
        /// returned unchanged, and Pd_PrintPage uses it as HasMorePages.
        /// </summary>
        protected internal bool PrintPage( Graphics grfx, int pageNbr )
        {
            bool pageComplete = false;

            // With no document this returns false, which ends the job after one blank page.
            if( doc != null )
            {
                if( !this.layoutComplete )
                {
                    // Layout takes a Graphics, which CreateDocument does not have, so it is
                    // deferred to the first page event.
                    this.doc.Layout( grfx );
                    this.layoutComplete = true;
                }

                pageComplete = this.doc.Draw( grfx, pageNbr );
            }

            return pageComplete;
        }


        /// <summary>
        /// Builds a fresh Document from pd's default page size and margins, and gives it the
        /// document-wide font settings. It then adds the headers, the footer and the body in that
        /// order.
        /// </summary>
        private void CreateDocument( PrintDocument pd )
        {
            this.layoutComplete = false;

            // Example: a page of 850 by 1100 hundredths of an inch with 100 margins on every side
            // gives a draw area of 650 by 900, which is 6.5 by 9 inches.
            pageDrawSize.Width = pd.DefaultPageSettings.Bounds.Width - (pd.DefaultPageSettings.Margins.Left + pd.DefaultPageSettings.Margins.Right);
            pageDrawSize.Height = pd.DefaultPageSettings.Bounds.Height - (pd.DefaultPageSettings.Margins.Top + pd.DefaultPageSettings.Margins.Bottom);

            doc = new Document( pd.DefaultPageSettings.Bounds.Width, pd.DefaultPageSettings.Bounds.Height, pd.DefaultPageSettings.Margins );
            doc.FontFace = TIMES_NEW_ROMAN_FONT_FAMILY_NAME;
            doc.FontSize = 12;
            doc.FontColor = SystemColors.ControlText;

            RenderHeader();
            RenderFooters();
            RenderBody();
        }

        /// <summary>
        /// The body sections are added in reading order. Results start 0.05 inch down, the
        /// observation at 0.75 inch, the last-test block at 1.3 inches and the shaded plan at 2.3
        /// inches. The signature is added last, after the plan's own subsections.
        /// </summary>
        private void RenderBody()
        {
            RenderResultsParam();
            RenderResultObservation();
            RenderLastTestComparison();
            RenderTreatmentPlan();
            RenderSignature();
        }

        /// <summary>
        /// Adds two blank fields that keep only their bottom border, to act as writing lines. The
        /// left one is 0.65 inch below the preceding content and half the page wide; the right one
        /// starts at 70%, is 25% wide and ends the row. A caption row is then added beneath them.
        /// </summary>
        private void RenderSignature()
        {
            DataField doctorSignature = new DataField( new DesignLocation( DesignUnit.Percentage, 0, DesignUnit.InchesCurrent, 65 ), new DesignSize( DesignUnit.Percentage, 50, DesignUnit.InchesCurrent, 0 ), "" );
            doctorSignature.Border.Top = doctorSignature.Border.Right = doctorSignature.Border.Left = false;
            doctorSignature.WantLF = false;
            doc.Add( doctorSignature );

            doctorSignature = new DataField( new DesignLocation( DesignUnit.Percentage, 70, DesignUnit.InchesCurrent, 0 ), new DesignSize( DesignUnit.Percentage, 25, DesignUnit.InchesCurrent, 0 ), "" );
            doctorSignature.Border.Top = doctorSignature.Border.Right = doctorSignature.Border.Left = false;
            doctorSignature.WantLF = true;
            doc.Add( doctorSignature );

            string doctorLabel;

            // The label under the left line is the physician's name when one is recorded;
            // otherwise it is the generic signature text. A name made only of spaces counts as
            // none.
            if( string.IsNullOrEmpty( studyContent.PktSubject.Physician.Trim() ) )
            {
                doctorLabel = Application.Current.FindResource("m_Signature").ToString();
            }
            else
            {
                doctorLabel = studyContent.PktSubject.Physician;
            }

            TextItem text = new TextItem( new DesignLocation( DesignUnit.Percentage, 0, DesignUnit.InchesCurrent, 0 ), new DesignSize( DesignUnit.Percentage, 50, DesignUnit.InchesCurrent, 0 ), doctorLabel );
            text.Halign = Halign.Left;
            doc.Add( text );

            text = new TextItem( new DesignLocation( DesignUnit.Percentage, 70, DesignUnit.InchesCurrent, 0 ), new DesignSize( DesignUnit.Percentage, 50, DesignUnit.InchesCurrent, 0 ), Application.Current.FindResource("m_Date").ToString() );
            text.Halign = Halign.Left;
            doc.Add( text );
        }

        /// <summary>
        /// Adds a bold Other heading 0.15 inch below the preceding row, in the 1–10% band. Beside
        /// it, from 11% to 97%, is an underlined field holding the treatment's free text.
        /// </summary>
        private void RenderOther()
        {
            TextItem text = new TextItem( new DesignLocation( DesignUnit.Percentage, 1, DesignUnit.InchesCurrent, 15 ), new DesignSize( DesignUnit.Percentage, 9, DesignUnit.InchesCurrent, 0 ), "<b>" + Application.Current.FindResource("m_Other").ToString() + "</b>" );
            text.FontSize = 12;
            text.Halign = Halign.Left;
            doc.Add( text );

            DataField myComments = new DataField( new DesignLocation( DesignUnit.Percentage, 11, DesignUnit.InchesCurrent, 0 ), new DesignSize( DesignUnit.Percentage, 86, DesignUnit.InchesCurrent, 0 ), treatment.Other );
            myComments.Border.Top = myComments.Border.Left = myComments.Border.Right = false;
            doc.Add( myComments );
        }

        /// <summary>
        /// Adds three fixed referral rows. Each row is a checkbox labelled with a specialty,
        /// followed by an underlined field for the referred provider.
        /// </summary>
        private void RenderReferrals()
        {
            TextItem text = new TextItem( new DesignLocation( DesignUnit.Percentage, 1, DesignUnit.InchesCurrent, 13 ), new DesignSize( DesignUnit.Percentage, 100, DesignUnit.InchesCurrent, 0 ), "<b>" + Application.Current.FindResource("m_Referral").ToString() + "</b><br>" );
            text.FontSize = 12;
            text.Halign = Halign.Left;
            doc.Add( text );

            // The checkbox column runs from 1% to 18% (17% wide), and the name field runs from 18%
            // to 97% (79% wide).
            float xStartColoring = 1;
            float xCheckBoxes = 18;
            float classmarkLength = xCheckBoxes - xStartColoring;
            float textLength = 97 - xCheckBoxes;

            // The row labels also serve as match keys: a stored referral counts for a row only
            // when its Speciality equals the same localized text.
            string[] referralName = new string[] { Application.Current.FindResource("m_Endocrinology").ToString(),
                                                   Application.Current.FindResource("m_Podiatry").ToString(),
                                                   Application.Current.FindResource("m_Neurology").ToString() };

            for( int i = 0; i < 3; i++ )
            {
                float yCoordinate;

                // The first row sits 0.08 inch below the heading, and later rows 0.04 inch below
                // the previous row.
                if( i == 0 )
                {
                    yCoordinate = 8;
                }
                else
                {
                    yCoordinate = 4;
                }

                // Referrals are matched by position, not by search. Example: if Referrals holds a
                // single podiatry entry, row 0 compares it with the endocrinology text and fails.
                // Row 1 then fails the count check (1 >= 2 is false), so all three rows print
                // unticked and blank.
                if( treatment.Referrals.Count >= i + 1 && treatment.Referrals[i].Speciality == referralName[i] )
                {
                    Referral referral = treatment.Referrals[i];

                    // The box is ticked only when the matched referral's name is not blank after
                    // trimming; the name is printed either way.
                    CheckBoxItem referralCheckBox = new CheckBoxItem( new DesignLocation( DesignUnit.Percentage, xStartColoring, DesignUnit.InchesCurrent, yCoordinate ), new DesignSize( DesignUnit.Percentage, classmarkLength, DesignUnit.InchesCurrent, 0 ), referralName[i], !string.IsNullOrEmpty( referral.Name.Trim() ) );
                    doc.Add( referralCheckBox );

                    DataField referralField = new DataField( new DesignLocation( DesignUnit.Percentage, xCheckBoxes, DesignUnit.InchesCurrent, 0 ), new DesignSize( DesignUnit.Percentage, textLength, DesignUnit.InchesCurrent, 0 ), referral.Name );
                    referralField.Border.Top = referralField.Border.Left = referralField.Border.Right = false;
                    referralField.WantLF = true;
                    doc.Add( referralField );
                }
                else
                {
                    // An unmatched row still prints its label and an empty underlined field, so
                    // the sheet can be filled in by hand.
                    CheckBoxItem referralCheckBox = new CheckBoxItem( new DesignLocation( DesignUnit.Percentage, xStartColoring, DesignUnit.InchesCurrent, yCoordinate ), new DesignSize( DesignUnit.Percentage, classmarkLength, DesignUnit.InchesCurrent, 0 ), referralName[i], false );
                    doc.Add( referralCheckBox );

                    DataField referralField = new DataField( new DesignLocation( DesignUnit.Percentage, xCheckBoxes, DesignUnit.InchesCurrent, 0 ), new DesignSize( DesignUnit.Percentage, textLength, DesignUnit.InchesCurrent, 0 ), "" );
                    referralField.Border.Top = referralField.Border.Left = referralField.Border.Right = false;
                    referralField.WantLF = true;
                    doc.Add( referralField );
                }
            }
        }

        /// <summary>
        /// Adds a heading, a fixed instruction paragraph and a Name/Dose/Directions header row.
        /// Three medication rows always follow, filled from the first three MedTheraphies entries
        /// and padded with blank underlined rows when there are fewer.
        /// </summary>
        private void RenderMedTherapy()
        {
            TextItem text = new TextItem( new DesignLocation( DesignUnit.Percentage, 1, DesignUnit.InchesCurrent, 10 ), new DesignSize( DesignUnit.Percentage, 100, DesignUnit.InchesCurrent, 0 ), "<b>" + Application.Current.FindResource("m_MedicationTherapy").ToString( )+ "</b><br>" );
            text.FontSize = 12;
            text.Halign = Halign.Left;
            doc.Add( text );

            string medParagraph = Application.Current.FindResource("m_UsePainManagementTherapiesTakeTedication").ToString() + "<br>";

            text = new TextItem( new DesignLocation( DesignUnit.Percentage, 1, DesignUnit.InchesCurrent, 0 ), new DesignSize( DesignUnit.Percentage, 100, DesignUnit.InchesCurrent, 0 ), medParagraph );
            doc.Add( text );


            // Column spans are name 1–30% (29 wide), dose 30–55% (25 wide) and directions 55–97%
            // (42 wide). These end at the same 97% right edge as the referral and Other fields.
            float xStartColoring = 1;
            float xDose = 30;
            float xDirections = 55;


            float nameLength = xDose - xStartColoring;
            float doseLength = xDirections - xDose;
            float directionsLength = 97 - xDirections;

            //Properties for header
            text = new TextItem( new DesignLocation( DesignUnit.Percentage, xStartColoring, DesignUnit.InchesCurrent, 10 ), new DesignSize( DesignUnit.Percentage, nameLength, DesignUnit.InchesCurrent, 0 ), "<b>" + Application.Current.FindResource("m_Name")?.ToString() + "</b>" );
            doc.Add( text );

            text = new TextItem( new DesignLocation( DesignUnit.Percentage, xDose, DesignUnit.InchesCurrent, 0 ), new DesignSize( DesignUnit.Percentage, doseLength, DesignUnit.InchesCurrent, 0 ), "<b>" + Application.Current.FindResource("m_Dose").ToString() + "</b>" );
            doc.Add( text );

            text = new TextItem( new DesignLocation( DesignUnit.Percentage, xDirections, DesignUnit.InchesCurrent, 0 ), new DesignSize( DesignUnit.Percentage, directionsLength, DesignUnit.InchesCurrent, 0 ), "<b>" + Application.Current.FindResource("m_Directions").ToString() + "</b><br>" );
            doc.Add( text );


            for( int i = 0; i < 3; i++ )
            {
                // Each row starts 0.08 inch below the previous one, and its directions field ends
                // the row with WantLF.
                float yCoordinate = 8;

                // Entries after the third are not printed.
                if( treatment.MedTheraphies.Count >= i + 1)
                {
                    MedicationTheraphy medicationTheraphy = treatment.MedTheraphies[i];
                    //Properties for content
                    DataField name = new DataField( new DesignLocation( DesignUnit.Percentage, xStartColoring, DesignUnit.InchesCurrent, yCoordinate ), new DesignSize( DesignUnit.Percentage, nameLength, DesignUnit.InchesCurrent, 0 ), medicationTheraphy.Name );
                    name.Border.Top = name.Border.Left = name.Border.Right = false;
                    doc.Add( name );


                    DataField dose = new DataField( new DesignLocation( DesignUnit.Percentage, xDose, DesignUnit.InchesCurrent, 0 ), new DesignSize( DesignUnit.Percentage, doseLength, DesignUnit.InchesCurrent, 0 ), medicationTheraphy.Dose );
                    dose.Border.Top = dose.Border.Left = dose.Border.Right = false;
                    doc.Add( dose );

                    DataField directions = new DataField( new DesignLocation( DesignUnit.Percentage, xDirections, DesignUnit.InchesCurrent, 0 ), new DesignSize( DesignUnit.Percentage, directionsLength, DesignUnit.InchesCurrent, 0 ), medicationTheraphy.Directions );
                    directions.Border.Top = directions.Border.Left = directions.Border.Right = false;
                    directions.WantLF = true;
                    doc.Add( directions );

                }
                else
                {
                    DataField name = new DataField( new DesignLocation( DesignUnit.Percentage, xStartColoring, DesignUnit.InchesCurrent, yCoordinate ), new DesignSize( DesignUnit.Percentage, nameLength, DesignUnit.InchesCurrent, 0 ), "" );
                    name.Border.Top = name.Border.Left = name.Border.Right = false;
                    doc.Add( name );


                    DataField dose = new DataField( new DesignLocation( DesignUnit.Percentage, xDose, DesignUnit.InchesCurrent, 0 ), new DesignSize( DesignUnit.Percentage, doseLength, DesignUnit.InchesCurrent, 0 ), "" );
                    dose.Border.Top = dose.Border.Left = dose.Border.Right = false;
                    doc.Add( dose );

                    DataField directions = new DataField( new DesignLocation( DesignUnit.Percentage, xDirections, DesignUnit.InchesCurrent, 0 ), new DesignSize( DesignUnit.Percentage, directionsLength, DesignUnit.InchesCurrent, 0 ), "" );
                    directions.Border.Top = directions.Border.Left = directions.Border.Right = false;
                    directions.WantLF = true;
                    doc.Add( directions );
                }
            }
        }

        /// <summary>
        /// Builds the shaded treatment-plan block: a background field, a centred title, a
        /// two-column status header and nine goal rows. The medication, referral and Other sections
        /// are then added, so they follow the goal rows on the page.
        /// </summary>
        private void RenderTreatmentPlan()
        {
            // The background starts 2.3 inches down, spans the full width, is 5.6 inches tall and
            // is filled with the system control colour.
            DataField myPlanBackground = new DataField( new DesignLocation( DesignUnit.Inch, 0, DesignUnit.Inch, 230 ), new DesignSize( DesignUnit.Percentage, 100, DesignUnit.Inch, 560 ), String.Empty );
            myPlanBackground.Border.Background = SystemColors.Control;
            doc.Add( myPlanBackground );

            // The title sits 2.4 inches down across the full width, at 14 point and centred.
            TextItem text = new TextItem( new DesignLocation( DesignUnit.Inch, 0, DesignUnit.Inch, 240 ), new DesignSize( DesignUnit.Percentage, 100, DesignUnit.InchesCurrent, 0 ), "<b>" + Application.Current.FindResource("m_YourDPNTreatmentPlan").ToString() + "</b><br>" );
            text.FontSize = 14;
            text.Halign = Halign.Center;
            doc.Add( text );

            // Goal labels start at 1%, the achieving box at 35% and the needs-improvement box at
            // 55%; each box is 20% wide.
            float xStart = 1;
            float xStatus = 35;
            float xGoal = 55;

            // The Status heading spans 35–75%, centred over both box columns, and its two
            // sub-headings go on the next line.
            text = new TextItem( new DesignLocation( DesignUnit.Percentage, xStatus, DesignUnit.InchesCurrent, 10 ), new DesignSize( DesignUnit.Percentage, 40, DesignUnit.InchesCurrent, 0 ), "<b>" + Application.Current.FindResource("m_Status").ToString() + "</b><br>" );
            text.Halign = Halign.Center;
            doc.Add( text );

            text = new TextItem( new DesignLocation( DesignUnit.Percentage, xStatus, DesignUnit.InchesCurrent, 0 ), new DesignSize( DesignUnit.Percentage, 20, DesignUnit.InchesCurrent, 0 ), "<b>" + Application.Current.FindResource("m_AchievingGoal").ToString() + "</b>" );
            text.Halign = Halign.Center;
            doc.Add( text );

            text = new TextItem( new DesignLocation( DesignUnit.Percentage, xGoal, DesignUnit.InchesCurrent, 0 ), new DesignSize( DesignUnit.Percentage, 20, DesignUnit.InchesCurrent, 0 ), "<b>" + Application.Current.FindResource("m_NeedsImprovement").ToString() + "</b><br>"  );
            text.Halign = Halign.Center;
            doc.Add( text );

            // Each goal label is 35% wide. The first goal row starts 0.04 inch below the headers,
            // and each later row 0.02 inch below the previous one.
            float xLength = 35;

            //A1c
            text = new TextItem( new DesignLocation( DesignUnit.Percentage, xStart, DesignUnit.InchesCurrent, 4 ), new DesignSize( DesignUnit.Percentage, xLength, DesignUnit.InchesCurrent, 0 ), Application.Current.FindResource("m_LowerA1c").ToString() );
            text.Halign = Halign.Left;
            doc.Add( text );
            
            // Each goal row is a left label plus two centred boxes. The first box is ticked only
            // for Achieving and the second only for NeedsImprovement, so any other goal value
            // leaves both empty.
            CheckBoxItem targetModelRadioButton = new CheckBoxItem( new DesignLocation( DesignUnit.Percentage, xStatus, DesignUnit.InchesCurrent, 0 ), new DesignSize( DesignUnit.Percentage, 20, DesignUnit.InchesCurrent, 0 ), "", treatment.LowerA1c == PtTreatmentGoal.Achieving );
            targetModelRadioButton.Halign = Halign.Center;
            doc.Add( targetModelRadioButton );

            targetModelRadioButton = new CheckBoxItem( new DesignLocation( DesignUnit.Percentage, xGoal, DesignUnit.InchesCurrent, 0 ), new DesignSize( DesignUnit.Percentage, 20, DesignUnit.InchesCurrent, 0 ), "", treatment.LowerA1c == PtTreatmentGoal.NeedsImprovement);
            targetModelRadioButton.Halign = Halign.Center;
            // Setting WantCR and WantLF on the second box ends the row, so the next goal label
            // starts again at the left on a new line.
            targetModelRadioButton.WantCR = targetModelRadioButton.WantLF = true;
            doc.Add( targetModelRadioButton );


            //Trig
            text = new TextItem( new DesignLocation( DesignUnit.Percentage, xStart, DesignUnit.InchesCurrent, 2 ), new DesignSize( DesignUnit.Percentage, xLength, DesignUnit.InchesCurrent, 0 ), Application.Current.FindResource("m_LowerTriglycerides").ToString() );
            text.Halign = Halign.Left;
            doc.Add( text );

            targetModelRadioButton = new CheckBoxItem( new DesignLocation( DesignUnit.Percentage, xStatus, DesignUnit.InchesCurrent, 0 ), new DesignSize( DesignUnit.Percentage, 20, DesignUnit.InchesCurrent, 0 ), "", treatment.LowerTriglycerides == PtTreatmentGoal.Achieving );
            targetModelRadioButton.Halign = Halign.Center;
            doc.Add( targetModelRadioButton );

            targetModelRadioButton = new CheckBoxItem( new DesignLocation( DesignUnit.Percentage, xGoal, DesignUnit.InchesCurrent, 0 ), new DesignSize( DesignUnit.Percentage, 20, DesignUnit.InchesCurrent, 0 ), "", treatment.LowerTriglycerides == PtTreatmentGoal.NeedsImprovement);
            targetModelRadioButton.Halign = Halign.Center;
            targetModelRadioButton.WantCR = targetModelRadioButton.WantLF = true;
            doc.Add( targetModelRadioButton );


            //Weight
            text = new TextItem( new DesignLocation( DesignUnit.Percentage, xStart, DesignUnit.InchesCurrent, 2 ), new DesignSize( DesignUnit.Percentage, xLength, DesignUnit.InchesCurrent, 0 ), Application.Current.FindResource("m_LowerWeight").ToString() );
            text.Halign = Halign.Left;
            doc.Add( text );

            targetModelRadioButton = new CheckBoxItem( new DesignLocation( DesignUnit.Percentage, xStatus, DesignUnit.InchesCurrent, 0 ), new DesignSize( DesignUnit.Percentage, 20, DesignUnit.InchesCurrent, 0 ), "", treatment.LoseWeight == PtTreatmentGoal.Achieving );
            targetModelRadioButton.Halign = Halign.Center;
            doc.Add( targetModelRadioButton );

            targetModelRadioButton = new CheckBoxItem( new DesignLocation( DesignUnit.Percentage, xGoal, DesignUnit.InchesCurrent, 0 ), new DesignSize( DesignUnit.Percentage, 20, DesignUnit.InchesCurrent, 0 ), "", treatment.LoseWeight == PtTreatmentGoal.NeedsImprovement );
            targetModelRadioButton.Halign = Halign.Center;
            targetModelRadioButton.WantCR = targetModelRadioButton.WantLF = true;
            doc.Add( targetModelRadioButton );


            //Blood pressure
            text = new TextItem( new DesignLocation( DesignUnit.Percentage, xStart, DesignUnit.InchesCurrent, 2 ), new DesignSize( DesignUnit.Percentage, xLength, DesignUnit.InchesCurrent, 0 ), Application.Current.FindResource("m_LowerBloodPressure").ToString() );
            text.Halign = Halign.Left;
            doc.Add( text );

            targetModelRadioButton = new CheckBoxItem( new DesignLocation( DesignUnit.Percentage, xStatus, DesignUnit.InchesCurrent, 0 ), new DesignSize( DesignUnit.Percentage, 20, DesignUnit.InchesCurrent, 0 ), "", treatment.LowerBP == PtTreatmentGoal.Achieving );
            targetModelRadioButton.Halign = Halign.Center;
            doc.Add( targetModelRadioButton );

            targetModelRadioButton = new CheckBoxItem( new DesignLocation( DesignUnit.Percentage, xGoal, DesignUnit.InchesCurrent, 0 ), new DesignSize( DesignUnit.Percentage, 20, DesignUnit.InchesCurrent, 0 ), "", treatment.LowerBP == PtTreatmentGoal.NeedsImprovement );
            targetModelRadioButton.Halign = Halign.Center;
            targetModelRadioButton.WantCR = targetModelRadioButton.WantLF = true;
            doc.Add( targetModelRadioButton );


            //Smoke
            text = new TextItem( new DesignLocation( DesignUnit.Percentage, xStart, DesignUnit.InchesCurrent, 2 ), new DesignSize( DesignUnit.Percentage, xLength, DesignUnit.InchesCurrent, 0 ), Application.Current.FindResource("m_NoSmoking").ToString() );
            text.Halign = Halign.Left;
            doc.Add( text );

            targetModelRadioButton = new CheckBoxItem( new DesignLocation( DesignUnit.Percentage, xStatus, DesignUnit.InchesCurrent, 0 ), new DesignSize( DesignUnit.Percentage, 20, DesignUnit.InchesCurrent, 0 ), "", treatment.NoSmoking == PtTreatmentGoal.Achieving );
            targetModelRadioButton.Halign = Halign.Center;
            doc.Add( targetModelRadioButton );

            targetModelRadioButton = new CheckBoxItem( new DesignLocation( DesignUnit.Percentage, xGoal, DesignUnit.InchesCurrent, 0 ), new DesignSize( DesignUnit.Percentage, 20, DesignUnit.InchesCurrent, 0 ), "", treatment.NoSmoking == PtTreatmentGoal.NeedsImprovement );
            targetModelRadioButton.Halign = Halign.Center;
            targetModelRadioButton.WantCR = targetModelRadioButton.WantLF = true;
            doc.Add( targetModelRadioButton );


            //ProtectFeet
            text = new TextItem( new DesignLocation( DesignUnit.Percentage, xStart, DesignUnit.InchesCurrent, 2 ), new DesignSize( DesignUnit.Percentage, xLength, DesignUnit.InchesCurrent, 0 ), Application.Current.FindResource("m_ProtectYourFeet").ToString() );
            text.Halign = Halign.Left;
            doc.Add( text );

            targetModelRadioButton = new CheckBoxItem( new DesignLocation( DesignUnit.Percentage, xStatus, DesignUnit.InchesCurrent, 0 ), new DesignSize( DesignUnit.Percentage, 20, DesignUnit.InchesCurrent, 0 ), "", treatment.ProtectFeet == PtTreatmentGoal.Achieving );
            targetModelRadioButton.Halign = Halign.Center;
            doc.Add( targetModelRadioButton );

            targetModelRadioButton = new CheckBoxItem( new DesignLocation( DesignUnit.Percentage, xGoal, DesignUnit.InchesCurrent, 0 ), new DesignSize( DesignUnit.Percentage, 20, DesignUnit.InchesCurrent, 0 ), "", treatment.ProtectFeet == PtTreatmentGoal.NeedsImprovement );
            targetModelRadioButton.Halign = Halign.Center;
            targetModelRadioButton.WantCR = targetModelRadioButton.WantLF = true;
            doc.Add( targetModelRadioButton );


            //Check
            text = new TextItem( new DesignLocation( DesignUnit.Percentage, xStart, DesignUnit.InchesCurrent, 2 ), new DesignSize( DesignUnit.Percentage, xLength, DesignUnit.InchesCurrent, 0 ), Application.Current.FindResource("m_CheckFeetTwiceDaily").ToString() );
            text.Halign = Halign.Left;
            doc.Add( text );

            targetModelRadioButton = new CheckBoxItem( new DesignLocation( DesignUnit.Percentage, xStatus, DesignUnit.InchesCurrent, 0 ), new DesignSize( DesignUnit.Percentage, 20, DesignUnit.InchesCurrent, 0 ), "", treatment.CheckFeet == PtTreatmentGoal.Achieving );
            targetModelRadioButton.Halign = Halign.Center;
            doc.Add( targetModelRadioButton );

            targetModelRadioButton = new CheckBoxItem( new DesignLocation( DesignUnit.Percentage, xGoal, DesignUnit.InchesCurrent, 0 ), new DesignSize( DesignUnit.Percentage, 20, DesignUnit.InchesCurrent, 0 ), "", treatment.CheckFeet == PtTreatmentGoal.NeedsImprovement );
            targetModelRadioButton.Halign = Halign.Center;
            targetModelRadioButton.WantCR = targetModelRadioButton.WantLF = true;
            doc.Add( targetModelRadioButton );


            //Footwear
            text = new TextItem( new DesignLocation( DesignUnit.Percentage, xStart, DesignUnit.InchesCurrent, 2 ), new DesignSize( DesignUnit.Percentage, xLength, DesignUnit.InchesCurrent, 0 ), Application.Current.FindResource("m_WearWellFittingFootwear").ToString() );
            text.Halign = Halign.Left;
            doc.Add( text );

            targetModelRadioButton = new CheckBoxItem( new DesignLocation( DesignUnit.Percentage, xStatus, DesignUnit.InchesCurrent, 0 ), new DesignSize( DesignUnit.Percentage, 20, DesignUnit.InchesCurrent, 0 ), "", treatment.Footwear == PtTreatmentGoal.Achieving );
            targetModelRadioButton.Halign = Halign.Center;
            doc.Add( targetModelRadioButton );

            targetModelRadioButton = new CheckBoxItem( new DesignLocation( DesignUnit.Percentage, xGoal, DesignUnit.InchesCurrent, 0 ), new DesignSize( DesignUnit.Percentage, 20, DesignUnit.InchesCurrent, 0 ), "", treatment.Footwear == PtTreatmentGoal.NeedsImprovement );
            targetModelRadioButton.Halign = Halign.Center;
            targetModelRadioButton.WantCR = targetModelRadioButton.WantLF = true;
            doc.Add( targetModelRadioButton );


            //Clean
            text = new TextItem( new DesignLocation( DesignUnit.Percentage, xStart, DesignUnit.InchesCurrent, 2 ), new DesignSize( DesignUnit.Percentage, xLength, DesignUnit.InchesCurrent, 0 ), Application.Current.FindResource("m_KeepFeetCleanDry").ToString() );
            text.Halign = Halign.Left;
            doc.Add( text );

            targetModelRadioButton = new CheckBoxItem( new DesignLocation( DesignUnit.Percentage, xStatus, DesignUnit.InchesCurrent, 0 ), new DesignSize( DesignUnit.Percentage, 20, DesignUnit.InchesCurrent, 0 ), "", treatment.CleanFeet == PtTreatmentGoal.Achieving );
            targetModelRadioButton.Halign = Halign.Center;
            doc.Add( targetModelRadioButton );

            targetModelRadioButton = new CheckBoxItem( new DesignLocation( DesignUnit.Percentage, xGoal, DesignUnit.InchesCurrent, 0 ), new DesignSize( DesignUnit.Percentage, 20, DesignUnit.InchesCurrent, 0 ), "", treatment.CleanFeet == PtTreatmentGoal.NeedsImprovement );
            targetModelRadioButton.Halign = Halign.Center;
            targetModelRadioButton.WantCR = targetModelRadioButton.WantLF = true;
            doc.Add( targetModelRadioButton );


            //Moist
            text = new TextItem( new DesignLocation( DesignUnit.Percentage, xStart, DesignUnit.InchesCurrent, 2 ), new DesignSize( DesignUnit.Percentage, xLength, DesignUnit.InchesCurrent, 0 ), Application.Current.FindResource("m_UseSkinMoisturizer").ToString() );
            text.Halign = Halign.Left;
            doc.Add( text );

            targetModelRadioButton = new CheckBoxItem( new DesignLocation( DesignUnit.Percentage, xStatus, DesignUnit.InchesCurrent, 0 ), new DesignSize( DesignUnit.Percentage, 20, DesignUnit.InchesCurrent, 0 ), "", treatment.SkinMoisterizer == PtTreatmentGoal.Achieving );
            targetModelRadioButton.Halign = Halign.Center;
            doc.Add( targetModelRadioButton );

            targetModelRadioButton = new CheckBoxItem( new DesignLocation( DesignUnit.Percentage, xGoal, DesignUnit.InchesCurrent, 0 ), new DesignSize( DesignUnit.Percentage, 20, DesignUnit.InchesCurrent, 0 ), "", treatment.SkinMoisterizer == PtTreatmentGoal.NeedsImprovement );
            targetModelRadioButton.Halign = Halign.Center;
            targetModelRadioButton.WantCR = targetModelRadioButton.WantLF = true;
            doc.Add( targetModelRadioButton );

            // These are called here rather than from RenderBody, so their items are added after
            // the goal rows and before the signature.
            RenderMedTherapy();
            RenderReferrals();
            RenderOther();
        }

        /// <summary>
        /// Prints the previous test date beside a three-way comparison of today's result: same,
        /// improved or worse.
        /// </summary>
        private void RenderLastTestComparison()
        {
            string lastTestDateValue;

            // A stored date of zero or less means there was no earlier test and prints N/A.
            // Otherwise the value goes through UnixUtcTime.ToLocalTime and is shown in the current
            // culture's short date format.
            if( treatment.PrevTestDate > 0 )
            {
                DateTime clinicalTime = UnixUtcTime.ToLocalTime(treatment.PrevTestDate);
                lastTestDateValue = clinicalTime.ToShortDateString();
            }
            else
            {
                lastTestDateValue = CONTENT_NA;
            }

            // The caption sits 1.3 inches down at the left edge and is followed by a 1.2-inch date
            // field.
            CaptionItem lastTestDate = new CaptionItem( new DesignLocation( DesignUnit.Inch, 0, DesignUnit.Inch, 130 ), new DesignSize( DesignUnit.InchesCurrent, 0, DesignUnit.InchesCurrent, 0 ), Application.Current.FindResource("m_LastTestDate").ToString() );
            doc.Add( lastTestDate );

            DataField lastTestDateContent = new DataField( new DesignLocation( DesignUnit.InchesCurrent, 0, DesignUnit.InchesCurrent, 0 ), new DesignSize( DesignUnit.Inch, 120, DesignUnit.InchesCurrent, 0 ), lastTestDateValue );
            lastTestDateContent.Border.Top = lastTestDateContent.Border.Left = lastTestDateContent.Border.Right = false;

            // When there is text, the bottom border is dropped as well, so only an empty value
            // shows a blank line to write on.
            if( !String.IsNullOrEmpty( lastTestDateValue ) )
                lastTestDateContent.Border.Bottom = false;

            doc.Add( lastTestDateContent );

            // The comparison block starts 2.5 inches from the left on the same 1.3-inch line. Its
            // three boxes are indented to 2.6 inches, and each ends its own line.
            TextItem comparisonResultText = new TextItem( new DesignLocation( DesignUnit.Inch, 250, DesignUnit.Inch, 130 ), new DesignSize( DesignUnit.Percentage, 25, DesignUnit.InchesCurrent, 0 ), Application.Current.FindResource("m_TodaysIsResults").ToString() + "<br>" );
            doc.Add( comparisonResultText );

            // At most one of the three boxes is ticked: the one matching ResultsChange. Any other
            // value leaves all three unticked.
            CheckBoxItem sameRadioButton = new CheckBoxItem( new DesignLocation( DesignUnit.Inch, 260, DesignUnit.InchesCurrent, 2 ), new DesignSize( DesignUnit.Percentage, 25, DesignUnit.InchesCurrent, 0 ), Application.Current.FindResource("m_Same").ToString(), treatment.ResultsChange == PtDPNResultsChange.Same );
            sameRadioButton.WantLF = sameRadioButton.WantCR = true;
            doc.Add( sameRadioButton );

            CheckBoxItem improveRadioButton = new CheckBoxItem( new DesignLocation( DesignUnit.Inch, 260, DesignUnit.InchesCurrent, 2 ), new DesignSize( DesignUnit.Percentage, 25, DesignUnit.InchesCurrent, 0 ), Application.Current.FindResource("m_Improved").ToString(), treatment.ResultsChange == PtDPNResultsChange.Improved );
            improveRadioButton.WantLF = improveRadioButton.WantCR = true;
            doc.Add( improveRadioButton );

            CheckBoxItem worseRadioButton = new CheckBoxItem( new DesignLocation( DesignUnit.Inch, 260, DesignUnit.InchesCurrent, 2 ), new DesignSize( DesignUnit.Percentage, 25, DesignUnit.InchesCurrent, 0 ), Application.Current.FindResource("m_Worse").ToString(), treatment.ResultsChange == PtDPNResultsChange.Worse );
            worseRadioButton.WantLF = worseRadioButton.WantCR = true;
            doc.Add( worseRadioButton );
        }

        /// <summary>
        /// Exactly one box is ticked when the result is Normal or Abnormal;
        /// any other result leaves both blank.
        /// </summary>
        private void RenderResultObservation()
        {
            // The normal box sits 0.75 inch down at the left edge and is half the page wide. The
            // abnormal box sits 0.04 inch lower on the next line and spans the full width.
            CheckBoxItem normalResult = new CheckBoxItem( new DesignLocation( DesignUnit.Inch, 0, DesignUnit.Inch, 75 ), new DesignSize( DesignUnit.Percentage, 50, DesignUnit.InchesCurrent, 0 ), Application.Current.FindResource("m_TestResultsNormal").ToString(), treatment.DPNCheckResults == PtDPNCheckupResults.Normal );
            normalResult.WantCR = normalResult.WantLF = true;
            doc.Add( normalResult );


            CheckBoxItem moderateResult = new CheckBoxItem( new DesignLocation( DesignUnit.Inch, 0, DesignUnit.InchesCurrent, 4 ), new DesignSize( DesignUnit.Percentage, 100, DesignUnit.InchesCurrent, 0 ), Application.Current.FindResource("m_TestResultsAbnormalDiabetic").ToString(), treatment.DPNCheckResults == PtDPNCheckupResults.Abnormal );
            moderateResult.WantCR = normalResult.WantLF = true;
            doc.Add( moderateResult );
        }

        /// <summary>
        /// Draws one leg's block at horizontal offset labelsXCoordinate, in hundredths of an inch.
        /// It adds a bold leg caption 0.05 inch down, then an amplitude row and a velocity row.
        /// Each row is a 1-inch right-aligned caption followed by a 1-inch value that ends the
        /// line.
        /// </summary>
        private void RenderResultsParamCommon( PktTest reportTest, string legLabel, float labelsXCoordinate )
        {
            CaptionItem legLabelValue = new CaptionItem( new DesignLocation( DesignUnit.Inch, labelsXCoordinate, DesignUnit.Inch, 5 ), new DesignSize( DesignUnit.Percentage, 25, DesignUnit.InchesCurrent, 0 ), legLabel );
            legLabelValue.WantCR = legLabelValue.WantLF = true;
            legLabelValue.FontStyle = FontStyle.Bold;
            doc.Add( legLabelValue );

            CaptionItem amplitudeCaption = new CaptionItem( new DesignLocation( DesignUnit.Inch, labelsXCoordinate, DesignUnit.InchesCurrent, 0 ), new DesignSize( DesignUnit.InchesCurrent, 100, DesignUnit.InchesCurrent, 0 ), Application.Current.FindResource("m_Amplitude").ToString() + ": " );
            amplitudeCaption.Halign = Halign.Right;
            doc.Add( amplitudeCaption );

            string onAverageContent, velocityCaptionContent, velocityContent;

            // With an absent wave, the amplitude shows the undetected text and the velocity
            // caption and value become single spaces. The velocity row is still added, so the
            // block keeps the same number of lines.
            if( reportTest.WaveResultStatus == WaveResultsStatus.Absent )
            {
                onAverageContent = Application.Current.FindResource("m_Undetected").ToString();

                velocityCaptionContent = " ";
                velocityContent = " ";
            }
            else
            {
                // AmpPkToPk and CV are rounded to whole numbers, and a NaN velocity prints as the
                // no-value dashes.
                float resultValue = reportTest.PktSwResults.AmpPkToPk;
                onAverageContent = resultValue.ToString( AMPLITUDE_FORMAT );

                if( !float.IsNaN( reportTest.PktSwResults.CV ) )
                {
                    resultValue = reportTest.PktSwResults.CV;
                    velocityContent = resultValue.ToString( CONDUCTION_VELOCITY_FORMAT );
                }
                else
                    velocityContent = NO_VALUE_CONSTANT;

                velocityCaptionContent = Application.Current.FindResource("m_Velocity").ToString() + ": ";
            }

            CaptionItem aveAmpContent = new CaptionItem( new DesignLocation( DesignUnit.InchesCurrent, 0, DesignUnit.InchesCurrent, 0 ), new DesignSize( DesignUnit.InchesCurrent, 100, DesignUnit.InchesCurrent, 0 ), onAverageContent );
            aveAmpContent.WantCR = aveAmpContent.WantLF = true;
            doc.Add( aveAmpContent );

            CaptionItem velocityCaption = new CaptionItem( new DesignLocation( DesignUnit.Inch, labelsXCoordinate, DesignUnit.InchesCurrent, 0 ), new DesignSize( DesignUnit.InchesCurrent, 100, DesignUnit.InchesCurrent, 0 ), velocityCaptionContent );
            velocityCaption.Halign = Halign.Right;
            doc.Add( velocityCaption );

            CaptionItem velocityValue = new CaptionItem( new DesignLocation( DesignUnit.InchesCurrent, 0, DesignUnit.InchesCurrent, 0 ), new DesignSize( DesignUnit.InchesCurrent, 100, DesignUnit.InchesCurrent, 0 ), velocityContent );
            velocityValue.WantCR = velocityValue.WantLF = true;
            doc.Add( velocityValue );
        }

        /// <summary>
        /// GetReportTests fills the two slots through out parameters, and this code labels them as
        /// left leg and right leg in that order. When only one test exists, its block is drawn at
        /// the left edge; when neither exists, the results section stays empty.
        /// </summary>
        private void RenderResultsParam()
        {
            PktTest[] tests = new PktTest[2];

            studyContent.GetReportTests( out tests[0], out tests[1] );

            PktTest test1 = null, test2 = null;

            if ( tests[0] != null )
            {
                test1 = tests[0];
                this.RenderResultsParamCommon( test1, Application.Current.FindResource("m_LeftLeg").ToString(), 0 );

                if ( tests[1] != null )
                {
                    // When both legs are present, the right block starts 1.75 × 120 = 210
                    // hundredths of an inch, or 2.1 inches, from the left.
                    float labelsXCoordinate2 = 1.75f * 120;

                    test2 = tests[1];
                    this.RenderResultsParamCommon( test2, Application.Current.FindResource("m_RightLeg").ToString(), labelsXCoordinate2 );
                }
            }
            else if ( tests[1] != null )
            {
                test2 = tests[1];
                this.RenderResultsParamCommon( test2, Application.Current.FindResource("m_RightLeg").ToString(), 0 );
            }
        }

        /// <summary>
        /// Builds two 0.9-inch headers, HeaderPage1 and HeaderPages, and adds the same item
        /// instances to both. Each holds a name row, a date row and the product title, so any new
        /// item must be added to both headers.
        /// </summary>
        private void RenderHeader()
        {
            // Trim removes the separating space when either name is empty, and leaves an empty
            // string when both are.
            string nameField = studyContent.PktSubject.FirstName + " " + studyContent.PktSubject.LastName;
            nameField = nameField.Trim();

            float myHeaderHeight = 90;
            float productNameHeight = 12;

            PageHeader pageHeader = new PageHeader( doc, new DesignSize( DesignUnit.Percentage, 100, DesignUnit.Inch, myHeaderHeight ) );
            doc.HeaderPage1 = pageHeader;

            pageHeader.Border = new BorderObject( false, false, false, true );

            //properties for all pages header
            doc.HeaderPages = new PageHeader( doc, new DesignSize( DesignUnit.Percentage, 100, DesignUnit.Inch, myHeaderHeight ) );
            doc.HeaderPages.Border = new BorderObject( false, false, false, true );


            //patient name caption
            string patientNameLabel = Application.Current.FindResource("m_PatientName").ToString() + ": ";

            // The label width scales with its text: a 14-character label gets 14 × 1.1 = 15.4% of
            // the width. The name field follows directly after it and is 40% wide.
            CaptionItem nameLabel = new CaptionItem( new DesignLocation( DesignUnit.Inch, 0, DesignUnit.InchesCurrent, 3 ), new DesignSize( DesignUnit.Percentage, patientNameLabel.Length * 1.1f, DesignUnit.Inch, 0 ), patientNameLabel );
            nameLabel.Halign = Halign.Right;
            nameLabel.FontSize = 12;
            pageHeader.Add( nameLabel );
            doc.HeaderPages.Add( nameLabel );

            DataField patientName = new DataField( new DesignLocation( DesignUnit.InchesCurrent, 0, DesignUnit.InchesCurrent, 0 ), new DesignSize( DesignUnit.Percentage, 40, DesignUnit.Inch, 0 ), nameField );
            patientName.Border.Top = patientName.Border.Right = patientName.Border.Left = false;
            patientName.FontSize = 12;

            // The underline stays only when no name is known, leaving a line to write on.
            if( !string.IsNullOrEmpty( nameField.Trim() ) )
            {
                patientName.Border.Bottom = false;
            }

            patientName.WantLF = true;
            pageHeader.Add( patientName );
            doc.HeaderPages.Add( patientName );

            //date caption
            CaptionItem captionDate = new CaptionItem( new DesignLocation( DesignUnit.Inch, 0, DesignUnit.InchesCurrent, 3 ), new DesignSize( DesignUnit.Percentage, 14, DesignUnit.Inch, 0 ), Application.Current.FindResource("m_Date_label").ToString() + ": " );
            captionDate.Halign = Halign.Right;
            pageHeader.Add( captionDate );
            doc.HeaderPages.Add( captionDate );

            // The date is the current date when the document is built, not the study date, shown
            // in the current culture's short format with no borders.
            DataField datefield = new DataField( new DesignLocation( DesignUnit.InchesCurrent, 0, DesignUnit.InchesCurrent, 0 ), new DesignSize( DesignUnit.Percentage, 25, DesignUnit.Inch, 0 ), DateTime.Now.ToShortDateString() );
            datefield.Border.Top = datefield.Border.Right = datefield.Border.Bottom = datefield.Border.Left = false;
            datefield.WantLF = true;
            pageHeader.Add( datefield );
            doc.HeaderPages.Add( datefield );


            //product name caption
            CaptionItem captionDpnCheck = new CaptionItem( new DesignLocation( DesignUnit.Inch, 0, DesignUnit.InchesCurrent, productNameHeight ), new DesignSize( DesignUnit.Percentage, 100, DesignUnit.Inch, 0 ), PRODUCT_NAME_HEADER_COLUMN );
            captionDpnCheck.FontSize = 14;
            captionDpnCheck.Halign = Halign.Center;
            pageHeader.Add( captionDpnCheck );
            doc.HeaderPages.Add( captionDpnCheck );
        }

        /// <summary>
        /// Only FooterPages is set. It holds one centred 8-point text item, 0.3 inch high: a
        /// learn-more line, a line break, and then the registered mark followed by the rights text.
        /// </summary>
        private void RenderFooters()
        {
            PageFooter pageFooterOdd = new PageFooter( doc, new DesignLocation( DesignUnit.Inch, 0, DesignUnit.Percentage, 0 ), new DesignSize( DesignUnit.Percentage, 100, DesignUnit.InchesCurrent, 30 ) );
            doc.FooterPages = pageFooterOdd;

            string myHeaderOddPageAdditionalText = Application.Current.FindResource("m_LearnMore").ToString() + "<br>" + RegTradeMark + Application.Current.FindResource("m_AllReghtsReserved").ToString();

            TextItem myOddPageFooter = new TextItem( new DesignLocation( DesignUnit.Inch, 0, DesignUnit.Inch, 0 ), new DesignSize( DesignUnit.Percentage, 100, DesignUnit.InchesCurrent, 0 ), myHeaderOddPageAdditionalText );

            myOddPageFooter.Halign = Halign.Center;
            myOddPageFooter.FontSize = 8;
            pageFooterOdd.Add( myOddPageFooter );
        }

        #endregion
    }
}
