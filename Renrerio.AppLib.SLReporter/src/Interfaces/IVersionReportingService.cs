/*
 * A single awaitable call that logs the cloud API version.
 */
using System.Threading.Tasks;

namespace Renrerio.AppLib.SLReporter.Interfaces;

public interface IVersionReportingService
{
  Task LogCloudApiVersion();
}
