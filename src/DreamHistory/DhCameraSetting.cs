using System;

namespace Zensator.DreamHistory
{
    [Serializable]
    public class DhCameraSetting
    {
        public float MinZoomLimit = 5;
        public float MaxZoomLimit = 30;
        public float ZoomInterval = 10;

        /// <summary>
        /// A drag and the wheel move the camera only while this is on.
        /// </summary>
        public bool CameraAction = false;
    }
}
