using UnityEngine;

namespace Zensator
{
    public static class JInputSystem
    {
        const float DragDistance = 5f;
        static Vector3 _pressPosition;

        public static Vector3 MousePosition { get { return Input.mousePosition; } }
        public static bool IsPointerOverUI { get { return JUtil.IsPointerOverUI(); } }

        /// <summary>
        /// The left button is held and the pointer has moved since the press.
        /// </summary>
        public static bool MouseDraging
        {
            get
            {
                if (Input.GetMouseButtonDown(0))
                    _pressPosition = Input.mousePosition;
                return Input.GetMouseButton(0) && (Input.mousePosition - _pressPosition).magnitude > DragDistance;
            }
        }
    }
}
