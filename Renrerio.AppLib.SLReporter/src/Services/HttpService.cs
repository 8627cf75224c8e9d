using System;
using System.Configuration;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Renrerio.AppLib.SLReporter.Interfaces;

namespace Renrerio.AppLib.SLReporter.Services
{
  /// <summary>
  /// One HttpClient for the DPNCheck Cloud Web API. Its base address is the app.config setting
  /// CloudBaseAddress, the customer id goes in the Authorization header and bodies are JSON.
  /// </summary>
  public class HttpService : IHttpService
  {
    public const string CONFIG_CLOUDBASEADDRESS = "CloudBaseAddress";
    private readonly HttpClient httpClient;

    public HttpService() : this(ConfigurationManager.AppSettings[CONFIG_CLOUDBASEADDRESS])
    {
    }

    public HttpService(string baseAddress)
    {
      httpClient = new HttpClient { BaseAddress = new Uri(baseAddress) };
    }

    public Task<HttpResponseMessage> PostAsync(string url, HttpContent content)
    {
      return httpClient.PostAsync(url, content);
    }

    public Task<HttpResponseMessage> PutAsync(string url, HttpContent content)
    {
      return httpClient.PutAsync(url, content);
    }

    public Task<HttpResponseMessage> GetAsync(string url)
    {
      return httpClient.GetAsync(url);
    }

    public void SetAuthHeader(string identifier)
    {
      httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", identifier);
    }

    public StringContent GetHttpContentForObject(object obj)
    {
      return new StringContent(JsonConvert.SerializeObject(obj), Encoding.UTF8, "application/json");
    }
  }
}
