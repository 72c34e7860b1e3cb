/*
 * A stage object type that adds nothing to DhStageObject's behaviour.
 */
using UnityEngine;

namespace Zensator.DreamHistory
{
    public class DhStageAvatar : DhStageObject
    {
        #region Common Functions




        #endregion

    }
}
