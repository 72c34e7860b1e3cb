/*
 * Holds a HudType and the Camera through which JHeadUpDisplay projects its target onto the screen.
 */
using UnityEngine;

namespace Zensator
{
    public class JHeadUpDisplayCanvas : MonoBehaviour
    {
        public eHudType HudType;
        public Camera Camera;
    }
}
