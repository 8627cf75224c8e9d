/*
 * Logs the Cloud API version. It reads the current settings and stops with a log message when the
 * customer ID is empty or Cloud upload is off. Otherwise it sets the auth header from the customer
 * ID, sends GET /version and logs the body. Every failure, whether a non-success status or an
 * exception, is logged rather than thrown, so awaiting callers do not see an exception.
 */
using System;
using System.Threading.Tasks;
using Renrerio.AppLib.SLReporter.Interfaces;

namespace Renrerio.AppLib.SLReporter.Services
{
  public class VersionReportingService : IVersionReportingService
  {
    private readonly ILoggerService loggerService;
    private readonly IHttpService httpService;
    private readonly IApplicationService applicationService;

    public VersionReportingService(ILoggerService loggerService, IHttpService httpService, IApplicationService applicationService)
    {
      this.loggerService = loggerService;
      this.httpService = httpService;
      this.applicationService = applicationService;
    }

    public async Task LogCloudApiVersion()
    {
      try
      {
        var settings = applicationService.GetCurrentSettings();
        if (String.IsNullOrEmpty(settings.CustomerId) || !settings.IsCloudUpload)
        {
          loggerService.LogCloudMessage($"Can't retrieve Cloud version because Cloud settings not configured");
          return;
        }

        // The header must be set before the request, because GetAsync sends whatever auth the
        // service currently holds.
        httpService.SetAuthHeader(settings.CustomerId);
        // ConfigureAwait(false) lets the continuation run off the UI thread, since only logging
        // follows.
        var getAsyncResult = await httpService.GetAsync($"/version").ConfigureAwait(false);
        if (!getAsyncResult.IsSuccessStatusCode)
        {
          // The reason phrase is appended directly after "Cloud" with no separator.
          loggerService.LogCloudMessage($"Failed to retrieve current version of the Cloud{getAsyncResult.ReasonPhrase}");
          return;
        }

        var version = await getAsyncResult.Content.ReadAsStringAsync().ConfigureAwait(false);
        // Double quotes are removed so a quoted string body is logged as bare text.
        loggerService.LogCloudMessage($"Current Cloud version: {version.Replace("\"", String.Empty)}");
      }
      catch (Exception exception)
      {
        // Catches every exception, including a failure to read settings, and logs its message
        // instead of letting it propagate.
        loggerService.LogCloudMessage($"Failed to retrieve current version of the Cloud{exception.Message}");
      }
    }
  }
}
