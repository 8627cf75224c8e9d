/*
 * Report chart choice: an interpretation guide, a severity chart, or none.
 */
namespace Renrerio.ClassLibrary.SLDataStore
{
    public enum ReportChartOption
    {
        InterpretationGuide = 0x00,
        SeverityChart = 0x01,
        None = 0x02,
    }
}
