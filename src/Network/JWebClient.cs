/*
 * Sends API calls through UnityWebRequest in JUnityWebRequest, or through one shared HttpClient in
 * JWebClient, and returns each reply body as text. The string-parameter overloads put name/value
 * pairs in the query string, while the object overloads send a form, a string or bytes as the
 * body. The parsing overloads hand that text to JWebBase. eWebRequestMethod names the request
 * kind, and each sender handles only some of its values.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine.Networking;

/// <summary>
/// The senders in this file handle only Get, Post and Put, and JWebRequest adds Delete and Patch;
/// any other value reaches a default branch.
/// </summary>
public enum eWebRequestMethod
{
    HostByName,

    Get,
    Put,
    Head,
    Post,
    Patch,
    Delete,
    Options,

    UserDefine,

    JJsonGet,
    JJsonPost,

    JUnityGet,
    JUnityPost,
}

namespace Zensator.Network
{
    public class JUnityWebRequest
    {
        /// <summary>
        /// Only a connection error gives null. HTTP error statuses still return the handler, so
        /// callers parse the error body like a normal reply.
        /// </summary>
        public static async Task<DownloadHandler> SendWebRequest(UnityWebRequest req)
        {
            await req.SendWebRequest();
            if (req.result == UnityWebRequest.Result.ConnectionError)
            {
                JLogger.Write_ERROR(req.error);
                return null;
            }
            return req.downloadHandler;
        }

        public static async Task<string> SendWebMessageText(eWebRequestMethod method_type, string method_name, params string[] parameters)
        {
            var url = JWebBase.MakeUrl(JWebBase.BaseUrl, method_name, parameters);
            UnityWebRequest req = null;

            switch (method_type)
            {
                case eWebRequestMethod.Get:
                    req = UnityWebRequest.Get(url);
                    break;
                case eWebRequestMethod.Post:
                    // For Post, the first parameter becomes the body. All parameters are also
                    // appended to the URL as query pairs; a last one without a value is left out.
                    req = UnityWebRequest.Post(url, parameters.Length > 0 ? parameters[0] : "");
                    break;
                // Methods other than Get and Post return empty text without sending anything.
                default:
                    return "";
            }
            using (req)
            {
                // The body text is read inside the using block, because disposing the request by
                // default also releases its download handler.
                var handler = await JUnityWebRequest.SendWebRequest(req);
                return handler != null ? handler.text : "";
            }
        }

        /// <summary>
        /// Gives the reply's first array element as a string. A connection failure gives null, and
        /// a reply that is not JSON throws.
        /// </summary>
        public static async Task<string> SendWebMessage(eWebRequestMethod method_type, string method_name, params string[] parameters)
        {
            return JWebBase.ParseWebResponse(await SendWebMessageText(method_type, method_name, parameters));
        }

        public static async Task<(string result, T data)> SendWebMessage<T>(eWebRequestMethod method_type, string method_name, params string[] parameters)
        {
            return JWebBase.ParseWebResponse<T>(await SendWebMessageText(method_type, method_name, parameters));
        }

        /// <summary>
        /// Here data1 supplies the body and no query string is built.
        /// </summary>
        public static async Task<string> SendWebMessageText(eWebRequestMethod method_type, string method_name, object data1, object data2 = null)
        {
            var url = JWebBase.MakeUrl(JWebBase.BaseUrl, method_name);
            UnityWebRequest req = null;

            switch (method_type)
            {
                case eWebRequestMethod.Get:
                    req = UnityWebRequest.Get(url);
                    break;
                case eWebRequestMethod.Post:
                    // The Post body depends on the runtime type of data1. A string dictionary
                    // becomes a URL-encoded form, and a list of form sections becomes a multipart
                    // form, using data2 as the boundary when it is a byte array.
                    var table = data1 as System.Collections.Generic.Dictionary<string, string>;
                    var form = data1 as System.Collections.Generic.List<IMultipartFormSection>;
                    var formData = data2 as byte[];
                    if (table != null)
                    {
                        req = UnityWebRequest.Post(url, table);
                    }
                    else if (form != null && formData != null)
                    {
                        req = UnityWebRequest.Post(url, form, formData);
                    }
                    else if (form != null)
                    {
                        req = UnityWebRequest.Post(url, form);
                    }
                    // If data1 is none of these types, req stays null and the send below throws
                    // NullReferenceException.
                    break;
                case eWebRequestMethod.Put:
                    var b = data1 as byte[];
                    // A string body is sent UTF-8 encoded and a byte array as is. Any other type
                    // leaves req null, as for Post.
                    var s = data1 as string;
                    if (s != null)
                    {
                        req = UnityWebRequest.Put(url, s);
                    }
                    else if (b != null)
                    {
                        req = UnityWebRequest.Put(url, b);
                    }
                    break;
                default:
                    return "";
            }
            using (req)
            {
                var handler = await JUnityWebRequest.SendWebRequest(req);
                return handler != null ? handler.text : "";
            }
        }

        public static async Task<string> SendWebMessage(eWebRequestMethod method_type, string method_name, object data1, object data2 = null)
        {
            return JWebBase.ParseWebResponse(await SendWebMessageText(method_type, method_name, data1, data2));
        }

        public static async Task<(string result, T data)> SendWebMessage<T>(eWebRequestMethod method_type, string method_name, object data1, object data2 = null)
        {
            return JWebBase.ParseWebResponse<T>(await SendWebMessageText(method_type, method_name, data1, data2));
        }
    }
}

namespace Zensator.Network
{
    /// <summary>
    /// Web calls over one shared HttpClient; each gives the response body as text.
    /// </summary>
    public static class JWebClient
    {
        /// <summary>
        /// One client serves every call, so its connections are reused across requests instead of
        /// opened per call.
        /// </summary>
        static readonly HttpClient _client = new HttpClient();

        public static Task<string> GetStringAsync(string url)
        {
            return SendAsync(HttpMethod.Get, url, null);
        }

        public static Task<string> DeleteStringAsync(string url)
        {
            return SendAsync(HttpMethod.Delete, url, null);
        }

        public static Task<string> PostStringAsync(string url, HttpContent content)
        {
            return SendAsync(HttpMethod.Post, url, content);
        }

        public static Task<string> PutStringAsync(string url, HttpContent content)
        {
            return SendAsync(HttpMethod.Put, url, content);
        }

        public static Task<string> PatchStringAsync(string url, HttpContent content)
        {
            return SendAsync(HttpMethod.Patch, url, content);
        }

        /// <summary>
        /// Serializes with Json.NET into a UTF-8 body labeled application/json.
        /// </summary>
        public static HttpContent MakeJsonContent(object data)
        {
            return new StringContent(JsonConvert.SerializeObject(data), System.Text.Encoding.UTF8, "application/json");
        }

        /// <summary>
        /// The body is returned for any status code, since success is not checked, and network
        /// failures surface as exceptions from HttpClient. Disposing the request also disposes the
        /// content passed in, so each content object serves one call.
        /// </summary>
        static async Task<string> SendAsync(HttpMethod method, string url, HttpContent content)
        {
            using (var request = new HttpRequestMessage(method, url) { Content = content })
            using (var response = await _client.SendAsync(request))
                return await response.Content.ReadAsStringAsync();
        }
    }
}
