using System.Collections.Generic;
using Core.Weapon;
using MMO.Client.Unity.Utils;
using MMO.Client.Unity.World;
using UnityEngine;

namespace LevelObjects
{
    /// <summary>
    /// Holds the prefabs of tanks, weapons and interactors (each indexed by its static data id)
    /// and makes their instances; effects are pooled and reused. Kept across scenes; a second
    /// one removes itself.
    /// </summary>
    public class Factory : MonoBehaviour, IPoolObjectsFactory
    {
        private static Factory s_instance;

        public TankView[] m_tanks;
        public WeaponController[] m_weapons;
        public InteractorView[] m_interactors;
        public AudioClip m_audioButton;
        public Transform m_respShieldEffect;

        private List<ObjectInPool> m_pool = new List<ObjectInPool>();

        public static Factory Instance { get { return s_instance; } }

        private void Awake()
        {
            if (s_instance != null)
            {
                Destroy(this);
                return;
            }
            s_instance = this;
            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// The model keeps the prefab's local pose under parent.
        /// </summary>
        public TankView InstanceTankView(int vehicleId, Transform parent)
        {
            return Instantiate(m_tanks[vehicleId], parent, false);
        }

        /// <summary>
        /// Interactors without a view prefab show nothing and return null.
        /// </summary>
        public InteractorView InstanceInteractor(int interactorId, int instanceId, Transform parent)
        {
            if (interactorId < 0 || interactorId >= m_interactors.Length || m_interactors[interactorId] == null)
            {
                return null;
            }
            InteractorView view = Instantiate(m_interactors[interactorId], parent, false);
            view.InteractorId = interactorId;
            view.InstanceId = instanceId;
            return view;
        }

        /// <summary>
        /// Shows an instance of prefab at vPos for fNotUseTime seconds; a hidden instance of the
        /// same prefab is reused before a new one is made.
        /// </summary>
        public ObjectInPool SpawnEffect(Transform prefab, Vector3 vPos, Quaternion qRot, float fNotUseTime)
        {
            ObjectInPool obj = null;
            foreach (var pooled in m_pool)
            {
                if (pooled.m_prefab == prefab && !pooled.gameObject.activeSelf)
                {
                    obj = pooled;
                    break;
                }
            }
            if (obj == null)
            {
                Transform t = Instantiate(prefab, transform);
                obj = t.gameObject.AddComponent<ObjectInPool>();
                obj.m_prefab = prefab;
                m_pool.Add(obj);
            }
            obj.transform.position = vPos;
            obj.transform.rotation = qRot;
            obj.m_freeTime = Time.time + fNotUseTime;
            // Re-enabling replays the effect.
            obj.gameObject.SetActive(false);
            obj.gameObject.SetActive(true);
            return obj;
        }

        /// <summary>
        /// Destroys every pooled effect.
        /// </summary>
        public void Cleanup()
        {
            foreach (var pooled in m_pool)
            {
                if (pooled != null)
                {
                    Destroy(pooled.gameObject);
                }
            }
            m_pool.Clear();
        }
    }
}
