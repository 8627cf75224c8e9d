/*
 * Runs the cloud client against a separate CloudServer process, which each test instance starts on
 * a free loopback port and kills in Dispose. xUnit makes a new instance for every test, so each
 * test gets its own server, settings and log. Each test builds a CloudSyncService over an
 * HttpService aimed at that address and passes the test object itself as the logger. Only cloud
 * messages are kept, in cloudLog, and the assertions read them alongside the upload results.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using DPNCheck.Repository.Models;
using DPNCheck.Repository.Repositories;
using DPNCheck.Repository.Services;
using Renrerio.AppLib.SLReporter.Interfaces;
using Renrerio.AppLib.SLReporter.Models;
using Renrerio.AppLib.SLReporter.Services;
using Renrerio.ClassLibrary.SLDataStore;
using Xunit;

namespace DPNCheck.Tests
{
    /// <summary>The cloud client (HttpService, CloudSyncService) against stubs/CloudServer, started per test.</summary>
    public class CloudClientTests : IDisposable, ILoggerService
    {
        private readonly Process server;
        private readonly string address;
        private readonly List<string> cloudLog = new List<string>();
        private readonly Settings settings = new Settings { CustomerId = "cust-1" };

        public CloudClientTests()
        {
            string exe = null;
            // Walks up from the test binary folder, checking a CloudServer folder and a
            // stubs/CloudServer folder at each level, and stops at the first level that holds the
            // built executable.
            for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); exe == null && dir != null; dir = dir.Parent)
                foreach (var sub in new[] { "CloudServer", "stubs/CloudServer" })
                    if (File.Exists(Path.Combine(dir.FullName, sub, "bin/Debug/net48/CloudServer.exe"))) exe = Path.Combine(dir.FullName, sub, "bin/Debug/net48/CloudServer.exe");
            int port = FreePort();
            address = $"http://127.0.0.1:{port}/";
            // Under Mono, the executable is run through mono with its quoted path as the first
            // argument. Otherwise it is started directly and gets only the address and port.
            bool mono = Type.GetType("Mono.Runtime") != null;
            server = Process.Start(new ProcessStartInfo(mono ? "mono" : exe, $"{(mono ? $"\"{exe}\" " : "")}--address 127.0.0.1 --port {port}") { UseShellExecute = false, RedirectStandardOutput = true });
            // Blocks until the server writes its first line, so no test sends a request before the
            // server is listening.
            server.StandardOutput.ReadLine(); // "Listening on ..."
        }

        public void Dispose() { server.Kill(); server.Dispose(); }

        private static int FreePort()
        {
            // Port 0 makes the system pick an unused port. The listener is stopped right away so
            // the server can take that number, or so the number can serve as an address with
            // nothing listening.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private CloudSyncService Sync(string baseAddress) => new CloudSyncService(new HttpService(baseAddress), this);

        /// <summary>
        /// A null cloudId stands for a study the cloud has not seen, as in the create calls. A set
        /// id names the record to update.
        /// </summary>
        private static StudyUploadRequest Request(int? cloudId) =>
            new StudyUploadRequest(new StudyUpload { CloudId = cloudId, MapInstanceId = "map-1", Age = 60, Gender = "Female", StudyDate = new DateTime(2024, 5, 1) });

        [Fact]
        public async Task StudyUpload_IsCreatedThenUpdated()
        {
            var created = await Sync(address).CreateStudyUpload(Request(null), settings);
            Assert.Equal(StudyUploadStatus.UploadSuccess, created.UploadStatus);
            Assert.NotNull(created.CloudId);
            var updated = await Sync(address).UpdateStudyUpload(Request(created.CloudId), settings);
            Assert.Equal((StudyUploadStatus.UploadSuccess, created.CloudId, true), (updated.UploadStatus, updated.CloudId, updated.ContinueSyncing));
            // The server's last message names the same record with iteration 2, so the update
            // changed the existing record rather than adding a new one.
            Assert.EndsWith($"Id {created.CloudId}, iteration 2", cloudLog[cloudLog.Count - 1]);
        }

        [Fact]
        public async Task Syncs_RunOneAfterAnother_SoAStudyIsCreatedOnceThenUpdated()
        {
            // The start's sync and a completed study's sync at once: the study gets one cloud record.
            var repository = new StudyUploadRepository(RepositoryTests.NewMigratedDatabase());
            repository.CreateStudyUpload(new StudyUpload { MapInstanceId = "map-1", Age = 60, Gender = "Female", StudyDate = new DateTime(2024, 5, 1) });
            var service = new StudyUploadService(repository, this, null, Sync(address), new DateFormatterService());
            var cloud = new Settings { CustomerId = "cust-1", IsCloudUpload = true };
            await Task.WhenAll(service.SyncStudiesNeedingUpload(cloud), service.SyncStudiesNeedingUpload(cloud));
            Assert.Equal(new[] { "Cloud upload succeeded: Id 1, iteration 1" }, cloudLog.Where(m => m.StartsWith("Cloud upload")));

            StudyUpload study = repository.GetStudyUploadByMapInstanceId("map-1");
            // Marking the stored study NeedsUpload again makes the next sync pick it up. It keeps
            // its cloud id, so the server reports Id 1, iteration 2.
            study.UploadStatus = StudyUploadStatus.NeedsUpload;
            repository.UpdateStudyUpload(study);
            Assert.True(await service.SyncStudiesNeedingUpload(cloud));
            Assert.Equal("Cloud upload succeeded: Id 1, iteration 2", cloudLog[cloudLog.Count - 1]);
        }

        [Fact]
        public async Task Version_IsReadWithCustomerId()
        {
            var http = new HttpService(address);
            http.SetAuthHeader(settings.CustomerId);
            var response = await http.GetAsync("/version");
            // The response body is a JSON string, so its quotes are part of the expected text.
            Assert.Equal("\"1.0.0\"", await response.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task FailedUpload_IsReported()
        {
            // A refused study (no record 99: 404) lets the sync go on; no server at all stops it.
            var refused = await Sync(address).UpdateStudyUpload(Request(99), settings);
            Assert.Equal((StudyUploadStatus.UploadFailure, (int?)99, true), (refused.UploadStatus, refused.CloudId, refused.ContinueSyncing));
            Assert.Contains("404", cloudLog[0]);
            // No customer id set: the header holds the scheme alone, and the cloud refuses every study.
            var unknown = await Sync(address).CreateStudyUpload(Request(null), new Settings { CustomerId = "" });
            Assert.Equal((StudyUploadStatus.UploadFailure, false), (unknown.UploadStatus, unknown.ContinueSyncing));
            Assert.Contains("401", cloudLog[1]);
            // A fresh FreePort number has no listener, so the request cannot connect. The result
            // then holds no cloud id and tells the caller to stop syncing.
            var down = await Sync($"http://127.0.0.1:{FreePort()}/").CreateStudyUpload(Request(null), settings);
            Assert.Equal((StudyUploadStatus.UploadFailure, (int?)null, false), (down.UploadStatus, down.CloudId, down.ContinueSyncing));
        }

        /// <summary>
        /// Only cloud messages are recorded. The other log calls are dropped so they cannot shift
        /// the cloudLog indexes the tests read.
        /// </summary>
        void ILoggerService.LogSafe(string message) { }
        void ILoggerService.LogUnsafe(string message) { }
        void ILoggerService.LogMessage(string message) { }
        void ILoggerService.LogCloudMessage(string message) => cloudLog.Add(message);
    }
}
