/*
 * Turns UI drag events into a single static Delta, the pointer movement scaled by m_sens, shared
 * by every instance.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Utils
{
    public class TouchCameraController : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public float m_sens;
        int m_fingerId = -10;

        public static Vector2 Delta { get; set; }

        void Start()
        {
        }

        public void OnDrag(PointerEventData eventData)
        {
            Delta = eventData.delta * m_sens;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {

        }

        public void OnEndDrag(PointerEventData eventData)
        {
            // Delta changes only when a drag event arrives and is zeroed here, so until then it
            // keeps the last drag movement.
            Delta = Vector2.zero;
        }
    }
}
