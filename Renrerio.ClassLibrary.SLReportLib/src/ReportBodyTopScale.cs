/*
 * Holds the layout numbers for the top block of a report body as shared static properties, so
 * every reader sees the same set. UpdateScale fills them all from a page width, height and border
 * margin; until it runs, the doubles read as zero and the two width arrays as null. Vertical
 * positions are offsets below height and every Top exceeds its Bottom, so y grows upward from the
 * page bottom. Horizontal positions on the left hang off border, and those on the right hang off
 * width minus border.
 */
namespace Renrerio.ClassLibrary.SLReportLib
{
    static class ReportBodyTopScale
    {
        static public double LeftTableLeft { get; set; }
        static public double LeftTableBottom { get; set; }
        static public double LeftTableRight { get; set; }
        static public double LeftTableTop { get; set; }
        static public double LeftTableColumnWidth { get; set; }
        static public double LeftTableFontSize { get; set; }

        static public double MainTableLeft { get; set; }
        static public double MainTableBottom { get; set; }
        static public double MainTableRight { get; set; }
        static public double MainTableTop { get; set; }
        static public double[] MainTableColumnWidth { get; set; }
        static public double MainTableFontSize { get; set; }

        static public double ExtraDataFontSize { get; set; }
        static public double ExtraDataPosX { get; set; }
        static public double ExtraDataPosY1 { get; set; }
        static public double ExtraDataPosY2 { get; set; }
        static public double ExtraDataPosY3 { get; set; }
        static public double ExtraDataPosY4 { get; set; }
        static public double ExtraDataPosY5 { get; set; }
        static public double ExtraLineX1 { get; set; }
        static public double ExtraLineX2 { get; set; }
        static public double ExtraLineY { get; set; }
        static public double ExtraLineWidth { get; set; }

        static public double EndBlockHeight { get; set; }

        static public double ImageX { get; set; }
        static public double ImageY { get; set; }
        static public double ImageWidth { get; set; }

        static public double ImageTitleLeft { get; set; }
        static public double ImageTitleBottom { get; set; }
        static public double ImageTitleRight { get; set; }
        static public double ImageTitleTop { get; set; }
        static public double ImageTitleFontSize { get; set; }
        static public double ImageTitleColumnWidth { get; set; }

        static public double SeverityTableLeft { get; set; }
        static public double SeverityTableBottom { get; set; }
        static public double SeverityTableRight { get; set; }
        static public double SeverityTableTop { get; set; }
        static public double SeverityTableFontSize { get; set; }
        static public double[] SeverityTableColumnWidth { get; set; }
        static public double SeverityTableBorderWidth { get; set; }


        /// <summary>
        /// Each call overwrites every property, so a new page size needs only another call with the
        /// new width, height and border.
        /// </summary>
        static public void UpdateScale(double width, double height, double border)
        {
            LeftTableLeft = border;
            LeftTableBottom = height - 190.0;
            LeftTableRight = border + 120;
            LeftTableTop = height - 15.0;
            LeftTableColumnWidth = 100.0;
            LeftTableFontSize = 10.0;

            MainTableLeft = border + 135;
            MainTableBottom = height - 190.0;
            MainTableRight = border + 300;
            MainTableTop = height - 15.0;
            // A new array is made on each call, so a caller still holding the previous array keeps
            // the old values.
            MainTableColumnWidth = new double[]{60.0, 60.0, 60.0};
            MainTableFontSize = 10.0;

            ExtraLineX1 = border;
            ExtraLineX2 = border + 325;
            ExtraLineY = height - 150.0;
            ExtraLineWidth = 1.0;

            ExtraDataFontSize = 8.0;
            ExtraDataPosX = border;
            // Reading down from the top, the order is Y3 at 135, Y4 at 145, the rule at ExtraLineY
            // 150, Y5 at 155, Y1 at 160 and Y2 at 170.
            ExtraDataPosY1 = height - 160.0;
            ExtraDataPosY2 = height - 170.0;
            ExtraDataPosY3 = height - 135.0;
            ExtraDataPosY4 = height - 145.0;
            ExtraDataPosY5 = height - 155.0;


            // ImageWidth must be set before ImageX, which reads it; with width 600 and border 20,
            // ImageX is 600 - 20 - 160 = 420, which puts the image flush against the right margin.
            ImageWidth = 160.0;
            ImageX = width - border - ImageWidth;
            ImageY = height - 190.0;

            ImageTitleLeft = width - border - 150;
            ImageTitleBottom = height - 190.0;
            ImageTitleRight = width - border;
            ImageTitleTop = height - 15.0;
            ImageTitleFontSize = 10.0;
            ImageTitleColumnWidth = 150.0;

            // With the same numbers the table spans 400 to 580, a width of 180 that equals the
            // three column widths 45 + 55 + 80.
            SeverityTableLeft = width - border - 180;
            SeverityTableBottom = height - 210.0;
            SeverityTableRight = width - border;
            SeverityTableTop = height - 15.0;
            SeverityTableFontSize = 8.0;
            SeverityTableColumnWidth = new double[] { 45.0, 55.0, 80.0 };
            SeverityTableBorderWidth = 1.0;

            EndBlockHeight = height - 180.0;
        }
    }
}
