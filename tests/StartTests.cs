/*
 * Checks start-up and matchmaking through Host: reaching the main menu, reusing the same account
 * on the next start, staying on Start when the reception address does not answer, a solo start
 * reaching the level, and falling back when the game host does not answer. Fresh gives each run
 * its own folder and accounts file and appends any extra settings, such as addresses. Scenes runs
 * frames and records each scene change.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Example;
using LevelObjects;
using UI;
using UnityEngine;
using Xunit;

/// <summary>
/// The start and the matchmaking through the example host, as `dotnet run --project example` plays them.
/// </summary>
public class StartTests
{
    /// <summary>
    /// Settings for a fresh run: its own PlayerPrefs folder and reception accounts file.
    /// </summary>
    internal static string[] Fresh(params string[] arMore)
    {
        string strDir = Path.Combine(Path.GetTempPath(), "host-" + Guid.NewGuid().ToString("N"));
        // Extra settings are appended after the two defaults.
        return new[] { "persistentDataPath=" + strDir, "reception.data=" + Path.Combine(strDir, "reception.json") }.Concat(arMore).ToArray();
    }

    /// <summary>
    /// Runs frames and lists the scenes in the order they were loaded.
    /// </summary>
    static List<string> Scenes(int iFrames)
    {
        // The first entry is the current scene, and a scene is added only when it differs from the
        // last one recorded. Frames on Lobby, Lobby, Start give Lobby, Start, while a later return
        // to an earlier scene is recorded again.
        var arScenes = new List<string>() { Host.Scene };
        for (int i = 0; i < iFrames; i++)
        {
            Host.Run(1);
            if (arScenes[arScenes.Count - 1] != Host.Scene)
            {
                arScenes.Add(Host.Scene);
            }
        }
        return arScenes;
    }

    [Fact]
    public void StartReachesMainMenuAndLogsInToTheSameAccountNextTime()
    {
        string[] arSettings = Fresh();
        Assert.True(Host.Start(arSettings));
        Assert.Equal("SelectCharacter", Host.Scene);
        var rc = Reseption.RcClient.Instance.Rc;
        var screen = Host.Get<SelectCharacterScreen>();
        Assert.Equal(rc.UserName, screen.m_playerName.text);
        Assert.NotNull(screen.m_tankPivot.GetComponentInChildren<TankView>());
        int iAccount = rc.AccountId;

        // The same settings reuse the saved PlayerPrefs, so the second start logs into the same
        // account and the file still holds only one.
        Assert.True(Host.Start(arSettings));
        Assert.Equal(iAccount, Reseption.RcClient.Instance.Rc.AccountId);
        Assert.Single(Host.Reception.Accounts);
    }

    [Fact]
    public void StartStaysOnStartWhenNobodyAnswersTheReceptionAddress()
    {
        // Start returns false, and the scene stays Start for 30 more frames with AppEntry still
        // present.
        Assert.False(Host.Start(Fresh("appentry.rcAddress=localhost:5999")));
        Assert.Equal("Start", Host.Scene);
        Host.Run(30);
        Assert.Equal("Start", Host.Scene);
        Assert.NotNull(Host.Get<EntryPoint.AppEntry>());
    }

    [Fact]
    public void SoloStartJoinsTheLevelTheReceptionNames()
    {
        Assert.True(Host.Start(Fresh()));
        Assert.True(Host.Press("OnPressStartBtn"));
        List<string> arScenes = Scenes(150);
        Assert.Equal(new[] { "Lobby", "Level1" }, arScenes);
        // The GameRules in the loaded level is the one Game.Instance uses.
        Assert.Same(Host.Get<Core.GameRules>(), Core.Game.Instance.Rules);
        // The predicate accepts any item, so this only checks that the game server holds at least
        // one.
        Assert.Contains(Host.GameServer.Items, item => true);
    }

    [Fact]
    public void UnansweredGameHostSendsTheGameBackToStart()
    {
        Assert.True(Host.Start(Fresh("game.host=localhost:5999")));
        Assert.True(Host.Press("OnPressStartBtn"));
        List<string> arScenes = Scenes(150);
        // Back at the start, AppEntry logs in again.
        Assert.Equal(new[] { "Lobby", "Start", "SelectCharacter" }, arScenes);
        Assert.DoesNotContain("Level1", arScenes);
    }
}
