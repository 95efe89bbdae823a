/*
 * Scene object with no logic of its own. Its public fields, all marked SynchPropertyAttribute, are
 * serialized by ToSerialize and can be set by name through SetProperty.
 */
using MMO.Common.World.SceneObjectTypes;
using UnityEngine;

namespace MMO.Client.Unity.World.Objects
{
    public class StaticCannon : SceneObjectWrapper
    {
        [SynchPropertyAttribute]
        public int teamId;
        [SynchPropertyAttribute]
        public float radius;
        [SynchPropertyAttribute]
        public int weaponId;
        [SynchPropertyAttribute]
        public int vehicleId;
        [SynchPropertyAttribute]
        public float bulletSpawnOffsetX;
        [SynchPropertyAttribute]
        public float bulletSpawnOffsetY;
    }
}
