/*
 * Sends API calls over JWebClient's HttpClient. String-parameter overloads build a query string
 * for Get or Delete, and object overloads send the data as a JSON body for Post, Put or Patch.
 * Each reply is parsed by JWebBase, and any other method returns "WrongUse" without sending a
 * request. Unlike JUnityWebRequest, network failures surface as exceptions from HttpClient rather
 * than as empty text.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace Zensator.Network
{
    public static class JWebRequest
    {
        public static async Task<string> SendWebMessage(eWebRequestMethod method_type, string method_name, params string[] parameters)
        {
            var url = JWebBase.MakeUrl(JWebBase.BaseUrl, method_name, parameters);

            string response = "";

            switch (method_type)
            {
                case eWebRequestMethod.Get:
                    response = await JWebClient.GetStringAsync(url);
                    break;
                case eWebRequestMethod.Delete:
                    response = await JWebClient.DeleteStringAsync(url);
                    break;
                default:
                    return "WrongUse";
            }

            // Gives the first array element as a string; a reply that is not JSON throws.
            return JWebBase.ParseWebResponse(response);
        }

        /// <summary>
        /// Only the method name goes into the URL; all data travels in the body.
        /// </summary>
        public static async Task<string> SendWebMessage(eWebRequestMethod method_type, string method_name, object data)
        {
            var url = JWebBase.MakeUrl(JWebBase.BaseUrl, method_name);
            string response = "";

            // The data becomes JSON text, and null data becomes the text null.
            var content = JWebClient.MakeJsonContent(data);

            switch (method_type)
            {
                case eWebRequestMethod.Post:
                    response = await JWebClient.PostStringAsync(url, content);
                    break;
                case eWebRequestMethod.Put:
                    response = await JWebClient.PutStringAsync(url, content);
                    break;
                case eWebRequestMethod.Patch:
                    response = await JWebClient.PatchStringAsync(url, content);
                    break;
                default:
                    return "WrongUse";
            }

            return JWebBase.ParseWebResponse(response);
        }

        /* Parsing with Generic Type'T' */
        public static async Task<(string result, T data)> SendWebMessage<T>(eWebRequestMethod method_type, string method_name, params string[] parameters)
        {
            // Routes like the string overload, but reads the reply's second element into T, and
            // parse failures come back in result instead of throwing.
            var url = JWebBase.MakeUrl(JWebBase.BaseUrl, method_name, parameters);
            string response = "";

            switch (method_type)
            {
                case eWebRequestMethod.Get:
                    response = await JWebClient.GetStringAsync(url);
                    break;
                case eWebRequestMethod.Delete:
                    response = await JWebClient.DeleteStringAsync(url);
                    break;
                default:
                    // Unsupported methods give "WrongUse" with default data and send nothing.
                    return ("WrongUse", default);
            }

            return JWebBase.ParseWebResponse<T>(response);
        }

        /// <summary>
        /// Routes like the non-generic object overload, returning the parsed result and payload.
        /// </summary>
        public static async Task<(string result, T data)> SendWebMessage<T>(eWebRequestMethod method_type, string method_name, object data)
        {
            var url = JWebBase.MakeUrl(JWebBase.BaseUrl, method_name);
            var content = JWebClient.MakeJsonContent(data);
            string response = "";

            switch (method_type)
            {
                case eWebRequestMethod.Post:
                    response = await JWebClient.PostStringAsync(url, content);
                    break;
                case eWebRequestMethod.Put:
                    response = await JWebClient.PutStringAsync(url, content);
                    break;
                case eWebRequestMethod.Patch:
                    response = await JWebClient.PatchStringAsync(url, content);
                    break;
                default:
                    return ("WrongUse", default);
            }

            return JWebBase.ParseWebResponse<T>(response);
        }
    }
}
