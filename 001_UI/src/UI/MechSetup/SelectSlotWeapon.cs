/*
 * Runs a horizontal, snapping weapon picker for one weapon slot. BeginChangeSlot fills the scroll
 * content with an item for each visible weapon whose alt flag matches the slot and scrolls to the
 * slot's current weapon. Update then maps the scroll position to the nearest item. Whenever that
 * choice changes, it equips the weapon on the slot and shows its stats in m_infoView, and it eases
 * the list onto the item while the mouse button is up.
 */
using System;
using System.Collections.Generic;
using Core.Weapon;
using LevelObjects;
using UnityEngine;
using UnityEngine.UI;

namespace UI.MechSetup
{
    public class SelectSlotWeapon : MonoBehaviour
    {
        public ScrollRect m_list;
        public Transform m_content;
        public WeaponsListItem m_itemPref;
        public WeaponInfo m_infoView;

        private WeaponSlot m_currSlot;
        private List<WeaponsListItem> m_arItems = new List<WeaponsListItem>();
        private WeaponsListItem m_currentSelected;

        public void BeginChangeSlot(WeaponSlot slot)
        {
            m_currSlot = slot;
            ClearItems();

            int targetChild = 0;
            
            // Factory weapon prefabs and static weapon rows share an index, so i picks both.
            for(int i=0; i<Factory.Instance.m_weapons.Length; i++)
            {
                WeaponController wp = Factory.Instance.m_weapons[i];
                if (!wp)
                {
                    continue;
                }
              
               StaticData.weapon record = StaticDb.Instance.weapon[i];
               if (record.show_in_game.Value == 0)
               {
                   continue;
               }

               bool isAlt = record.is_alt.Value;

               if (isAlt && slot.m_isAlt || !isAlt && !slot.m_isAlt)
               {
                   WeaponsListItem item = Instantiate(m_itemPref);
                   item.Init(this, record.id.Value, m_arItems.Count, wp.m_icon, record.name.Value);
                   item.transform.SetParent(m_content, false);
                   // Content width grows by each item's width so the scroll range covers all
                   // items.
                   float width = item.GetComponent<RectTransform>().rect.width;
                   RectTransform tf = m_content.GetComponent<RectTransform>(); 
                   tf.sizeDelta = new Vector2(tf.sizeDelta.x + width, tf.sizeDelta.y);
                
                   m_arItems.Add(item);

                   if (slot.WeaponDbId == record.id.Value)
                   {
                       targetChild = m_arItems.Count - 1;
                   }
               }
            }
            
            // An item's normalized position is its sibling index over the last index; the third of
            // five children sits at 2 / 4 = 0.5.
            m_list.horizontalNormalizedPosition = (float)m_arItems[targetChild].transform.GetSiblingIndex() / (m_content.childCount - 1);
            
            
        }

        public void OnClickVehicleList(int index)
        {
            m_list.horizontalNormalizedPosition = (float)index / (m_content.childCount - 1);
        }
        
        public void OnPressClose()
        {
            gameObject.SetActive(false);
        }

        private void ClearItems()
        {
            foreach (var item in m_arItems)
            {
                // Detached before Destroy so childCount drops right away rather than at the end of
                // the frame.
                item.transform.SetParent(null, false);
                Destroy(item.gameObject);
            }
            m_arItems.Clear();
            RectTransform tf = m_content.GetComponent<RectTransform>(); 
            tf.sizeDelta = new Vector2(0, tf.sizeDelta.y);
            
        }

        void Start()
        {
        }

        void Update()
        {
            
            // Rounds to the nearest item: with 5 children, position 0.6 gives 0.6 * 4 + 0.5 = 2.9,
            // so item 2; the result is then clamped into the list.
            int index =  (int)(m_list.horizontalNormalizedPosition * (m_content.childCount - 1) + 0.5f);

            if (index >= m_arItems.Count)
            {
                index = m_arItems.Count - 1;
            }

            if (index < 0)
            {
                index = 0;
            }
            
            if (m_currentSelected != m_arItems[index])
            {
                m_currentSelected = m_arItems[index];
                m_currSlot.SetWeapon(m_currentSelected.WeaponDbId);
                m_infoView.UpdateData(m_currentSelected.WeaponDbId);
            }

            if (!Input.GetMouseButton(0))
            {
                // Moves 10% of the remaining distance each frame toward the selected item, so a
                // released drag settles on it.
                m_list.horizontalNormalizedPosition = Mathf.Lerp(m_list.horizontalNormalizedPosition, (float)m_currentSelected.transform.GetSiblingIndex() / (m_content.childCount - 1), 0.1f);    
            }
            
        }
    }
}
