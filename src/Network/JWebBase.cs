/*
 * Builds request URLs from a base address, a method name and name/value pairs. It reads server
 * replies shaped as a JSON array whose first element is a result string and whose optional second
 * element is the payload.
 */
using System;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json;
using UnityEngine.Networking;

namespace Zensator.Network
{
    public static class JWebBase
    {
        public static string BaseUrl { get; set; } = "http://127.0.0.1/api";

        static JWebBase()
        {
            // DNS lookups are cached for 600000 ms, ten minutes, before being refreshed.
            ServicePointManager.DnsRefreshTimeout = 600000;
        }

        public static string MakeUrl(string base_url, string method_name, params string[] segments)
        {
            var url = base_url + "/" + method_name;
            if (segments.Length > 0)
            {
                url += "?";
                for (int i = 0; i + 1 < segments.Length; i += 2)
                {
                    if (i > 0)
                        url += "&";
                    url += $"{segments[i]}={segments[i + 1]}";
                }
            }
            return url;
        }

        /// <summary>
        /// Expects a JSON array whose first element is the result string; empty text gives null.
        /// </summary>
        public static string ParseWebResponse(string response)
        {
            // Nothing is caught here: text that is not JSON throws, and so does an empty array.
            return JsonConvert.DeserializeObject<object[]>(response)?[0] as string;
        }

        /// <summary>
        /// Never throws on a bad reply; any exception's message becomes the result, with default
        /// data.
        /// </summary>
        public static (string result, T data) ParseWebResponse<T>(string response)
        {
            string result;
            T data;

            try
            {
                var jmsgs = JsonConvert.DeserializeObject<object[]>(response);

                // Empty text deserializes to null, so this line throws and the catch returns that
                // exception's message as the result.
                result = jmsgs[0] as string;
                if (jmsgs.Length > 1)
                    data = JsonConvert.DeserializeObject<T>(jmsgs[1].ToString());
                else
                    data = default;
            }
            catch (Exception e)
            {
                result = e.Message;
                data = default;
            }

            return (result, data);
        }

        public class WebJsonResponse<T>
        {
            public string Result { get; set; }
            public T Data { get; set; }
        }
    }
}
