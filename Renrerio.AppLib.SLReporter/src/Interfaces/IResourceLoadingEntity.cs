/*
 * Anything whose loading starts through one awaitable call.
 */
using System.Threading.Tasks;

namespace Renrerio.AppLib.SLReporter.Interfaces;

public interface IResourceLoadingEntity
{
  Task StartLoadingAsync();
}
