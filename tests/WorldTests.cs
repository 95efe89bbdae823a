using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using MMO.Client.Unity;
using MMO.Client.Unity.Items;
using MMO.Client.Unity.Operations;
using MMO.Client.Unity.World.Objects;
using MMO.Client.Unity.World.Rules;
using MMO.Common;
using MMO.Common.Operations;
using MMO.Common.World;
using MMO.Common.World.Rules;
using MMO.Common.World.SceneObjectTypes;
using Server.Game;
using UnityEngine;
using Xunit;

/// <summary>The game connection against the game server stand-in, driven by frames and Service().</summary>
public class WorldTests
{
    private readonly GameServer m_server;
    private readonly NetGame m_game;
    private readonly List<Item> m_items = new List<Item>();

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
        m_game.OnItemAdded += m_items.Add;
    }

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
        EOpRet ret = EOpRet.TIMEOUT;
        Cl2Sv_TrySpawn.SendRequest(m_game, (h, r) => ret = r);
        Run(0.1f);
        return ret;
    }

    private MyItem Enter()
    {
        bool? bResult = null;
        m_game.OnConnectingResult += b => bResult = b;
        m_game.Connect("localhost:5056", "MMO");
        Run(0.3f);
        Assert.True(bResult.Value);
        return (MyItem)m_game.Avatar;
    }

    [Fact]
    public void EnterAndSpawnRefusedWhenUnknownVehicleOrAlive()
    {
        MyItem me = Enter();
        Assert.Equal(MMO.Client.Unity.GameStates.GameState.InWorld, m_game.State);
        Assert.Equal(1, me.Team);
        Assert.Equal(1, me.Weapons[0].Id);
        Assert.True(m_items.Single(x => !x.IsMine).IsAiUser);
        Assert.Equal(5.0f, m_game.Scene.RulesImpl.GetSpawnDelay());
        Cl2Sv_TryChangeVehicle.SendRequest(m_game, 99, Color.red, Color.blue);
        Assert.Equal(EOpRet.NOT_FOUND, Spawn());
        Cl2Sv_TryChangeVehicle.SendRequest(m_game, 1, Color.red, Color.blue);
        Cl2Sv_EquipWeapon.SendRequest(m_game, 14, 1);
        Assert.Equal(EOpRet.SUCCESS, Spawn());
        Assert.Equal(EItemStates.Active, me.State);
        Assert.Equal(150, me.Property["hp"]);
        Assert.Equal(14, me.Weapons[1].Id);
        Assert.Equal(EOpRet.WRONG_STATE, Spawn());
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
        weapon = me.Weapons[0];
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
    public void KilledBotDiesRespawnsAndKillLimitEndsGame()
    {
        m_server.KillLimit = 2;
        MyItem me = Enter();
        Spawn();
        Run(1.0f);
        Item bot = m_items.Single(x => !x.IsMine);
        List<EItemStates> arStates = new List<EItemStates>();
        bot.StateChanged += (s, o) => arStates.Add(s);
        List<PlayerInfo> arResult = null;
        m_game.OnGameEndResult += (t, rows) => arResult = rows;
        for (int i = 0; i < 13; i++)
        {
            me.Weapons[0].TryAttack(me.Position, Vector3.right, 0, true, bot.Id);
            Run(0.7f);
        }
        Assert.Equal(new[] { EItemStates.Dead }, arStates);
        Run(2.1f);
        Assert.Equal(EItemStates.Deactivated, bot.State);
        Run(3.0f);
        Assert.Equal(EItemStates.Active, bot.State);
        Assert.Equal(100, bot.Property["hp"]);
        // 7 bullets left, then a reload.
        for (int i = 0; i < 20 && arResult == null; i++)
        {
            me.Weapons[0].TryAttack(me.Position, Vector3.right, 0, true, bot.Id);
            Run(0.7f);
        }
        Assert.Equal(EItemStates.Dead, bot.State);
        Assert.Equal(2, arResult.Single(x => x.AvatarId == me.Id).Kills);
        Assert.Equal(2, arResult.Single(x => x.AvatarId == bot.Id).Deads);
    }

    [Fact]
    public void SceneObjectsTakeServerPropertiesAndSerializeReferences()
    {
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
        Assert.Equal(-1, ((SceneObjectId)prop.value).id);
        linked.target = cannon;
        prop = linked.ToSerialize().properties.Single(x => x.name == "target");
        Assert.Equal(7, ((SceneObjectId)prop.value).id);
    }

    [Fact]
    public void DominationPointScoresForItsTeam()
    {
        m_server.SpawnPointsTeam1.Clear();
        m_server.SpawnPointsTeam1.Add(new Vector3(0, 0.25f, 0));
        m_server.DominationPoints.Add(new DominationPointSettings() { m_id = 9, m_pos = Vector3.zero });
        m_server.MaxScore = 3;
        m_server.CaptureTime = 1.0f;
        int iWinner = -1;
        m_game.OnGameEndResult += (t, rows) => iWinner = t;
        Enter();
        Spawn();
        Run(1.2f);
        Assert.Equal(0, m_game.Scene.RulesImpl.GetProperty(Domination.ScoreTeam1));
        Run(3.0f);
        Assert.Equal(3, m_game.Scene.RulesImpl.GetProperty(Domination.ScoreTeam1));
        Assert.Equal(0, m_game.Scene.RulesImpl.GetProperty(Domination.ScoreTeam2));
        Assert.Equal(1, iWinner);
    }
}
