/*
 * One entry of the weapon picker list: it shows a weapon's icon and name and remembers its
 * database id and its position in the owner's list. Clicking it asks the owner to scroll to that
 * position.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI.MechSetup
{
    public class WeaponsListItem : MonoBehaviour
    {
        public Image m_icon;
        public Text m_text;
        private SelectSlotWeapon m_owner;
        private int m_index;

        public int WeaponDbId { get; set; }

        public void Init(SelectSlotWeapon owner, int weaponId, int index, Sprite icon, string text)
        {
            this.m_owner = owner;
            this.WeaponDbId = weaponId;
            this.m_icon.sprite = icon;
            this.m_text.text = text;
            this.m_index = index;
        }

        public void OnClick()
        {
            m_owner.OnClickVehicleList(m_index);
        }
        

        void Update()
        {
        }
    }
}
