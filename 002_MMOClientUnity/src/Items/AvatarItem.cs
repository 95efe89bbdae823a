using System;
using MMO.Client.Unity.Weapon;
using MMO.Common;
using MMO.Common.NetData;
using MMO.Common.Operations;

namespace MMO.Client.Unity.Items
{
    /// <summary>
    /// An item with weapons: Weapons[slot] is built from the "weapon.&lt;slot&gt;" property (a
    /// weapon id; none when missing or negative) and built anew on each respawn, so the ammo is
    /// full.
    /// </summary>
    public class AvatarItem : MMO.Client.Unity.Item
    {
        /// <summary>
        /// Weapons was rebuilt after the server changed a slot.
        /// </summary>
        public Action onChangeWeapon;

        public BaseWeapon[] Weapons { get; private set; }

        public AvatarItem(NetGame game, Sv2Cl_ItemData data) : base(game, data)
        {
            BuildWeapons();
        }

        /// <summary>
        /// The server's state for the weapon in iSlot: its reload and its end.
        /// </summary>
        internal void ChangeWeaponState(int iSlot, EWeaponState eState)
        {
            if (iSlot >= 0 && iSlot < Weapons.Length && Weapons[iSlot] != null)
            {
                Weapons[iSlot].ChangeState(eState);
            }
        }

        protected override void OnPropertyChanged(string strName)
        {
            if (strName.StartsWith(ItemPropertiesName.Weapon))
            {
                BuildWeapons();
                if (onChangeWeapon != null) onChangeWeapon();
            }
        }

        protected override void OnStateChanged()
        {
            if (State == EItemStates.Active) BuildWeapons();
        }

        private void BuildWeapons()
        {
            int iCount = 0;
            foreach (string strName in Property.Keys)
            {
                if (strName.StartsWith(ItemPropertiesName.Weapon))
                {
                    iCount = Math.Max(iCount, int.Parse(strName.Substring(ItemPropertiesName.Weapon.Length)) + 1);
                }
            }
            BaseWeapon[] arWeapons = new BaseWeapon[iCount];
            for (int i = 0; i < iCount; i++)
            {
                int iWeaponId = GetInt(ItemPropertiesName.Weapon + i, -1);
                if (iWeaponId >= 0) arWeapons[i] = new BaseWeapon(iWeaponId, this);
            }
            Weapons = arWeapons;
        }
    }
}
