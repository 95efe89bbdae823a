/*
 * Subclasses InteractorView without adding any members.
 */
using UnityEngine;

namespace LevelObjects
{
    public class ShieldInteractorView : InteractorView
    {
        
    }
}
