using UnityEngine;

namespace LevelObjects
{
    /// <summary>
    /// On the main camera: switches between the game view and the tactics view, a top-down view
    /// from m_tacticsHeight above the game view's point.
    /// </summary>
    public class TacticsCameraSwitcher : MonoBehaviour
    {
        /// <summary>
        /// True in the game view.
        /// </summary>
        public bool m_gameMode = true;
        public float m_tacticsHeight = 60.0f;

        private Quaternion m_gameRotation;

        public void SwitchMode()
        {
            m_gameMode = !m_gameMode;
            if (m_gameMode)
            {
                transform.rotation = m_gameRotation;
            }
            else
            {
                m_gameRotation = transform.rotation;
                transform.rotation = Quaternion.Euler(90.0f, 0.0f, 0.0f);
            }
        }

        /// <summary>
        /// The local player moves the camera to its game view each physics step; in the tactics
        /// view it is lifted above that point after that.
        /// </summary>
        private void LateUpdate()
        {
            if (!m_gameMode)
            {
                transform.position = new Vector3(transform.position.x, m_tacticsHeight, transform.position.z);
            }
        }
    }
}
