using System.Collections;
using System.Collections.Generic;
using MMO.Common.Mathv;

namespace MMO.Common.World
{
    /// <summary>
    /// A level object that client and server both know by its id; the server changes its
    /// properties by name and sends it events.
    /// </summary>
    public interface ISceneObject
    {
        int Id { get; }
        bool SetProperty(string strName, object val);
        void HandleEvent(int iEventId, Hashtable param);
    }

    /// <summary>
    /// A scene object written out for sync: parentId -1 means no parent.
    /// </summary>
    public class SceneObjectSerializeWrapper
    {
        public int id;
        public bool enabled;
        public int parentId;
        public Vec3 pos;
        public Vec3 rot;
        public string type;
        public bool updatable;
        /// <summary>Ids of the other scene objects on the same game object.</summary>
        public List<int> brothers;
        public List<SOPropertyWrapper> properties;
    }

    /// <summary>
    /// One synced field: a plain value, or a SceneObjectId for a reference to a scene object.
    /// </summary>
    public class SOPropertyWrapper
    {
        public string name;
        public object value;
    }

    /// <summary>
    /// A reference to a scene object by its id; -1 is no object.
    /// </summary>
    public class SceneObjectId
    {
        public int id;
    }
}
