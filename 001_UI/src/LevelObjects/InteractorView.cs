/*
 * A component carrying interactor and instance ids. ItemView.OnRemoveInteractor matches children
 * by InstanceId, and Start asks the factory to spawn the optional effect here.
 */
using UnityEngine;

namespace LevelObjects
{
    public class InteractorView :  MonoBehaviour
    {
        public int InteractorId { set; get; }
        
        public int InstanceId { set; get; }

        public Transform m_effect; 

        // Use this for initialization
        private void Start()
        {
            if (m_effect != null)
            {
                Factory.Instance.SpawnEffect(m_effect, transform.position, transform.rotation, 3.0f);
            }
        }

    }
}
