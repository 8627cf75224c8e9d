/*
 * Asynchronously reports, as a boolean, whether an internet connection check succeeds.
 */
using System.Threading.Tasks;

namespace Renrerio.AppLib.SLReporter.Interfaces;

public interface INetworkConnectionService
{
  Task<bool> CheckInternetConnection();
}
