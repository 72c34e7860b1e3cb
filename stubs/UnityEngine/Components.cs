// Plain stand-in for the Unity engine: the built-in components and assets that the game's scripts
// use (an orthographic camera, box colliders and raycasts, sprites, sound, Resources). Nothing is
// drawn or heard: AudioSource prints what it plays.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>An orthographic camera looking along +z at a Screen.width x Screen.height screen.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        float PixelsPerUnit => Screen.height / (orthographicSize * 2);

        /// <summary>
        /// Rotation and perspective are ignored: the ray leaves the camera's position along +z,
        /// whereas Unity aims it along the camera's own view.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position)
            => new Ray(transform.position + new Vector3(position.x - Screen.width / 2f, position.y - Screen.height / 2f, 0) * (1 / PixelsPerUnit), Vector3.forward);

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var d = position - transform.position;
            return new Vector3(d.x * PixelsPerUnit + Screen.width / 2f, d.y * PixelsPerUnit + Screen.height / 2f, d.z);
        }
    }

    public class Canvas : Behaviour { public Camera worldCamera; }
    public class CanvasGroup : Component { public float alpha = 1; }
    public class SpriteRenderer : Component { public Sprite sprite; public int sortingOrder; }

    public class Collider : Component { public bool enabled = true; }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal RaycastHit? Intersect(Ray ray)
        {
            // The transform's rotation and scale are ignored; Unity's box collider turns and
            // scales with its transform.
            var min = transform.position + center - size * 0.5f;
            var max = transform.position + center + size * 0.5f;
            // Starting near at 0 reports a ray that begins inside the box as a hit at distance 0,
            // whereas Unity's raycasts skip colliders that contain the origin.
            float near = 0, far = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                float o = ray.origin[i], d = ray.direction[i];
                if (Math.Abs(d) < 1e-6f)
                {
                    if (o < min[i] || o > max[i]) return null;
                    continue;
                }
                float a = (min[i] - o) / d, b = (max[i] - o) / d;
                near = Math.Max(near, Math.Min(a, b));
                far = Math.Min(far, Math.Max(a, b));
                if (near > far) return null;
            }
            return new RaycastHit { point = ray.origin + ray.direction * near, distance = near, collider = this };
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
        public Transform transform => collider?.transform;
    }

    public static class Physics
    {
        /// <summary>
        /// Only box colliders are tested, with no layer mask or length limit.
        /// </summary>
        public static RaycastHit[] RaycastAll(Ray ray)
            => Engine.Live<BoxCollider>().Where(c => c.enabled && c.gameObject.activeInHierarchy)
                .Select(c => c.Intersect(ray)).Where(h => h.HasValue).Select(h => h.Value).ToArray();

        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            hit = RaycastAll(ray).OrderBy(h => h.distance).FirstOrDefault();
            return hit.collider != null;
        }
    }

    public class RuntimeAnimatorController : Object { }
    public class AnimatorControllerParameter { public string name; }

    /// <summary>Animations are not played here; an animator has no parameters.</summary>
    public class Animator : Behaviour
    {
        public float speed = 1;
        public RuntimeAnimatorController runtimeAnimatorController;
        public int parameterCount => 0;
        public AnimatorControllerParameter GetParameter(int index) => throw new ArgumentOutOfRangeException(nameof(index));
        public void Play(string stateName, int layer, float normalizedTime) { }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            // isPlaying never turns false when a non-looping clip would end, as it does in Unity;
            // only Play with no clip clears it.
            isPlaying = clip != null;
            Console.WriteLine($"[Audio] play {clip?.name ?? "nothing"}{(loop ? " (loop)" : "")}");
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
            => Console.WriteLine($"[Audio] one shot {clip?.name ?? "nothing"} at {volumeScale}");
    }

    public class Sprite : Object { }
    public class AudioClip : Object { }

    public class TextAsset : Object
    {
        public TextAsset(byte[] bytes) { this.bytes = bytes; }
        public byte[] bytes { get; }
        public string text => System.Text.Encoding.UTF8.GetString(bytes);
    }

    /// <summary>Assets from files under Resources/ beside the program, and prefabs that the host registers.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, GameObject> _prefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<Type, string[]> _extensions = new Dictionary<Type, string[]>
        {
            [typeof(TextAsset)] = new[] { ".txt", ".bytes", ".json" },
            [typeof(Sprite)] = new[] { ".png", ".jpg" },
            [typeof(AudioClip)] = new[] { ".wav", ".ogg", ".mp3" },
        };

        /// <summary>Makes a prefab asset: it and its children get no messages; only copies do.</summary>
        public static void Register(string path, GameObject prefab)
        {
            prefab._asset = true;
            _prefabs[path] = prefab;
        }

        internal static void Clear() => _prefabs.Clear();

        public static T Load<T>(string path) where T : Object
        {
            if (path == null) return null;
            if (_prefabs.TryGetValue(path, out var prefab)) return prefab as T;
            if (!_extensions.TryGetValue(typeof(T), out var extensions)) return null;
            var file = extensions.Select(e => Path.Combine(Application.dataPath, "Resources", path + e)).FirstOrDefault(File.Exists);
            if (file == null) return null;
            var asset = typeof(T) == typeof(TextAsset) ? new TextAsset(File.ReadAllBytes(file)) : (Object)Activator.CreateInstance(typeof(T));
            asset.name = Path.GetFileNameWithoutExtension(file);
            return (T)asset;
        }
    }

    public class AsyncOperation
    {
        readonly object _lock = new object();
        Action<AsyncOperation> _completed;
        public bool isDone { get; private set; }

        /// <summary>Called when the operation ends, at once if it has already ended.</summary>
        public event Action<AsyncOperation> completed
        {
            add
            {
                lock (_lock) if (!isDone) { _completed += value; return; }
                value(this);
            }
            remove { lock (_lock) _completed -= value; }
        }

        internal void Complete()
        {
            Action<AsyncOperation> handlers;
            lock (_lock) { isDone = true; handlers = _completed; _completed = null; }
            handlers?.Invoke(this);
        }
    }
}
