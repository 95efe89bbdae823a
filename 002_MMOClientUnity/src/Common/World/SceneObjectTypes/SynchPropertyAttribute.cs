using System;

namespace MMO.Common.World.SceneObjectTypes
{
    /// <summary>
    /// Marks a public field of a scene object that ToSerialize writes out for sync.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class SynchPropertyAttribute : Attribute
    {
    }
}
