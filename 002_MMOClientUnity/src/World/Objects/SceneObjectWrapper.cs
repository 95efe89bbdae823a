/*
 * Adapts a Unity GameObject to the ISceneObject interface. The id comes from a UniqueId component
 * on the same object, and the transform and active flags supply position, rotation, parent and
 * enabled state. Unity lifecycle callbacks are forwarded to virtual hooks that subclasses
 * override. Start also announces the object to the game listener after the subclass's OnStart.
 * Subclasses declare public fields, and the reflection-based SetProperty and GetProperty read or
 * write those fields by name. ToSerialize snapshots the fields marked SynchPropertyAttribute,
 * together with the transform and sibling ids.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using MMO.Common.Mathv;
using UnityEngine;
using MMO.Common.World;
using MMO.Common.World.SceneObjectTypes;

namespace MMO.Client.Unity.World.Objects
{
    public abstract class SceneObjectWrapper : MonoBehaviour, ISceneObject
    {
        /// <summary>
        /// This reserved name goes to the Enabled property instead of a field lookup.
        /// </summary>
        private const string Prop_Enabled = "$enabled";
        [HideInInspector]
        private int m_id = -1;


        #region ISceneObject
        /// <summary>
        /// The runtime class name, so a StaticCannon reports "StaticCannon" and not the base name.
        /// </summary>
        public string Type { get { return this.GetType().Name; } }
        /// <summary>
        /// if Id < 0, can't refer from scripts, reference in other game object <br/>
        /// if Id >= 0, can refer to from each other scripts
        /// </summary>
        public int Id 
        { 
            get 
            {
                if (m_id == -1)
                {
                    // Needs a UniqueId component on the same GameObject. Without one, reading .id
                    // throws.
                    m_id = GetComponent<UniqueId>().id;
                }
                return m_id;
            }
        }
        public Vec3 Pos { get { return new Vec3(transform.position.x, transform.position.y, transform.position.z); } }
        /// <summary>
        /// Unity reports these euler angles in degrees, each in the range 0 to 360.
        /// </summary>
        public Vec3 RotEuler { get { return new Vec3(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, transform.rotation.eulerAngles.z); } }
        /// <summary>
        /// Checks only the immediate parent transform. No wrapper further up the hierarchy is
        /// searched.
        /// </summary>
        public ISceneObject Parent { get { if (transform.parent == null) return null; return transform.parent.GetComponent<SceneObjectWrapper>(); } }
        public bool Updatable { get { return !gameObject.isStatic; } }
        public bool Enabled 
        { 
            // The getter is false whenever any ancestor is inactive, while the setter below works
            // on the object's own activeSelf flag.
            get { return gameObject.activeInHierarchy; }
            set 
            {
                if (gameObject == null) return;
                // Compares against the object's own flag, so disabling under an inactive parent
                // still takes effect when the parent comes back.
                if (gameObject.activeSelf == value) return;
                gameObject.SetActive(value);
                // The hook runs only when the object's own flag actually flips.
                OnEnabledChanged();
            }
        }
        public bool InReplication { get; set; }

        public void Start()
        {
            // The replication flag is reset and subclass setup runs before the listener sees the
            // object.
            InReplication = false;
            OnStart();
            NetGame.Instance.GameListener.OnSceneObjectAdded(this);
        }
        /// <summary>
        /// call when game object enable in hierarchy <br/>
        /// setting with following: <br/>
        /// (1) this.gameObject.SetActive(false),  = wont call <br/>
        /// (2) this.transform.parent.gameObject.SetActive(false) => will call <br/>
        /// </summary>
        public void OnEnable()
        {
            OnObjEnable();
        }
        /// <summary>
        /// call when game object disable in hierarchy <br/>
        /// setting with following: <br/>
        /// (1) this.gameObject.SetActive(false) => will call <br/>
        /// (2) this.transform.parent.gameObject.SetActive(false) => will call <br/>
        /// </summary>
        public void OnDisable()
        {
            OnObjDisable();
        }
        public void OnUpdate()
        { 
        }
        public virtual void OnObjEnable()
        { 
        }
        public virtual void OnObjDisable()
        { 
        }
        public virtual void OnStart()
        { 
        }
        public virtual void OnSpawnLocalPlayer(Items.MyItem avatar)
        { 
        }
        public virtual void Init(Hashtable properties)
        {
        }
        public virtual void HandleEvent(int iEventId, Hashtable param)
        {
        }
        /// <summary>
        /// check property, most it is field
        /// </summary>
        public bool IsHaveProperty(string strName)
        {
            // Type.GetField finds only public fields, so private fields and properties report
            // false.
            return GetType().GetField(strName) != null;
        }
        /// <summary>
        /// Set property, most it is field
        /// </summary>
        public bool SetProperty(string strName, object val)
        {
            if(strName == Prop_Enabled)
            {
                // The value must be a bool. A null or non-bool makes .Value throw. The
                // field-change hooks are not called on this path; only OnEnabledChanged runs,
                // through the setter.
                this.Enabled = (val as bool?).Value;
                return true;
            }

            FieldInfo fieldInfo = GetType().GetField(strName);
            if (fieldInfo == null) return false;
            // Throws if val cannot be assigned to the field's type, for example a double for a
            // float field. The value-carrying hook runs before the name-only hook.
            fieldInfo.SetValue(this, val);
            OnPropertyChangedWhithValue(strName, val);
            OnPropertyChanged(strName);
            return true;
        }
        protected virtual void OnPropertyChangedWhithValue(string strName, object val) { }
        protected virtual void OnPropertyChanged(string strName) { }
        /// <summary>
        /// Get property, most it is field
        /// </summary>
        public object GetProperty(string strName)
        {
            // An unknown name and a field holding null both return null. "$enabled" is not handled
            // here.
            FieldInfo fieldInfo = GetType().GetField(strName);
            if (fieldInfo == null) return null;
            return fieldInfo.GetValue(this);
        }
        /// <summary>
        /// Editor only, re-assign id with old id
        /// </summary>
        public void RebuildId()
        {
            if (null != gameObject.GetComponent<UniqueId>())
            {
                // Removes every UniqueId on the object before adding a single fresh one, so Id
                // cannot pick up a stale component.
                foreach (UniqueId com in gameObject.GetComponents<UniqueId>()) DestroyImmediate(com);
            }
            gameObject.AddComponent<UniqueId>().RebuildId();
            // Clearing the cache first makes the Id getter read the rebuilt component instead of
            // returning the old value.
            m_id = -1;
            m_id = Id;
        }
        /// <summary>
        /// From Instance to Serialize
        /// </summary>
        public SceneObjectSerializeWrapper ToSerialize()
        {
            SceneObjectSerializeWrapper wrapper = new SceneObjectSerializeWrapper();

            wrapper.id = Id;
            wrapper.enabled = Enabled;
            // -1 stands for no parent wrapper.
            wrapper.parentId = this.Parent == null ? -1 : this.Parent.Id;
            wrapper.pos = Pos;
            wrapper.rot = RotEuler;
            wrapper.type = Type;
            wrapper.updatable = Updatable;

            wrapper.brothers = new List<int>();
            // GetComponents includes this instance, so it is skipped. The list holds only the
            // other wrappers on the same GameObject.
            SceneObjectWrapper[] arSOW = GetComponents<SceneObjectWrapper>();
            foreach (SceneObjectWrapper sow in arSOW)
            {
                if (sow != this) wrapper.brothers.Add(sow.Id);
            }

            List<SOPropertyWrapper> listSOPW = new List<SOPropertyWrapper>();
            // Only public fields are listed, so a private field marked for synchronization never
            // appears in the snapshot.
            FieldInfo[] fieldInfos = GetType().GetFields();
            foreach (FieldInfo fieldInfo in fieldInfos)
            {
                if (fieldInfo.MemberType == MemberTypes.Field && Attribute.IsDefined(fieldInfo, typeof(SynchPropertyAttribute)))
                {
                    SOPropertyWrapper sopw = new SOPropertyWrapper();
                    sopw.name = fieldInfo.Name;
                    sopw.value = fieldInfo.GetValue(this);
                    // A null field is stored as a SceneObjectId with id -1, so every property
                    // entry carries a value.
                    if (sopw.value == null)
                    {
                        sopw.value = new SceneObjectId() { id = -1 };
                    }
                    if (sopw.value != null)
                    {
                        // References to other wrappers become their Id. For example, a field that
                        // points to the wrapper with Id 7 is saved as SceneObjectId 7, not as the
                        // Unity object.
                        SceneObjectWrapper sow = sopw.value as SceneObjectWrapper;
                        if (sow != null) sopw.value = new SceneObjectId() { id = sow.Id };
                    }
                    listSOPW.Add(sopw);
                }
            }
            wrapper.properties = listSOPW;

            return wrapper;
        }
        /// <summary>
        /// Called only from the Enabled setter, and only after the object's own active flag really
        /// changed.
        /// </summary>
        protected virtual void OnEnabledChanged() 
        { 
        }
        #endregion
    }

}
