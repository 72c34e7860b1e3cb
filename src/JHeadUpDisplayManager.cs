/*
 * Creates a HUD canvas object as a child of a given UI canvas, stores the hud type and camera on
 * it for its labels, and destroys it again on request.
 */
using UnityEngine;

namespace Zensator
{
    public enum eHudType
    {
        World3D,
    }

    public class JHeadUpDisplayManager
    {
        /// <summary>
        /// A HUD canvas under canvas, through which labels follow targets that camera sees.
        /// </summary>
        public JHeadUpDisplayCanvas MakeHudCanvas(eHudType hudType, Canvas canvas, Camera camera)
        {
            var hudCanvas = new GameObject("HudCanvas").AddComponent<JHeadUpDisplayCanvas>();
            // Passing false keeps the new object's local transform instead of its world one, so it
            // starts at the parent canvas's origin.
            hudCanvas.transform.SetParent(canvas.transform, false);
            hudCanvas.HudType = hudType;
            hudCanvas.Camera = camera;
            return hudCanvas;
        }

        public void DestroyHudCanvas(JHeadUpDisplayCanvas hudCanvas)
        {
            // Unity's bool test on an Object is false for null and for destroyed objects, so both
            // are skipped.
            if (hudCanvas)
                Object.Destroy(hudCanvas.gameObject);
        }
    }
}
