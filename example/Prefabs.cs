// The engine's part for the Factory's prefab lists: a tank per vehicle, a weapon per weapon and an
// interactor view per interactor of the static data, each indexed by its id. Built once, kept aside.
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Weapon;
using LevelObjects;
using UnityEngine;

namespace Example
{
    static class Prefabs
    {
        internal static TankView[] s_tanks;
        internal static WeaponController[] s_weapons;
        internal static InteractorView[] s_interactors;

        /// <summary>
        /// Everything but the local tank's model (layer 15, see Player.ChangeView) and the layer Utils.Raycast ignores.
        /// </summary>
        internal static readonly LayerMask s_mask = ~(1 << 15 | 1 << Utils.Raycast.IgnoredLayerId);

        internal static void Build()
        {
            if (s_tanks != null && s_tanks[s_tanks.Length - 1] != null)
            {
                return;
            }
            StaticData.Data db = StaticDb.Instance;
            s_tanks = new TankView[db.vehicle.Keys.Max() + 1];
            foreach (var kv in db.vehicle)
            {
                s_tanks[kv.Key] = Tank(kv.Key, kv.Value.name.Value);
            }
            s_weapons = new WeaponController[db.weapon.Keys.Max() + 1];
            foreach (var kv in db.weapon)
            {
                s_weapons[kv.Key] = Weapon(kv.Key, kv.Value);
            }
            s_interactors = new InteractorView[db.interactor.Keys.Max() + 1];
            foreach (var kv in db.interactor)
            {
                GameObject go = Scenes.Prefab("Interactor" + kv.Key + " " + kv.Value.name.Value, false);
                InteractorView view = kv.Value.name.Value == "shield" ? go.AddComponent<ShieldInteractorView>() : go.AddComponent<InteractorView>();
                view.m_effect = Effect(kv.Value.name.Value + " effect");
                s_interactors[kv.Key] = view;
            }
        }

        /// <summary>
        /// Body and turret with a mount per slot type, a box collider, exhaust particles and the two death effects.
        /// </summary>
        static TankView Tank(int iId, string strName)
        {
            GameObject go = Scenes.Prefab("Tank" + iId + " " + strName, false);
            var box = go.AddComponent<BoxCollider>();
            box.center = new Vector3(0, 1, 0);
            box.size = new Vector3(3, 2, 4);
            var view = go.AddComponent<TankView>();
            view.m_bodyRenderer = Scenes.Obj("Body", go.transform, true).AddComponent<MeshRenderer>();
            view.m_cannon = Scenes.Obj("Cannon", go.transform, true).transform;
            view.m_cannon.localPosition = new Vector3(0, 1.5f, 0);
            // The turret's barrels point along its -right (Player.CANNON_ROTATION): at rest they face the hull's forward.
            view.m_cannon.localRotation = Quaternion.Euler(0, 90, 0);
            view.m_cannon.gameObject.AddComponent<MeshRenderer>();
            var slots = new List<WeaponSlot>();
            foreach (ESlotType e in Enum.GetValues(typeof(ESlotType)))
            {
                var slot = Scenes.Obj("Slot " + e, view.m_cannon, true).AddComponent<WeaponSlot>();
                slot.m_type = e;
                slot.transform.localPosition = new Vector3(-0.5f, (int)e / 2 * 0.8f, (int)e % 2 == 0 ? -1 : 1);
                slot.transform.localRotation = Quaternion.Euler(0, -90, 0);
                slots.Add(slot);
            }
            view.m_weaponSlots = slots.ToArray();
            view.m_particles = new[] { Scenes.Obj("Exhaust", go.transform, true).AddComponent<ParticleSystem>() };
            view.m_deathEffect = Effect("Wreck");
            view.m_deathBerningEffect = Effect("Burning");
            return view;
        }

        /// <summary>
        /// The controller with its model (spawn point 3 units ahead, out of the tank's box) and fire effect:
        /// a beam line for ray weapons, a muzzle flash for the others; a wind-up weapon spins its barrel.
        /// </summary>
        static WeaponController Weapon(int iId, StaticData.weapon rec)
        {
            bool bRay = StaticDb.Instance.bullet[rec.bullet_id.Value].bullet_type_id.Value == (int)MMO.DbProxy.StaticData.EBulletType.RAY;
            GameObject viewGo = Scenes.Prefab("WeaponView" + iId, false);
            viewGo.AddComponent<MeshRenderer>();
            var view = viewGo.AddComponent<WeaponView>();
            view.m_bulletSpawnPoint = Scenes.Obj("SpawnPoint", viewGo.transform, true).transform;
            view.m_bulletSpawnPoint.localPosition = new Vector3(0, 0, 3);
            view.m_animationElement = Scenes.Obj("Barrel", viewGo.transform, true).transform;
            view.m_animationElement.gameObject.AddComponent<MeshRenderer>();
            bool bSpin = rec.shoot_delay.Value > 0 && !bRay;
            view.m_animType = bSpin ? EWeaponAnimationType.ROTATE : EWeaponAnimationType.MOVE_BACK;
            view.m_animationPower = -0.2f;
            view.m_animationTime = bSpin ? 720f : 0.1f;

            GameObject fxGo = Scenes.Prefab("FireEffect" + iId, false);
            var fx = fxGo.AddComponent<WeaponViewEffect>();
            fx.m_particles = new[] { Scenes.Obj("Flash", fxGo.transform, true).AddComponent<ParticleSystem>() };
            fx.m_bullets = new ParticleSystem[0];
            fx.m_lines = bRay ? new[] { Scenes.Obj("Beam", fxGo.transform, true).AddComponent<LineRenderer>() } : new LineRenderer[0];
            fx.m_sound = Scenes.Obj("Sound", fxGo.transform, true).AddComponent<AudioSource>().gameObject.AddComponent<Utils.SoundLooper>();
            fx.m_sound.m_randomClips = new[] { (AudioClip)Scenes.Asset(typeof(AudioClip), rec.name.Value) };

            GameObject go = Scenes.Prefab("Weapon" + iId + " " + rec.name.Value, false);
            var weapon = go.AddComponent<WeaponController>();
            weapon.m_viewPref = view;
            weapon.m_fireEffect = fx;
            weapon.m_shootType = bRay ? EWeaponShootType.RAY : EWeaponShootType.BULLET;
            weapon.m_icon = (Sprite)Scenes.Asset(typeof(Sprite), rec.name.Value);
            weapon.m_mask = s_mask;
            if (rec.shoot_delay.Value > 0)
            {
                weapon.m_shootDelayEffectPref = Scenes.Prefab("WindUp" + iId, false).AddComponent<ParticleSystem>();
            }
            // The Rocket Pod locks on tanks (Default layer; the local one's is 15) within half its 60-unit reach.
            if (iId == 4)
            {
                weapon.m_targetingPref = Scenes.Prefab("Targeting" + iId, false).AddComponent<TargeringModule>();
                weapon.m_targetingPref.m_range = 30;
                weapon.m_targetingPref.m_targetsMask = 1;
            }
            return weapon;
        }

        /// <summary>
        /// An effect prefab: particles that play where it is put.
        /// </summary>
        internal static Transform Effect(string strName)
        {
            GameObject go = Scenes.Prefab(strName, false);
            go.AddComponent<ParticleSystem>();
            return go.transform;
        }
    }
}
