using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using DPNCheck.Repository.Models;
using Newtonsoft.Json;
using Renrerio.AppLib.SLReporter.Interfaces;
using Renrerio.AppLib.SLReporter.Models;
using Renrerio.ClassLibrary.SLDataStore;

namespace Renrerio.AppLib.SLReporter.Services
{
  /// <summary>
  /// Sends study uploads to the cloud's SynapticUploads controller: POST creates a record, PUT
  /// /SynapticUploads/{CloudId} updates it. The answer (a StudyUploadResponse) gives the CloudId.
  /// </summary>
  public class CloudSyncService : ICloudSyncService
  {
    private const string STUDY_UPLOADS_ROUTE = "/SynapticUploads";
    private readonly IHttpService httpService;
    private readonly ILoggerService loggerService;

    public CloudSyncService(IHttpService httpService, ILoggerService loggerService)
    {
      this.httpService = httpService;
      this.loggerService = loggerService;
    }

    public Task<CloudSyncResult> CreateStudyUpload(StudyUploadRequest study, Settings settings)
    {
      return SendStudyUpload(study, settings, () => httpService.PostAsync(STUDY_UPLOADS_ROUTE, httpService.GetHttpContentForObject(study)));
    }

    public Task<CloudSyncResult> UpdateStudyUpload(StudyUploadRequest study, Settings settings)
    {
      return SendStudyUpload(study, settings, () => httpService.PutAsync($"{STUDY_UPLOADS_ROUTE}/{study.CloudId}", httpService.GetHttpContentForObject(study)));
    }

    /// <summary>
    /// A failure keeps the study's CloudId and marks it UploadFailure. Syncing goes on only after
    /// a refusal of this one study (a 4xx other than 401/403); with no answer, a server error or a
    /// refused customer id, the other studies would fail the same way.
    /// </summary>
    private async Task<CloudSyncResult> SendStudyUpload(StudyUploadRequest study, Settings settings, Func<Task<HttpResponseMessage>> send)
    {
      var failure = new CloudSyncResult { CloudId = study.CloudId, UploadStatus = StudyUploadStatus.UploadFailure };
      try
      {
        httpService.SetAuthHeader(settings.CustomerId);
        var response = await send().ConfigureAwait(false);
        if (!response.IsSuccessStatusCode)
        {
          var status = (int)response.StatusCode;
          loggerService.LogCloudMessage($"Cloud upload failed: {status} {response.ReasonPhrase}");
          failure.ContinueSyncing = status >= 400 && status < 500 && response.StatusCode != HttpStatusCode.Unauthorized && response.StatusCode != HttpStatusCode.Forbidden;
          return failure;
        }

        var answer = JsonConvert.DeserializeObject<StudyUploadResponse>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
        loggerService.LogCloudMessage($"Cloud upload succeeded: Id {answer.Id}, iteration {answer.RecordIteration}");
        return new CloudSyncResult { CloudId = answer.Id, UploadStatus = StudyUploadStatus.UploadSuccess, ContinueSyncing = true };
      }
      catch (Exception exception)
      {
        loggerService.LogCloudMessage($"Cloud upload failed: {exception.Message}");
        return failure;
      }
    }
  }
}
