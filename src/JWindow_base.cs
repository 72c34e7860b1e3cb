/*
 * Base for window components: virtual Unity message hooks for subclasses, a Close that only
 * deactivates the object, and AddListItem for instantiating list entries.
 */
using UnityEngine;

namespace Zensator
{
    public class JWindow_base : MonoBehaviour
    {
        public virtual void Awake()
        {
        }

        public virtual void OnEnable()
        {
        }

        public virtual void OnDisable()
        {
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Instantiates a list entry under parent.
        /// </summary>
        public T AddListItem<T>(GameObject prefab, Transform parent, bool active) where T : Component
        {
            var item = Instantiate(prefab, parent);
            item.SetActive(active);
            // GetComponent gives null when the copy has no T; Transform always succeeds.
            return item.GetComponent<T>();
        }
    }
}
