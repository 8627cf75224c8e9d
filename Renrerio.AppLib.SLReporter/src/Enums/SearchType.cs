/*
 * Search modes with fixed values 0 to 6, where All is 0, the default.
 */
namespace Renrerio.AppLib.SLReporter.Enums;

public enum SearchType
{
    All = 0,
    ById = 1,
    ByName = 2,
    ByPhysician = 3,
    ByPractice = 4,
    ByDateRange = 5,
    ByTechnician = 6,
}
