/*
 * Base component for list entries, with an empty virtual Awake for subclasses to override.
 */
using UnityEngine;

namespace Zensator
{
    public class JListItem_base : MonoBehaviour
    {
        public virtual void Awake()
        {
        }
    }
}
