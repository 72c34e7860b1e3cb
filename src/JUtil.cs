/*
 * Shared helpers for binary and JSON files, blocking waits on async operations, the stage number
 * in the page address, and screen raycasts and UI checks. The JSON helpers share one settings
 * object, so ToJson writes the type names that FromJson needs to restore derived types.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Zensator
{
    public static class JUtil
    {
        // [Serializable] classes write all their fields, private ones too, and the root keeps its
        // type name, so a manager read as its base type comes back as itself.
        static readonly JsonSerializerSettings _jsonSettings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            ContractResolver = new DefaultContractResolver { IgnoreSerializableAttribute = false },
        };

        #region File

        /// <summary>
        /// File.Create replaces any existing file, and BinaryFormatter requires obj and everything
        /// it references to be marked [Serializable].
        /// </summary>
        public static void SerializeBinary(string filename, object obj)
        {
            using (var stream = File.Create(filename))
                new BinaryFormatter().Serialize(stream, obj);
        }

        /// <summary>
        /// The cast throws InvalidCastException when the stored object is not a T.
        /// </summary>
        public static T DeserializeBinary<T>(string filename)
        {
            using (var stream = File.OpenRead(filename))
                return (T)new BinaryFormatter().Deserialize(stream);
        }

        public static T DeserializeBinary<T>(byte[] data)
        {
            using (var stream = new MemoryStream(data))
                return (T)new BinaryFormatter().Deserialize(stream);
        }

        public static void WriteAllText(string filename, string text)
        {
            File.WriteAllText(filename, text);
        }

        public static string ToJson(object obj)
        {
            // Declaring the root as object lets TypeNameHandling.Auto see that the real type
            // differs, so it writes $type on the root.
            return JsonConvert.SerializeObject(obj, typeof(object), Formatting.Indented, _jsonSettings);
        }

        public static T FromJson<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, _jsonSettings);
        }

        #endregion

        /// <summary>
        /// Blocks until the operation is done, calling onWait and sleeping between checks.
        /// </summary>
        public static void WaitSync(AsyncOperation operation, Action onWait, int sleepMilliseconds)
        {
            // An operation that is already done returns at once without calling onWait; otherwise
            // onWait runs before each sleep.
            while (!operation.isDone)
            {
                onWait?.Invoke();
                Thread.Sleep(sleepMilliseconds);
            }
        }

        /// <summary>
        /// The "stage" parameter of the page's address, 0 when there is none.
        /// </summary>
        public static int GetStageInUrl()
        {
            var url = Application.absoluteURL;
            // For game.html?stage=3&x=1 the text from '?' on is parsed and "3" gives 3; with no
            // '?' or no stage key the result is 0, because ToInt turns null or non-numeric text
            // into 0.
            var query = url.IndexOf('?');
            return query < 0 ? 0 : HttpUtility.ParseQueryString(url.Substring(query))["stage"].ToInt();
        }

        public static bool IsPointerOverUI()
        {
            // With no EventSystem in the scene the pointer never counts as over UI.
            return EventSystem.current != null && EventSystem.current.IsPointerOverGameObject();
        }

        public static bool RaycastScreen(Camera camera, Vector3 screenPos, out RaycastHit hit)
        {
            // hit is the nearest collider on the ray through screenPos; RaycastAllScreen returns
            // every hit instead, in no guaranteed order.
            return Physics.Raycast(camera.ScreenPointToRay(screenPos), out hit);
        }

        public static RaycastHit[] RaycastAllScreen(Camera camera, Vector3 screenPos)
        {
            return Physics.RaycastAll(camera.ScreenPointToRay(screenPos));
        }

        public static RectTransform GetRectTransform(GameObject go)
        {
            // The as cast gives null when the object has a plain Transform rather than a
            // RectTransform.
            return go.transform as RectTransform;
        }
    }
}
