// Stand-in for the engine's Camera: Camera.main, a perspective projection from the camera's transform, fieldOfView and the screen size; Render draws nothing and only clears its target.
namespace UnityEngine
{
    public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }

    public sealed class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public Color backgroundColor { get; set; } = new Color(0.192f, 0.302f, 0.475f, 0f);
        public RenderTexture targetTexture { get; set; }
        public DepthTextureMode depthTextureMode { get; set; }

        /// <summary>
        /// The first enabled camera on an active object tagged "MainCamera".
        /// </summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.s_objects)
                {
                    if (go.tag == "MainCamera" && go.activeInHierarchy)
                    {
                        foreach (Camera cam in go.GetComponents<Camera>())
                        {
                            if (cam.enabled)
                            {
                                return cam;
                            }
                        }
                    }
                }
                return null;
            }
        }

        public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
        public float aspect { get { return (float)pixelWidth / pixelHeight; } }

        float TanHalfFov { get { return Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }

        /// <summary>
        /// Viewport x, y in 0..1 across the view (0,0 bottom-left); z is the distance in front of the camera.
        /// </summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float fH = v.z * TanHalfFov;
            return new Vector3(0.5f + 0.5f * v.x / (fH * aspect), 0.5f + 0.5f * v.y / fH, v.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            return new Vector3(position.x * pixelWidth, position.y * pixelHeight, position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return ViewportToScreenPoint(WorldToViewportPoint(position));
        }

        /// <summary>
        /// Nothing is drawn: the target texture is cleared to the background colour.
        /// </summary>
        public void Render()
        {
            if (targetTexture != null)
            {
                targetTexture.Fill(backgroundColor);
            }
        }
    }
}
