/*
 * Asynchronous POST, PUT and GET calls by URL string, plus setting an auth header from an
 * identifier and turning an object into string content.
 */
using System.Net.Http;
using System.Threading.Tasks;

namespace Renrerio.AppLib.SLReporter.Interfaces;

public interface IHttpService
{
  Task<HttpResponseMessage> PostAsync(string url, HttpContent content);
  Task<HttpResponseMessage> PutAsync(string url, HttpContent content);
  Task<HttpResponseMessage> GetAsync(string url);
  void SetAuthHeader(string identifier);
  StringContent GetHttpContentForObject(object obj);
}
