using UnityEngine;

namespace Zensator.DreamHistory
{
    /// <summary>
    /// Eases the camera's zoom and position, and pans and zooms it with a drag and the wheel.
    /// </summary>
    public class DhCameraController : DhBaseObject
    {
        public DhCameraSetting Setting = new DhCameraSetting();
        public Camera UnityCamera;
        public float LerpSpeed = 5f;

        Vector3 _startPosition;
        Vector3 _lastMousePosition;
        bool _lerpZoom;
        bool _lerpPosition;

        public void Awake()
        {
            _startPosition = transform.position;
        }

        /// <summary>
        /// Eases the orthographic size to Setting.ZoomInterval.
        /// </summary>
        public void SetLerpZoomInOut()
        {
            _lerpZoom = true;
        }

        /// <summary>
        /// Eases the camera back to its start point.
        /// </summary>
        public void SetLerpPostion()
        {
            _lerpPosition = true;
        }

        public void ResetCamera()
        {
            _lerpPosition = false;
            transform.position = _startPosition;
        }

        public void Update()
        {
            var t = Time.deltaTime * LerpSpeed;
            if (_lerpZoom)
            {
                UnityCamera.orthographicSize = Mathf.Lerp(UnityCamera.orthographicSize, Setting.ZoomInterval, t);
                _lerpZoom = Mathf.Abs(UnityCamera.orthographicSize - Setting.ZoomInterval) > 0.01f;
            }
            if (_lerpPosition)
            {
                transform.position = Vector3.Lerp(transform.position, _startPosition, t);
                _lerpPosition = (transform.position - _startPosition).magnitude > 0.01f;
            }

            // Read every frame, so the press is seen on its own frame.
            var draging = JInputSystem.MouseDraging;
            var mousePosition = JInputSystem.MousePosition;
            if (Setting.CameraAction)
            {
                if (draging)
                    transform.position -= (mousePosition - _lastMousePosition) * (UnityCamera.orthographicSize * 2 / Screen.height);
                if (Input.mouseScrollDelta.y != 0)
                    UnityCamera.orthographicSize = Mathf.Clamp(UnityCamera.orthographicSize - Input.mouseScrollDelta.y, Setting.MinZoomLimit, Setting.ZoomInterval);
            }
            _lastMousePosition = mousePosition;
        }
    }
}
