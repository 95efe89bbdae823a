using System.Collections.Generic;

namespace MMO.Client.Unity.World.Rules
{
    /// <summary>
    /// The game rules' properties as the server reports them (e.g. the Domination scores).
    /// </summary>
    public class RulesImpl
    {
        public const string SpawnDelay = "spawn_delay";

        private Dictionary<string, object> m_properties = new Dictionary<string, object>();

        /// <summary>
        /// Seconds from a death until the player may spawn again.
        /// </summary>
        public float GetSpawnDelay()
        {
            object value = GetProperty(SpawnDelay);
            return value == null ? 0.0f : (float)value;
        }

        /// <summary>
        /// Null for a property the server has not sent.
        /// </summary>
        public object GetProperty(string strName)
        {
            object value;
            m_properties.TryGetValue(strName, out value);
            return value;
        }

        internal void SetProperty(string strName, object value)
        {
            m_properties[strName] = value;
        }
    }
}
