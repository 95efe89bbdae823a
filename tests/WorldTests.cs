/*
 * Tests a NetGame client against a registered GameServer by stepping the engine clock and calling
 * Service() together, so network exchanges complete only inside Run. The constructor resets the
 * engine host and the server registry before registering a new server, so each test starts from
 * empty shared state. Enter connects and returns the avatar, and Spawn sends a spawn request and
 * returns its result. One test checks weapon cooldown, ammo and reload; the other checks server
 * properties on scene objects and how references serialize by id.
 */
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using MMO.Client.Unity;
using MMO.Client.Unity.Items;
using MMO.Client.Unity.Operations;
using MMO.Client.Unity.World.Objects;
using MMO.Common;
using MMO.Common.Operations;
using MMO.Common.World;
using MMO.Common.World.SceneObjectTypes;
using Server.Game;
using UnityEngine;
using Xunit;

/// <summary>The game connection against the game server stand-in, driven by frames and Service().</summary>
public class WorldTests
{
    private readonly GameServer m_server;
    private readonly NetGame m_game;

    /// <summary>A scene object with a synced reference.</summary>
    public class LinkedObject : SceneObjectWrapper
    {
        [SynchPropertyAttribute]
        public StaticCannon target;
    }

    public WorldTests()
    {
        EngineHost.Reset();
        PhotonServerRegistry.Clear();
        m_server = GameServer.Register();
        m_game = new NetGame();
    }

    /// <summary>
    /// Each fDt step advances the engine and then services the connection, so callbacks can fire
    /// only during these calls; float accumulation makes the step count approximate.
    /// </summary>
    private void Run(float fSeconds, float fDt = 0.1f)
    {
        for (float f = 0; f < fSeconds; f += fDt)
        {
            EngineHost.Step(fDt);
            m_game.Service();
        }
    }

    private EOpRet Spawn()
    {
        // If the callback does not fire within the single Run(0.1f), the result stays TIMEOUT.
        EOpRet ret = EOpRet.TIMEOUT;
        Cl2Sv_TrySpawn.SendRequest(m_game, (h, r) => ret = r);
        Run(0.1f);
        return ret;
    }

    private MyItem Enter()
    {
        // Stays null if no connecting result arrives within Run(0.3f), and then .Value throws.
        bool? bResult = null;
        m_game.OnConnectingResult += b => bResult = b;
        m_game.Connect("localhost:5056", "MMO");
        Run(0.3f);
        Assert.True(bResult.Value);
        return (MyItem)m_game.Avatar;
    }

    [Fact]
    public void RefusedAttackKeepsCooldownAndReloadRefusesFire()
    {
        MyItem me = Enter();
        var weapon = me.Weapons[0];
        Run(1.0f);
        // Not spawned yet: the server refuses, so the cooldown has not started.
        Assert.True(weapon.TryAttack(Vector3.zero, Vector3.back, 0));
        Run(0.1f);
        Assert.True(weapon.TryAttack(Vector3.zero, Vector3.back, 0));
        Run(0.1f);
        Assert.Equal(20, weapon.CurrBulletsCount);
        Spawn();
        // Read again after Spawn so later checks use the current list entry.
        weapon = me.Weapons[0];
        // Each cycle fires once, checks that a second shot 0.1s later is refused, then waits 0.6s;
        // twenty cycles use all 20 bullets.
        for (int i = 0; i < 20; i++)
        {
            Assert.True(weapon.TryAttack(Vector3.zero, Vector3.back, 0));
            Run(0.1f);
            Assert.False(weapon.TryAttack(Vector3.zero, Vector3.back, 0));
            Run(0.6f);
        }
        Assert.Equal(0, weapon.CurrBulletsCount);
        Assert.Equal(EWeaponState.RELOAD, weapon.State);
        Assert.False(weapon.TryAttack(Vector3.zero, Vector3.back, 0));
        Run(2.0f);
        Assert.Equal(EWeaponState.READY, weapon.State);
        Assert.Equal(20, weapon.CurrBulletsCount);
    }

    [Fact]
    public void SceneObjectsTakeServerPropertiesAndSerializeReferences()
    {
        // Properties the server holds for id 7, which reach the cannon through its UniqueId once
        // Enter connects.
        m_server.SceneObjects[7] = new Dictionary<string, object>() { { "teamId", 2 } };
        GameObject go = new GameObject("cannon");
        go.AddComponent<UniqueId>().id = 7;
        StaticCannon cannon = go.AddComponent<StaticCannon>();
        LinkedObject linked = new GameObject("linked").AddComponent<LinkedObject>();
        linked.gameObject.AddComponent<UniqueId>().id = 8;
        Enter();
        Assert.Equal(2, cannon.teamId);
        Assert.False(cannon.SetProperty("nope", 1));
        Assert.True(cannon.SetProperty("$enabled", false));
        Assert.False(go.activeSelf);
        SOPropertyWrapper prop = linked.ToSerialize().properties.Single(x => x.name == "target");
        // An unset reference serializes as id -1; once set, it carries the target's UniqueId of 7.
        Assert.Equal(-1, ((SceneObjectId)prop.value).id);
        linked.target = cannon;
        prop = linked.ToSerialize().properties.Single(x => x.name == "target");
        Assert.Equal(7, ((SceneObjectId)prop.value).id);
        // Disabled under an inactive parent, it stays off when the parent comes back.
        GameObject parent = new GameObject("parent");
        linked.transform.SetParent(parent.transform, false);
        parent.SetActive(false);
        Assert.True(linked.SetProperty("$enabled", false));
        parent.SetActive(true);
        Assert.False(linked.gameObject.activeInHierarchy);
    }
}
