// Stands in for the DPNCheck Cloud Web API that 003's VersionReportingService and StudyUploadService
// reach through IHttpService/ICloudSyncService: GET /version and the SynapticUploads controller
// (create with POST, update with PUT), keyed by the customer id sent in the Authorization header.
// Uploads are kept in memory for as long as the server runs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CloudServer
{
    /// <summary>The fields of the app's StudyUploadResponse: what create and update answer.</summary>
    public class StudyUploadResponse
    {
        public int Id { get; set; }
        public string CustomerId { get; set; }
        public int RecordIteration { get; set; }
        public int? Age { get; set; }
        public bool AgeGreaterThanNinety { get; set; }
        public string Gender { get; set; }
        public float? Height { get; set; }
        public float? Weight { get; set; }
        public string TechnicianName { get; set; }
        public string PhysicianName { get; set; }
        public string PhysicianNPI { get; set; }
        public float? TemperatureLeft { get; set; }
        public float? TemperatureRight { get; set; }
        public float? AmplitudeLeft { get; set; }
        public float? AmplitudeRight { get; set; }
        public float? CVLeft { get; set; }
        public float? CVRight { get; set; }
        public bool? IsLeftUndetectable { get; set; }
        public bool? IsRightUndetectable { get; set; }
        public string TypeNormalLimit { get; set; }
        public ushort? AmplitudeNormalLimit { get; set; }
        public ushort? CVNormalLimit { get; set; }
        public string ManualInterpretation { get; set; }
    }

    public static class Program
    {
        public const string Version = "1.0.0";
        private const string Uploads = "/synapticuploads";
        private static readonly Dictionary<int, JObject> uploads = new Dictionary<int, JObject>();

        /// <summary>CloudServer.exe [--address 127.0.0.1] [--port 5080]</summary>
        public static void Main(string[] args)
        {
            string address = "127.0.0.1", port = "5080";
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--address") address = args[i + 1];
                else if (args[i] == "--port") port = args[i + 1];
                else { Console.Error.WriteLine("usage: CloudServer.exe [--address A] [--port N]"); Environment.Exit(2); }
            }
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://{address}:{port}/");
            listener.Start();
            Console.WriteLine($"Listening on http://{address}:{port}/");
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                int status;
                object body;
                try { status = Handle(context.Request, out body); }
                catch (Exception e) { status = 400; body = e.Message; }
                Console.WriteLine($"{context.Request.HttpMethod} {context.Request.Url.AbsolutePath} -> {status}");
                byte[] bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body));
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private static int Handle(HttpListenerRequest request, out object body)
        {
            // The app sets the customer id as its auth header before every call; "Scheme id" or a bare id
            // ("Basic" alone carries no id).
            string auth = request.Headers["Authorization"]?.Trim();
            string customerId = string.IsNullOrEmpty(auth) || auth.Equals("Basic", StringComparison.OrdinalIgnoreCase) ? null : auth.Substring(auth.LastIndexOf(' ') + 1);
            body = null;
            if (customerId == null) { body = "Customer id missing"; return 401; }

            string path = request.Url.AbsolutePath.TrimEnd('/').ToLowerInvariant();
            if (request.HttpMethod == "GET" && path == "/version") { body = Version; return 200; }
            if (path != Uploads && !path.StartsWith(Uploads + "/")) { body = "Not found"; return 404; }
            int? id = null;
            if (path != Uploads)
            {
                if (!int.TryParse(path.Substring(Uploads.Length + 1), out int parsed)) { body = "Not found"; return 404; }
                id = parsed;
            }

            if (request.HttpMethod == "GET" && id.HasValue)
            {
                if (!uploads.TryGetValue(id.Value, out JObject found) || (string)found["CustomerId"] != customerId) { body = "Not found"; return 404; }
                body = found;
                return 200;
            }
            if (request.HttpMethod != "POST" && request.HttpMethod != "PUT") { body = "Method not allowed"; return 405; }

            JObject upload;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                upload = JObject.Parse(reader.ReadToEnd());
            int iteration = 1;
            if (request.HttpMethod == "POST")
            {
                if (id.HasValue) { body = "Method not allowed"; return 405; }
                id = uploads.Count + 1;
            }
            else
            {
                // An update names its record in the path, or else by the CloudId it carries.
                id = id ?? (int?)upload["CloudId"];
                if (id == null || !uploads.TryGetValue(id.Value, out JObject stored) || (string)stored["CustomerId"] != customerId) { body = "Not found"; return 404; }
                iteration = (int)stored["RecordIteration"] + 1;
            }

            // Ages over ninety are not kept: the flag is stored instead.
            int? age = (int?)upload["Age"];
            upload["AgeGreaterThanNinety"] = age > 90;
            if (age > 90) upload["Age"] = null;
            upload["Id"] = upload["CloudId"] = id.Value;
            upload["CustomerId"] = customerId;
            upload["RecordIteration"] = iteration;
            uploads[id.Value] = upload;
            body = upload.ToObject<StudyUploadResponse>();
            return iteration == 1 ? 201 : 200;
        }
    }
}
