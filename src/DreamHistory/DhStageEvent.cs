/*
 * A stage object type with an empty settings class and empty Awake and OnEnable methods that
 * subclasses can override.
 */
using UnityEngine;


namespace Zensator.DreamHistory
{
    public class DhStageEvent : DhStageObject
    {
        #region Common Functions

        [System.Serializable]
        public class NSetting
        {

        }

        public NSetting Setting = null;

        public virtual void Awake()
        {
           
        }

        public virtual void OnEnable()
        {
        }

        #endregion
    }
}
