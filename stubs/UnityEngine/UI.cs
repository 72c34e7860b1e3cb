// Plain stand-in for the Unity engine's UI, events and event system (UnityEngine.UI,
// UnityEngine.Events, UnityEngine.EventSystems), with the members the game's scripts use.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => _listeners.Add(call);
        public void Invoke(T0 arg0) => _listeners.ToList().ForEach(l => l(arg0));
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
    }

    public class Image : Graphic { public Sprite sprite; }
    public class Text : Graphic { public string text = ""; }
    public class InputField : Behaviour { public string text = ""; }

    public class Slider : Behaviour
    {
        float _value;
        public float minValue, maxValue = 1;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();

        /// <summary>Clamped to the range; a change calls onValueChanged.</summary>
        public float value
        {
            get => _value;
            set
            {
                var v = Mathf.Clamp(value, minValue, maxValue);
                if (v == _value) return;
                _value = v;
                onValueChanged.Invoke(v);
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour
    {
        public static EventSystem current { get; set; }
        public GameObject currentSelectedGameObject { get; private set; }
        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;

        /// <summary>True when an active UI graphic that takes raycasts spans the pointer.</summary>
        public bool IsPointerOverGameObject()
            => Engine.Live<UI.Graphic>().Any(g => g.raycastTarget && g.isActiveAndEnabled && g.transform is RectTransform r && r.Contains(Input.mousePosition));
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }
    }

    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>Scenes are GameObjects here; the host activates them.</summary>
    public static class SceneManager { }
}
