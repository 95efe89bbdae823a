using System.Collections;
using System.Collections.Generic;
using MMO.Common.World;

namespace MMO.Client.Unity.World
{
    /// <summary>
    /// Knows the level's scene objects by id and hands them the server's property changes and
    /// events. Changes for an object that has not announced itself yet are kept and applied when
    /// it does.
    /// </summary>
    public class GameListener
    {
        private Dictionary<int, ISceneObject> m_objects = new Dictionary<int, ISceneObject>();
        private Dictionary<int, Dictionary<string, object>> m_pending = new Dictionary<int, Dictionary<string, object>>();

        public void OnSceneObjectAdded(ISceneObject obj)
        {
            m_objects[obj.Id] = obj;
            Dictionary<string, object> pending;
            if (m_pending.TryGetValue(obj.Id, out pending))
            {
                m_pending.Remove(obj.Id);
                foreach (KeyValuePair<string, object> pair in pending)
                {
                    obj.SetProperty(pair.Key, pair.Value);
                }
            }
        }

        private ISceneObject Find(int iId)
        {
            ISceneObject obj;
            m_objects.TryGetValue(iId, out obj);
            return obj;
        }

        internal void OnPropertyChanged(int iId, string strName, object value)
        {
            ISceneObject obj = Find(iId);
            if (obj != null)
            {
                obj.SetProperty(strName, value);
                return;
            }
            if (!m_pending.ContainsKey(iId)) m_pending[iId] = new Dictionary<string, object>();
            m_pending[iId][strName] = value;
        }

        /// <summary>
        /// An event for an object that is not there is dropped.
        /// </summary>
        internal void OnEvent(int iId, int iEventId, Hashtable param)
        {
            ISceneObject obj = Find(iId);
            if (obj != null) obj.HandleEvent(iEventId, param);
        }
    }
}
