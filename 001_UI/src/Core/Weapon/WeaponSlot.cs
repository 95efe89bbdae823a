/*
 * Marks a weapon mount and exposes its slot type for weapon requests.
 */
using System;
using UnityEngine;

namespace Core.Weapon
{
    public class WeaponSlot : MonoBehaviour
    {
        public ESlotType Type
        {
            get
            {
                return m_type;
            }
        }

        public ESlotType m_type;
    }
}
