// Stand-in for the game server: the world's rules (spawn, attacks and ammo, damage, death and respawn, the bot, visibility, domination, game end).
using System.Collections.Generic;
using System.Linq;
using MMO.Client.Unity;
using MMO.Client.Unity.World.Rules;
using MMO.Common;
using MMO.Common.Mathv;
using MMO.Common.NetData;
using MMO.Common.Operations;
using MMO.Common.World.Rules;
using MMO.DbProxy.StaticData;
using UnityEngine;
using Ops = MMO.Common.Operations;

namespace Server.Game
{
    public partial class GameServer
    {
        private float m_fVisibilityTime;
        private float m_fScoreTime;
        private int[] m_arScore = new int[3];

        /// <summary>
        /// A new game: the bot, the scene objects' and the rules' first values, the clock.
        /// </summary>
        private void StartGame()
        {
            m_items.Clear();
            m_bStarted = true;
            m_bEnded = false;
            m_fStartTime = Time.time;
            m_arScore = new int[3];
            m_sceneProps.Clear();
            foreach (KeyValuePair<int, Dictionary<string, object>> obj in SceneObjects)
            {
                m_sceneProps[obj.Key] = new Dictionary<string, object>(obj.Value);
            }
            foreach (DominationPointSettings point in DominationPoints)
            {
                m_sceneProps[point.m_id] = new Dictionary<string, object>() { { "teamId", 0 }, { "captureTeam", 0 }, { "captureProgress", 0.0f } };
            }
            m_rules.Clear();
            m_rules[RulesImpl.SpawnDelay] = SpawnDelay;
            if (DominationPoints.Count > 0)
            {
                m_rules[Domination.ScoreTeam1] = 0;
                m_rules[Domination.ScoreTeam2] = 0;
                m_rules[Domination.MaxScore] = MaxScore;
            }
            // Deactivated since long ago, so it spawns on the first update.
            ServerItem bot = NewItem(2, "Bot");
            bot.m_bAi = true;
        }

        private ServerItem NewItem(int iTeam, string strName)
        {
            ServerItem item = new ServerItem() { m_id = ++m_iLastId, m_vehicleId = DefaultVehicle };
            item.m_props[ItemPropertiesName.Name] = strName;
            item.m_props["team"] = iTeam;
            SetVehicle(item, DefaultVehicle, new Vec4(1, 1, 1, 1), new Vec4(1, 1, 1, 1), false);
            item.m_slots[0].m_weaponId = DefaultWeapon;
            item.m_props[ItemPropertiesName.Weapon + 0] = DefaultWeapon;
            item.m_pos = NextSpawnPoint(iTeam);
            m_items.Add(item.m_id, item);
            return item;
        }

        private void SetVehicle(ServerItem item, int iVehicleId, Vec4 c0, Vec4 c1, bool bSend)
        {
            StaticData.vehicle vehicle = StaticDb.Instance.vehicle[iVehicleId];
            SetProp(item, "vehicleId", iVehicleId, bSend);
            SetProp(item, "c0", c0, bSend);
            SetProp(item, "c1", c1, bSend);
            SetProp(item, "hp.max", vehicle.hardness.Value, bSend);
            SetProp(item, "hp", vehicle.hardness.Value, bSend);
            // The client's own mapping of the vehicle speed (0..100) onto 1..8 units per second.
            SetProp(item, "move_speed", (int)(1.0f + 7.0f * vehicle.speed.Value / 100.0f), bSend);
            SetProp(item, "attack_speed", vehicle.attackspeed.Value, bSend);
            SetProp(item, "damage_mult", 100, bSend);
        }

        private Vector3 NextSpawnPoint(int iTeam)
        {
            List<Vector3> points = iTeam == 1 ? SpawnPointsTeam1 : SpawnPointsTeam2;
            return points[m_iSpawnIndex++ % points.Count];
        }

        /// <summary>
        /// Full hp and ammo at the team's next spawn point, Active, under a shield for the
        /// shield interactor's time.
        /// </summary>
        private void Spawn(ServerItem item)
        {
            item.m_pos = NextSpawnPoint(item.Team);
            item.m_vHome = item.m_pos;
            item.m_vWaypoint = item.m_pos;
            item.m_fRot = item.Team == 1 ? 90.0f : 270.0f;
            foreach (ServerSlot slot in item.m_slots)
            {
                slot.m_bReloading = false;
                slot.m_iRayShots = 0;
                slot.m_bullets = slot.m_weaponId >= 0 ? StaticDb.Instance.weapon[slot.m_weaponId].bullets_count.Value : 0;
            }
            SetProp(item, "hp", item.m_props["hp.max"], true);
            foreach (Connection c in m_connections)
            {
                c.m_hidden.Remove(item.m_id);
            }
            SetState(item, EItemStates.Active);
            item.m_iShieldId = ++m_iLastId;
            item.m_fShieldEnd = Time.time + StaticDb.Instance.interactor[(int)EInteractorTypes.SHIELD].max_time.Value;
            SendAll(EGameEventCode.Interactor, new Sv2Cl_Interactor() { m_itemId = item.m_id, m_bAdded = true, m_interactorId = (int)EInteractorTypes.SHIELD, m_instanceId = item.m_iShieldId }, null);
        }

        /// <summary>
        /// One shot of the weapon in iSlot: refused while reloading, within the cooldown (scaled
        /// by the item's attack speed) or with the wrong weapon. The last bullet starts the
        /// reload, which the owner hears of as RELOAD and, after the reload time, READY.
        /// </summary>
        private bool Attack(ServerItem shooter, int iSlot, int iWeaponId, Vector3 vFrom, Vector3 vDir, int iTargetId, Ops.TryAttack.Response response)
        {
            if (m_bEnded || shooter.m_state != EItemStates.Active || iSlot < 0 || iSlot >= shooter.m_slots.Length) return false;
            ServerSlot slot = shooter.m_slots[iSlot];
            if (slot.m_weaponId != iWeaponId || iWeaponId < 0) return false;
            StaticData.weapon weapon = StaticDb.Instance.weapon[iWeaponId];
            response.m_bulletsCount = slot.m_bullets;
            if (slot.m_bReloading || Time.time - slot.m_fLastAttack < weapon.cooldown.Value * shooter.AttackSpeed / 1000.0f - 0.001f) return false;
            slot.m_fLastAttack = Time.time;
            response.m_bulletsCount = --slot.m_bullets;
            StaticData.bullet bullet = StaticDb.Instance.bullet[weapon.bullet_id.Value];
            SendAll(EGameEventCode.BulletCast, new Sv2Cl_BulletCast() { m_itemId = shooter.m_id, m_slotId = iSlot, m_weaponId = iWeaponId, m_bulletId = bullet.id.Value, m_from = NetGame.ToVec3(vFrom), m_dir = NetGame.ToVec3(vDir) }, null);
            if (bullet.bullet_type_id.Value == (int)EBulletType.RAY)
            {
                slot.m_iRayShots++;
            }
            else
            {
                Shoot(shooter, bullet, vFrom, vDir, iTargetId);
            }
            if (slot.m_bullets <= 0)
            {
                slot.m_bReloading = true;
                slot.m_fReloadEnd = Time.time + weapon.reload_time.Value;
                SendOwner(shooter, EGameEventCode.WeaponState, new Sv2Cl_WeaponState() { m_itemId = shooter.m_id, m_slotId = iSlot, m_state = EWeaponState.RELOAD });
            }
            return true;
        }

        /// <summary>
        /// The bullet hits the target the client picked when it is in range, else the nearest
        /// enemy within HitRadius of its line on the ground plane, up to its range.
        /// </summary>
        private void Shoot(ServerItem shooter, StaticData.bullet bullet, Vector3 vFrom, Vector3 vDir, int iTargetId)
        {
            float fRange = bullet.speed.Value * bullet.life_time.Value;
            ServerItem hit;
            if (iTargetId >= 0 && m_items.TryGetValue(iTargetId, out hit) && IsEnemy(shooter, hit) && Vector3.Distance(vFrom, hit.m_pos) <= fRange)
            {
                Explode(shooter, bullet, hit.m_pos, hit);
                return;
            }
            hit = null;
            Vector3 vFlat = new Vector3(vDir.x, 0, vDir.z).normalized;
            foreach (ServerItem item in m_items.Values)
            {
                Vector3 vTo = item.m_pos - vFrom;
                vTo.y = 0;
                float fAlong = Vector3.Dot(vTo, vFlat);
                if (!IsEnemy(shooter, item) || fAlong < 0 || fAlong > fRange || (vTo - vFlat * fAlong).magnitude > HitRadius) continue;
                fRange = fAlong;
                hit = item;
            }
            if (hit != null) Explode(shooter, bullet, hit.m_pos, hit);
        }

        /// <summary>
        /// The bullet's power, scaled by the shooter's damage_mult (percent), on the item hit and
        /// every enemy within the bullet's explosion radius.
        /// </summary>
        private void Explode(ServerItem shooter, StaticData.bullet bullet, Vector3 vPos, ServerItem hit)
        {
            int iDamage = (int)(bullet.power.Value * shooter.DamageMult / 100.0f);
            foreach (ServerItem item in m_items.Values.ToArray())
            {
                if (IsEnemy(shooter, item) && (item == hit || Vector3.Distance(item.m_pos, vPos) <= bullet.explosion_radius.Value))
                {
                    Damage(item, iDamage, shooter);
                }
            }
        }

        private void Damage(ServerItem item, int iDamage, ServerItem attacker)
        {
            int iHp = Mathf.Max(0, item.Hp - iDamage);
            SetProp(item, "hp", iHp, true);
            if (iHp > 0) return;
            item.m_fDeathTime = Time.time;
            item.m_deads++;
            attacker.m_kills++;
            attacker.m_xp += 10;
            attacker.m_golds += 5;
            SetState(item, EItemStates.Dead);
            int iKills = m_items.Values.Where(x => x.Team == attacker.Team).Sum(x => x.m_kills);
            if (iKills >= KillLimit) EndGame(attacker.Team);
        }

        private static bool IsEnemy(ServerItem shooter, ServerItem item)
        {
            return item != shooter && item.m_state == EItemStates.Active && item.Team != shooter.Team;
        }

        /// <summary>
        /// Runs the world up to Time.time; the peers of every player call it, so a second call in
        /// one frame finds no time passed.
        /// </summary>
        public void Update()
        {
            float fDt = Time.time - m_fLastUpdate;
            if (fDt <= 0) return;
            m_fLastUpdate = Time.time;
            if (!m_bStarted || m_bEnded) return;
            foreach (ServerItem item in m_items.Values.ToArray())
            {
                for (int i = 0; i < item.m_slots.Length; i++)
                {
                    ServerSlot slot = item.m_slots[i];
                    if (!slot.m_bReloading || Time.time < slot.m_fReloadEnd) continue;
                    slot.m_bReloading = false;
                    slot.m_bullets = StaticDb.Instance.weapon[slot.m_weaponId].bullets_count.Value;
                    SendOwner(item, EGameEventCode.WeaponState, new Sv2Cl_WeaponState() { m_itemId = item.m_id, m_slotId = i, m_state = EWeaponState.READY });
                }
                if (item.m_iShieldId >= 0 && Time.time >= item.m_fShieldEnd)
                {
                    SendAll(EGameEventCode.Interactor, new Sv2Cl_Interactor() { m_itemId = item.m_id, m_bAdded = false, m_instanceId = item.m_iShieldId }, null);
                    item.m_iShieldId = -1;
                }
                if (item.m_state == EItemStates.Dead && Time.time >= item.m_fDeathTime + DeadTime) SetState(item, EItemStates.Deactivated);
                if (item.m_bAi && item.m_state == EItemStates.Deactivated && Time.time >= item.m_fDeathTime + SpawnDelay) Spawn(item);
                if (item.m_bAi && item.m_state == EItemStates.Active) MoveBot(item, fDt);
            }
            UpdateVisibility();
            if (DominationPoints.Count > 0) UpdateDomination(fDt);
            if (!m_bEnded && Time.time - m_fStartTime >= GameTime)
            {
                int[] arKills = new int[3];
                foreach (ServerItem item in m_items.Values) arKills[item.Team] += item.m_kills;
                int[] arScore = DominationPoints.Count > 0 ? m_arScore : arKills;
                EndGame(arScore[1] > arScore[2] ? 1 : arScore[2] > arScore[1] ? 2 : 0);
            }
        }

        /// <summary>
        /// The bot drives between random points around its spawn point, reporting its move every
        /// quarter second and looking at the nearest enemy.
        /// </summary>
        private void MoveBot(ServerItem bot, float fDt)
        {
            Vector3 vTo = bot.m_vWaypoint - bot.m_pos;
            vTo.y = 0;
            if (vTo.magnitude < 1.0f)
            {
                bot.m_vWaypoint = bot.m_vHome + new Vector3((float)(m_random.NextDouble() * 2 - 1) * BotRange, 0, (float)(m_random.NextDouble() * 2 - 1) * BotRange);
                return;
            }
            Vector3 vVel = vTo.normalized * bot.MoveSpeed;
            bot.m_pos += vTo.normalized * Mathf.Min(bot.MoveSpeed * fDt, vTo.magnitude);
            bot.m_fRot = Mathf.Atan2(vTo.x, vTo.z) * Mathf.Rad2Deg;
            if (Time.time < bot.m_fNextBotSend) return;
            bot.m_fNextBotSend = Time.time + 0.25f;
            SendAll(EGameEventCode.ItemMoved, new ItemMoved() { m_itemId = bot.m_id, m_pos = NetGame.ToVec3(bot.m_pos), m_bMove = true, m_fSvVelX = vVel.x, m_fSvVelY = vVel.z }, null);
            ServerItem enemy = m_items.Values.Where(x => IsEnemy(bot, x)).OrderBy(x => Vector3.Distance(x.m_pos, bot.m_pos)).FirstOrDefault();
            // A look point is along the turret's forward, whose barrels point along its -right (as Player sends it).
            if (enemy != null) SendAll(EGameEventCode.ItemLookTo, new Sv2Cl_ItemLookTo() { m_itemId = bot.m_id, m_point = NetGame.ToVec3(bot.m_pos + Quaternion.Euler(0, 90, 0) * (enemy.m_pos - bot.m_pos)) }, null);
        }

        /// <summary>
        /// Twice a second, with a ViewRange: an active enemy beyond it is hidden from an active
        /// player and shown again when it comes back within it.
        /// </summary>
        private void UpdateVisibility()
        {
            if (ViewRange <= 0 || Time.time < m_fVisibilityTime) return;
            m_fVisibilityTime = Time.time + 0.5f;
            foreach (Connection c in m_connections.Where(x => x.m_avatar != null).ToArray())
            {
                foreach (ServerItem item in m_items.Values.Where(x => x.m_state == EItemStates.Active && x != c.m_avatar))
                {
                    bool bHidden = c.m_avatar.m_state == EItemStates.Active && item.Team != c.m_avatar.Team && Vector3.Distance(item.m_pos, c.m_avatar.m_pos) > ViewRange;
                    if (bHidden == c.m_hidden.Contains(item.m_id)) continue;
                    if (bHidden) c.m_hidden.Add(item.m_id);
                    else c.m_hidden.Remove(item.m_id);
                    Send(c, EGameEventCode.ItemVisibility, new Sv2Cl_ItemVisibility() { m_itemId = item.m_id, m_bVisible = !bHidden });
                }
            }
        }

        /// <summary>
        /// A point with active items of one team only on it is captured by that team over
        /// CaptureTime; each owned point gives its team a point a second, and MaxScore wins.
        /// </summary>
        private void UpdateDomination(float fDt)
        {
            foreach (DominationPointSettings point in DominationPoints)
            {
                Dictionary<string, object> props = m_sceneProps[point.m_id];
                int iMask = 0;
                foreach (ServerItem item in m_items.Values)
                {
                    if (item.m_state == EItemStates.Active && Vector3.Distance(item.m_pos, point.m_pos) <= point.m_radius) iMask |= 1 << item.Team;
                }
                int iTeam = iMask == 2 ? 1 : iMask == 4 ? 2 : 0;
                if (iTeam == 0 || iTeam == (int)props["teamId"]) continue;
                float fProgress = (int)props["captureTeam"] == iTeam ? (float)props["captureProgress"] : 0.0f;
                if ((int)props["captureTeam"] != iTeam) SetSceneProp(point.m_id, "captureTeam", iTeam);
                fProgress += fDt / CaptureTime;
                if (fProgress >= 1.0f)
                {
                    // An owned point shows a full bar (DominationPointView.OnChangeTeam).
                    fProgress = 1.0f;
                    SetSceneProp(point.m_id, "teamId", iTeam);
                    SetSceneProp(point.m_id, "captureTeam", 0);
                }
                SetSceneProp(point.m_id, "captureProgress", fProgress);
            }
            m_fScoreTime += fDt;
            for (; m_fScoreTime >= 1.0f && !m_bEnded; m_fScoreTime -= 1.0f)
            {
                foreach (DominationPointSettings point in DominationPoints)
                {
                    int iOwner = (int)m_sceneProps[point.m_id]["teamId"];
                    if (iOwner == 0) continue;
                    SetRule(iOwner == 1 ? Domination.ScoreTeam1 : Domination.ScoreTeam2, ++m_arScore[iOwner]);
                    if (m_arScore[iOwner] >= MaxScore)
                    {
                        EndGame(iOwner);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// The players' results when a game ends (the reception server pays them as rewards).
        /// </summary>
        public event System.Action<List<Sv2Cl_PlayerResult>> GameEnded;

        private void EndGame(int iWinnerTeam)
        {
            m_bEnded = true;
            List<Sv2Cl_PlayerResult> arRows = m_items.Values.Select(x => new Sv2Cl_PlayerResult() { m_avatarId = x.m_id, m_name = x.Name, m_team = x.Team, m_kills = x.m_kills, m_deads = x.m_deads, m_xp = x.m_xp, m_golds = x.m_golds }).ToList();
            SendAll(EGameEventCode.GameEnd, new Sv2Cl_GameEnd() { m_winnerTeam = iWinnerTeam, m_players = arRows }, null);
            if (GameEnded != null) GameEnded(arRows);
        }
    }
}
