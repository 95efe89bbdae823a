/*
 * Fires onClick when Unity reports a mouse press on this object's collider.
 */
using UnityEngine;
using UnityEngine.Events;

namespace UI
{
    public class Thimble : MonoBehaviour
    {

        public UnityEvent onClick;
        public void OnMouseDown()
        {
            onClick.Invoke();
        }
    }
}
