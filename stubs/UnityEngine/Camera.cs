// Stand-in for UnityEngine.Camera: keeps its settings and maps points with a plain projection; renders nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        static readonly List<Camera> _cameras = new List<Camera>();

        public Camera()
        {
            _cameras.Add(this);
        }

        public static Camera main
        {
            get
            {
                _cameras.RemoveAll(c => c == null);
                Camera first = null;
                foreach (var c in _cameras)
                {
                    if (!c.enabled || !c.gameObject.activeInHierarchy)
                    {
                        continue;
                    }
                    if (c.gameObject.CompareTag("MainCamera"))
                    {
                        return c;
                    }
                    // When no enabled camera on an active object is tagged MainCamera, this stub
                    // returns the first enabled one, unlike Unity, which returns null.
                    first = first ?? c;
                }
                return first;
            }
        }

        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public int cullingMask { get; set; } = -1;

        /// <summary>
        /// The pixel size is always the full screen, unlike Unity, where the camera's viewport rect
        /// can make it smaller.
        /// </summary>
        float pixelWidth { get { return Screen.width; } }
        float pixelHeight { get { return Screen.height; } }
        float aspect { get { return pixelWidth / pixelHeight; } }

        float HalfHeightAt(float distance)
        {
            return orthographic ? orthographicSize : distance * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            var half = HalfHeightAt(local.z);
            if (Math.Abs(half) < 1E-10f)
            {
                return new Vector3(0.5f, 0.5f, local.z);
            }
            return new Vector3(local.x / (2f * half * aspect) + 0.5f, local.y / (2f * half) + 0.5f, local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            var half = HalfHeightAt(position.z);
            var local = new Vector3((position.x - 0.5f) * 2f * half * aspect, (position.y - 0.5f) * 2f * half, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z));
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            var origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            var direction = orthographic ? transform.rotation * Vector3.forward : origin - transform.position;
            return new Ray(origin, direction);
        }
    }
}
