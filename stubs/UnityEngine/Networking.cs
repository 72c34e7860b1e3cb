// Plain stand-in for UnityEngine.Networking.UnityWebRequest: the request runs on HttpClient, or
// reads a local file when the address is a file path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public interface IMultipartFormSection
    {
        string sectionName { get; }
        byte[] sectionData { get; }
        string fileName { get; }
        string contentType { get; }
    }

    public class MultipartFormDataSection : IMultipartFormSection
    {
        public MultipartFormDataSection(string name, string data) { sectionName = name; sectionData = Encoding.UTF8.GetBytes(data); }
        public string sectionName { get; }
        public byte[] sectionData { get; }
        public string fileName => null;
        public string contentType => null;
    }

    public class MultipartFormFileSection : IMultipartFormSection
    {
        public MultipartFormFileSection(string name, byte[] data, string fileName, string contentType)
        {
            sectionName = name; sectionData = data; this.fileName = fileName; this.contentType = contentType;
        }
        public string sectionName { get; }
        public byte[] sectionData { get; }
        public string fileName { get; }
        public string contentType { get; }
    }

    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
        public string text => data == null ? null : Encoding.UTF8.GetString(data);
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        static readonly HttpClient _client = new HttpClient();
        HttpContent _content;

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();
        public Result result { get; private set; }
        public string error { get; private set; }
        public long responseCode { get; private set; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET");
        public static UnityWebRequest Post(string uri, string postData)
            => new UnityWebRequest(uri, "POST") { _content = new StringContent(postData, Encoding.UTF8, "application/x-www-form-urlencoded") };
        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
            => new UnityWebRequest(uri, "POST") { _content = new FormUrlEncodedContent(formFields) };
        public static UnityWebRequest Post(string uri, List<IMultipartFormSection> multipartFormSections)
            => Post(uri, multipartFormSections, null);
        public static UnityWebRequest Post(string uri, List<IMultipartFormSection> multipartFormSections, byte[] boundary)
        {
            var form = boundary == null ? new MultipartFormDataContent() : new MultipartFormDataContent(Encoding.ASCII.GetString(boundary));
            foreach (var section in multipartFormSections)
            {
                var part = new ByteArrayContent(section.sectionData);
                if (section.contentType != null) part.Headers.ContentType = MediaTypeHeaderValue.Parse(section.contentType);
                if (section.fileName != null) form.Add(part, section.sectionName, section.fileName);
                else form.Add(part, section.sectionName);
            }
            return new UnityWebRequest(uri, "POST") { _content = form };
        }
        public static UnityWebRequest Put(string uri, string bodyData) => Put(uri, Encoding.UTF8.GetBytes(bodyData));
        public static UnityWebRequest Put(string uri, byte[] bodyData) => new UnityWebRequest(uri, "PUT") { _content = new ByteArrayContent(bodyData) };

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var operation = new UnityWebRequestAsyncOperation { webRequest = this };
            result = Result.InProgress;
            // The request runs and completes on a thread-pool thread, so result, downloadHandler
            // and the operation's completion change outside the frame loop. Unity updates them on
            // the main thread.
            Task.Run(async () =>
            {
                try
                {
                    if (!url.StartsWith("http://") && !url.StartsWith("https://"))
                    {
                        downloadHandler.data = File.ReadAllBytes(url.StartsWith("file://") ? new Uri(url).LocalPath : url);
                        result = Result.Success;
                    }
                    else
                    {
                        using var message = new HttpRequestMessage(new HttpMethod(method), url) { Content = _content };
                        using var response = await _client.SendAsync(message);
                        responseCode = (long)response.StatusCode;
                        downloadHandler.data = await response.Content.ReadAsByteArrayAsync();
                        result = response.IsSuccessStatusCode ? Result.Success : Result.ProtocolError;
                        if (!response.IsSuccessStatusCode) error = $"HTTP/1.1 {responseCode} {response.ReasonPhrase}";
                    }
                }
                catch (Exception e)
                {
                    result = Result.ConnectionError;
                    error = e.Message;
                }
                operation.Complete();
            });
            return operation;
        }

        public void Dispose() => _content?.Dispose();
    }
}
