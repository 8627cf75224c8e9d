/*
 * Holds the page-header layout as shared static properties that UpdateScale computes from page
 * width, height and border; until it runs, all values read as zero. Vertical positions are offsets
 * below height. Horizontal ones hang off border or width minus border, except the right column
 * table, which sits at a fixed x.
 */
namespace Renrerio.ClassLibrary.SLReportLib
{
    static class ReportHeaderScale
    {
        static public double TitleLeft { get; set; }
        static public double TitleBottom { get; set; }
        static public double TitleRight { get; set; }
        static public double TitleTop { get; set; }
        static public double TitleColumnWidth { get; set; }
        static public double TitleFontSize { get; set; }

        static public double LeftColumnClinicianNameFontSize { get; set; }
        static public double LeftColumnClinicianNamePosX { get; set; }
        static public double LeftColumnClinicianNamePosY { get; set; }

        static public double LeftColumnTableLeft { get; set; }
        static public double LeftColumnTableBottom { get; set; }
        static public double LeftColumnTableRight { get; set; }
        static public double LeftColumnTableTop { get; set; }
        static public double LeftColumnTableColumnWidth { get; set; }
        static public double LeftColumnTableFontSize { get; set; }

        static public double RightColumnTableLeft { get; set; }
        static public double RightColumnTableBottom { get; set; }
        static public double RightColumnTableColumnHeight { get; set; }
        static public double RightColumnTableColumnWidth { get; set; }
        static public double RightColumnTableFontSize { get; set; }

        static public int RightColumnTableRows { get; set; }
        static public int RightColumnTableColumns { get; set; }

        static public double LineX1 { get; set; }
        static public double LineY { get; set; }
        static public double LineX2 { get; set; }


        
        static public void UpdateScale(double width, double height, double border)
        {
            TitleLeft = border;
            TitleBottom = height - 75.0;
            TitleRight = width - border;
            TitleTop = height - 40.0;
            // Equals TitleRight minus TitleLeft, so the title cell fills the space between both
            // margins; with width 600 and border 20 it is 560.
            TitleColumnWidth = width - (border * 2);
            TitleFontSize = 16.0;

            LeftColumnClinicianNameFontSize = 16.0;
            LeftColumnClinicianNamePosX = border;
            LeftColumnClinicianNamePosY = height - 80.0;

            // Starts two units left of the margin, unlike the clinician name, which starts at
            // border.
            LeftColumnTableLeft = border - 2.0;
            LeftColumnTableBottom = height - 175.0;
            LeftColumnTableRight = border + 100.0;
            LeftColumnTableTop = height - 83.0;
            LeftColumnTableColumnWidth = 100.0;
            LeftColumnTableFontSize = 12.0;

            // Unlike the other x values, this one ignores width and border, so it stays at 340 for
            // any page size.
            RightColumnTableLeft = 340.0;
            RightColumnTableBottom = height - 450.0;
            RightColumnTableColumnHeight = 25.0;
            RightColumnTableColumnWidth = 110;
            RightColumnTableFontSize = 12.0;

            // 15 rows of 25 give the grid a height of 375, and 2 columns of 110 give it a width of
            // 220.
            RightColumnTableRows = 15;
            RightColumnTableColumns = 2;

            LineX1 = border;
            LineX2 = width - border;
            // At 165 below the top, the rule falls inside the left column table, which runs from
            // 83 to 175 below the top.
            LineY = height - 165.0;
        }
    }
}
