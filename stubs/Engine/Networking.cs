// Stand-in for the engine's web requests (UnityEngine.WWWForm, WWW, Networking.UnityWebRequest):
// real HTTP through HttpClient, which goes through the standard http_proxy setting when it is set.
// A request is answered before the coroutine that yields it resumes, on the next frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        class Field { public string name, value, fileName, mimeType; public byte[] bytes; }
        readonly List<Field> fields = new List<Field>();
        readonly string boundary = "----standin" + Guid.NewGuid().ToString("N");

        public void AddField(string fieldName, string value) { fields.Add(new Field { name = fieldName, value = value ?? "" }); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            fields.Add(new Field { name = fieldName, bytes = contents, fileName = fileName ?? fieldName + ".dat", mimeType = mimeType ?? "application/octet-stream" });
        }

        bool Multipart { get { return fields.Any(f => f.bytes != null); } }

        public Dictionary<string, string> headers
        {
            get
            {
                return new Dictionary<string, string> { { "Content-Type", Multipart
                    ? "multipart/form-data; boundary=\"" + boundary + "\"" : "application/x-www-form-urlencoded" } };
            }
        }

        public byte[] data
        {
            get
            {
                if (!Multipart)
                    return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Uri.EscapeDataString(f.name) + "=" + Uri.EscapeDataString(f.value))));
                var s = new MemoryStream();
                Action<string> write = text => { byte[] b = Encoding.UTF8.GetBytes(text); s.Write(b, 0, b.Length); };
                foreach (Field f in fields)
                {
                    write("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + f.name + "\"");
                    if (f.bytes == null) write("\r\n\r\n" + f.value + "\r\n");
                    else
                    {
                        write("; filename=\"" + f.fileName + "\"\r\nContent-Type: " + f.mimeType + "\r\n\r\n");
                        s.Write(f.bytes, 0, f.bytes.Length);
                        write("\r\n");
                    }
                }
                write("--" + boundary + "--\r\n");
                return s.ToArray();
            }
        }
    }

    static class Http
    {
        internal class Answer { public long status; public byte[] body = new byte[0]; public string reason; public string networkError; }

        static HttpClient client;
        static string clientProxy;

        static HttpClient Client()
        {
            string proxy = Environment.GetEnvironmentVariable("http_proxy") ?? Environment.GetEnvironmentVariable("HTTP_PROXY") ?? "";
            if (client == null || proxy != clientProxy)
            {
                var handler = new HttpClientHandler();
                if (proxy != "") handler.Proxy = new WebProxy(proxy) { BypassProxyOnLocal = false };
                else handler.UseProxy = false;
                client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(10) };
                clientProxy = proxy;
            }
            return client;
        }

        internal static Answer Send(string url, WWWForm form)
        {
            var answer = new Answer();
            try
            {
                var request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, url);
                if (form != null)
                {
                    request.Content = new ByteArrayContent(form.data);
                    request.Content.Headers.TryAddWithoutValidation("Content-Type", form.headers["Content-Type"]);
                }
                using (HttpResponseMessage response = Client().Send(request))
                {
                    answer.status = (long)response.StatusCode;
                    answer.reason = response.ReasonPhrase;
                    answer.body = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                }
            }
            catch (Exception e)
            {
                answer.networkError = e is System.Threading.Tasks.TaskCanceledException ? "Request timeout" : "Cannot connect to destination host";
                Debug.Log("[engine] request to " + url + " failed: " + e.Message);
            }
            return answer;
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly Http.Answer answer;
        public WWW(string url) : this(url, null) { }
        public WWW(string url, WWWForm form) { answer = Http.Send(url, form); }

        public override bool keepWaiting { get { return false; } }
        public bool isDone { get { return true; } }
        public string error
        {
            get { return answer.networkError ?? (answer.status >= 400 ? answer.status + " " + answer.reason : null); }
        }
        public byte[] bytes { get { return answer.body; } }
        public string text { get { return Encoding.UTF8.GetString(answer.body); } }
        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(2, 2);
                t.LoadImage(answer.body);
                return t;
            }
        }
        public void Dispose() { }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] bytes = new byte[0];
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        public string url { get; set; }
        WWWForm form;
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public string error { get; private set; }
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandler();

        public static UnityWebRequest Post(string uri, WWWForm formData) { return new UnityWebRequest { url = uri, form = formData }; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            Http.Answer a = Http.Send(url, form);
            downloadHandler.bytes = a.body;
            isNetworkError = a.networkError != null;
            isHttpError = !isNetworkError && a.status >= 400;
            error = a.networkError ?? (isHttpError ? "HTTP/1.1 " + a.status + " " + a.reason : null);
            return new UnityWebRequestAsyncOperation { isDone = true };
        }

        public void Dispose() { }
    }
}
