using System;
using System.IO;
using System.Linq;
using Core.Weapon;
using Example;
using LevelObjects;
using MMO.Client.Unity;
using MMO.Common;
using MMO.Common.Operations;
using Server.Game;
using UI;
using UI.Battle;
using UI.MechSetup;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

/// <summary>
/// Battle, weapons and HUD, game end, rewards and domination, played through the example host from the start.
/// </summary>
public class BattleTests
{
    /// <summary>
    /// From the start into the level: its own PlayerPrefs and accounts; the views are up.
    /// </summary>
    static Player Battle(string strLevel = "Level1")
    {
        // Failed also makes IsReady false, so no ad plays unless a test later asks for one.
        Advertisement.TestResult = ShowResult.Failed;
        // The level name goes into the fresh settings, and the wait below expects a scene of that
        // same name.
        Assert.True(Host.Start(StartTests.Fresh("reception.level=" + strLevel)));
        Assert.True(Host.Press("OnPressStartBtn"));
        // The Player must exist and have a view before the test goes on; RunUntil gives up at its
        // limit (200 here), and the Assert then fails the test.
        Assert.True(Host.RunUntil(() => Host.Scene == strLevel && Host.Get<Player>() != null && Host.Get<Player>().View != null, 200));
        Host.Run(3);
        return Host.Get<Player>();
    }

    static ServerItem Sv(Item item)
    {
        // Single throws when no server item, or more than one, has the client item's id, so a
        // missing or duplicated server record fails the test at once.
        return Host.GameServer.Items.Single(x => x.m_id == item.Id);
    }

    /// <summary>
    /// The level's one AI item on the server; Single fails if the server holds none or several.
    /// </summary>
    static ServerItem Bot { get { return Host.GameServer.Items.Single(x => x.m_bAi); } }

    static void Spawn(Player player)
    {
        // Presses the setup dialog's spawn button and waits up to 10 for the server-driven Active
        // state.
        Assert.True(Host.Press("OnPressSpawn"));
        Assert.True(Host.RunUntil(() => player.State == EItemStates.Active, 10));
    }

    [Fact]
    public void HangarEquipsTheCentredWeaponAndSpawnHidesTheDialogUnlessRefused()
    {
        Player player = Battle();
        var setup = Host.Get<SetupWeapons>();
        Assert.True(setup.gameObject.activeInHierarchy);
        int iEnds = 0;
        // Counts the mech view's end events, so that a slide turned back is checked to end exactly
        // once.
        setup.m_mechView.m_onEnd.AddListener(() => iEnds++);
        Assert.True(Host.Press("Slot BOTTOM_LEFT/OnPressChangeSlot"));
        Host.Run(2);
        var select = Host.Get<SelectSlotWeapon>();
        Assert.True(select.gameObject.activeInHierarchy);
        var arItems = select.m_content.GetComponentsInChildren<WeaponsListItem>();
        // The slot list offers no alternative weapons.
        Assert.All(arItems, x => Assert.False(StaticDb.Instance.weapon[x.WeaponDbId].is_alt.Value));
        // Dragged past the first item, the list eases back.
        select.m_list.horizontalNormalizedPosition = -1;
        Host.Run(2);
        Assert.True(select.m_list.horizontalNormalizedPosition > -1);
        // Choosing the last list item; its weapon id is expected in the slot and on the server
        // after spawning.
        select.OnClickVehicleList(arItems.Length - 1);
        Host.Run(2);
        int iWeapon = arItems.Last().WeaponDbId;
        Assert.Equal(iWeapon, Host.Find("Slot BOTTOM_LEFT").GetComponent<UI.MechSetup.WeaponSlot>().WeaponDbId);
        Assert.Equal(StaticDb.Instance.weapon[iWeapon].name.Value, select.m_infoView.m_name.text);
        // At least one info parameter has a text.
        Assert.Contains(select.m_infoView.m_params, p => p.m_value.text.Length > 0);
        // Closed while the mech view still slides: the slide turns back and ends once.
        Assert.True(Host.Press("OnCloseChangeSlotDlg"));
        Host.Run(60);
        Assert.Equal(1, iEnds);

        // An unknown mech: the server refuses the spawn and the dialog stays.
        setup.CurrMechId = 999;
        Assert.True(Host.Press("OnPressSpawn"));
        Host.Run(3);
        Assert.True(setup.gameObject.activeInHierarchy);
        // The refused spawn leaves the player Deactivated.
        Assert.Equal(EItemStates.Deactivated, player.State);

        setup.CurrMechId = 0;
        Spawn(player);
        Assert.False(setup.gameObject.activeInHierarchy);
        Assert.Equal(iWeapon, Sv(player.Item).m_slots[(int)ESlotType.BOTTOM_LEFT].m_weaponId);
        // The choice is kept on the device for the next start.
        Assert.Contains("mech_slot" + (int)ESlotType.BOTTOM_LEFT + "\ti\t" + iWeapon + "\n", File.ReadAllText(Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt")));
    }

    [Fact]
    public void LocalTankMovesAndSendsOnlyChangesAndBotMovesAndAttacks()
    {
        Player player = Battle();
        Spawn(player);
        Vector3 vStart = player.transform.position;
        // Below the stick's threshold: nothing moves, nothing is sent.
        Input.SetAxis("Horizontal", 0.01f);
        Host.Run(10);
        Assert.Equal(vStart, player.transform.position);
        // The server position is still the start, which shows nothing was sent.
        Assert.Equal(vStart, Sv(player.Item).m_pos);

        float fCamera = Camera.main.transform.position.x;
        Input.SetAxis("Horizontal", 1);
        Host.Run(30);
        Assert.True(player.transform.position.x > vStart.x + 2);
        Assert.True(Camera.main.transform.position.x > fCamera + 1);
        // A steady course sends nothing more: the server has the position of the last change.
        Assert.True(player.transform.position.x > Sv(player.Item).m_pos.x + 1);
        Input.SetAxis("Horizontal", 0);
        Host.Run(10);
        // Precision 1 compares to one decimal, so once the tank stops the server holds about its
        // final x.
        Assert.Equal(player.transform.position.x, Sv(player.Item).m_pos.x, 1);

        ForeignPlayer bot = Host.Get<ForeignPlayer>();
        Assert.True(bot.Item.IsAiUser);
        Assert.Equal("Bot", bot.Lable.m_name.text);
        Assert.True(bot.Lable.IsEnemy);
        Vector3 vBot = bot.transform.position;
        Host.Run(30);
        Assert.NotEqual(vBot, bot.transform.position);
        // The bot's view stays within 3 units of its server position while it moves.
        Assert.True(Vector3.Distance(bot.transform.position, Bot.m_pos) < 3);

        // Driving up to the bot, which the AiControll has shoot.
        Input.SetAxis("Horizontal", 1);
        // Waits up to 600 for server hp to fall below the item's hp.max property, meaning the bot
        // has hit the tank.
        Assert.True(Host.RunUntil(() => Sv(player.Item).Hp < (int)Sv(player.Item).m_props["hp.max"], 600));
        Input.SetAxis("Horizontal", 0);
        // A wall between them on the "MapCell" layer: the bot holds its fire.
        var wall = new GameObject("Wall").AddComponent<BoxCollider>();
        wall.gameObject.layer = LayerMask.NameToLayer("MapCell");
        wall.size = new Vector3(1, 20, 200);
        // The wall is 1 wide, 20 high and 200 deep, placed halfway between tank and bot, so it
        // cuts any line between them.
        wall.transform.position = new Vector3((player.transform.position.x + bot.transform.position.x) / 2, 0, 0);
        Host.Run(30);
        // Hp is read only after 30 frames, so the check covers just the 90 frames after that.
        int iHp = Sv(player.Item).Hp;
        Host.Run(90);
        Assert.Equal(iHp, Sv(player.Item).Hp);
        UnityEngine.Object.Destroy(wall.gameObject);

        // Beyond the server's view range the bot is hidden, and within it shown again.
        Host.GameServer.ViewRange = 0.5f;
        Assert.True(Host.RunUntil(() => !bot.gameObject.activeSelf, 20));
        Assert.False(bot.Lable.gameObject.activeSelf);
        Host.GameServer.ViewRange = 1000;
        Assert.True(Host.RunUntil(() => bot.gameObject.activeSelf, 20));
        Assert.True(bot.Lable.gameObject.activeSelf);

        // The view gone, its item no longer calls it.
        var botItem = (MMO.Client.Unity.Items.AvatarItem)bot.Item;
        UnityEngine.Object.Destroy(bot.gameObject);
        Host.Run(1);
        // Destroying the view clears the item's onChangeWeapon, so the item holds no callback into
        // a destroyed view.
        Assert.Null(botItem.onChangeWeapon);
    }

    [Fact]
    public void DeathShowsTheTimerThenTheSetupAndRespawnPutsAShieldOn()
    {
        Player player = Battle();
        // SpawnDelay is set before spawning, while the death, timer and setup sequence below runs.
        Host.GameServer.SpawnDelay = 3;
        Spawn(player);
        // The shield interactor of the spawn, taken off after its time.
        Assert.NotNull(player.GetComponentInChildren<InteractorView>());
        Input.SetAxis("Horizontal", 1);
        Host.Run(150);
        Input.SetAxis("Horizontal", 0);
        // The tank drives toward the bot and then stops; the bot's fire is allowed up to 1500 to
        // kill it.
        Assert.True(Host.RunUntil(() => player.State == EItemStates.Dead, 1500));
        Assert.Null(player.GetComponentInChildren<InteractorView>());
        // The local hp bar shows empty at death.
        Assert.Equal(0f, Host.Find("LocalPlayerHpBar/m_progress").GetComponent<UnityEngine.UI.Image>().fillAmount);
        Assert.True(Host.Get<RespTimeDlg>().gameObject.activeInHierarchy);
        Assert.NotNull(Host.Find("Burning(Clone)"));
        // Every weapon stops firing when the tank dies.
        Assert.All(player.Weapons.Where(w => w != null), w => Assert.False(w.IsInFire));
        Assert.True(Host.RunUntil(() => player.State == EItemStates.Deactivated, 90));
        Assert.False(player.View.gameObject.activeSelf);
        Assert.NotNull(Host.Find("Wreck(Clone)"));
        Assert.True(Host.RunUntil(() => Host.Get<SetupWeapons>().gameObject.activeInHierarchy, 120));
        Spawn(player);
        // After respawning, the client takes the server's spawn position exactly.
        Assert.Equal(Sv(player.Item).m_pos, player.transform.position);
        Assert.NotNull(player.GetComponentInChildren<InteractorView>());
        Assert.Contains(player.Weapons, w => w != null);
    }

    [Fact]
    public void FiringSpendsAmmoReloadsAndRayHitsTheBot()
    {
        Player player = Battle();
        // Weapon 14 goes on the cannon slot and weapon 3 on the other bottom slot, used below as
        // the beam.
        Host.Find("Slot BOTTOM_LEFT").GetComponent<UI.MechSetup.WeaponSlot>().SetWeapon(14);
        Host.Find("Slot BOTTOM_RIGHT").GetComponent<UI.MechSetup.WeaponSlot>().SetWeapon(3);
        Spawn(player);
        Host.Run(160);
        ServerSlot cannon = Sv(player.Item).m_slots[(int)ESlotType.BOTTOM_LEFT];
        WeaponController w = player.Weapons.First(x => x != null && x.Id == 14);
        var hud = Host.Find("WeaponSlot BOTTOM_LEFT").GetComponent<LocalPlayerWeaponSlot>();

        Assert.True(Host.Press("WeaponSlot BOTTOM_LEFT/OnActivate"));
        Host.Run(5);
        // Weapon 14's magazine holds 10: one shot leaves 9 on both the server slot and the client
        // weapon, and a reload brings it back to 10.
        Assert.Equal(9, cannon.m_bullets);
        Assert.Equal(9, w.BaseWeapon.CurrBulletsCount);
        // The HUD shows a partly empty magazine and a running cooldown.
        Assert.True(hud.m_bulletsCount.fillAmount < 1 && hud.m_cooldown.fillAmount > 0);
        // The server's bullet cast: the muzzle flash on that slot.
        Assert.NotNull(w.transform.parent.GetComponentInChildren<WeaponViewEffect>());
        // A new flash starts afresh: no more particles than its first frames emit.
        Assert.True(w.transform.parent.GetComponentInChildren<WeaponViewEffect>().m_particles[0].particleCount < 5);
        // EndFire within 0.5 s is ignored unless from the server.
        Assert.True(w.IsInFire);
        Host.Run(20);
        Assert.False(w.IsInFire);
        w.BeginFire();
        // With true, marked as coming from the server, EndFire takes effect at once.
        w.EndFire(true);
        Assert.False(w.IsInFire);

        // Held fire empties the magazine; fire during the reload is refused; the reload refills.
        Input.SetKey(KeyCode.JoystickButton3, true);
        Assert.True(Host.RunUntil(() => w.BaseWeapon.State == EWeaponState.RELOAD, 400));
        Assert.Equal(0, cannon.m_bullets);
        Assert.Equal(0f, hud.m_bulletsCount.fillAmount);
        Host.Run(30);
        // Thirty more frames with fire held during the reload spend nothing.
        Assert.Equal(0, cannon.m_bullets);
        Input.SetKey(KeyCode.JoystickButton3, false);
        Assert.True(Host.RunUntil(() => w.BaseWeapon.State == EWeaponState.READY, 100));
        Assert.Equal(10, w.BaseWeapon.CurrBulletsCount);

        // The beam aimed (auto-aim) at the bot.
        int iHp = Bot.Hp;
        Assert.True(Host.Press("WeaponSlot BOTTOM_RIGHT/OnActivate"));
        Assert.True(Host.RunUntil(() => Bot.Hp < iHp, 60));
    }

    [Fact]
    public void HudButtonsAndEmoji()
    {
        Player player = Battle();
        Spawn(player);
        Host.Run(20);
        // The BattleUi ping text is filled in after 20 frames.
        Assert.StartsWith("Ping: ", Host.Get<BattleUi>().m_textPing.text);
        Assert.True(Host.Press("OnShowCommandsInfoDlg"));
        Assert.True(Host.Get<TeamListDlg>().gameObject.activeInHierarchy);
        // The team list has two rows.
        Assert.Equal(2, Host.Get<TeamListDlg>().m_list.childCount);
        Assert.True(Host.Press("OnShowTacticsMode"));
        Assert.False(Host.Get<TacticsCameraSwitcher>().m_gameMode);
        Assert.True(Host.Press("OnPressVideorecordBtn"));
        // The record button starts Everyplay recording; the game-end test checks that exit stops
        // it.
        Assert.True(Everyplay.IsRecording());
        // Escape is held for one frame, enough to open the battle menu.
        Input.SetKey(KeyCode.Escape, true);
        Host.Run(1);
        Input.SetKey(KeyCode.Escape, false);
        Assert.True(Host.Get<BattleMenuDlg>().gameObject.activeInHierarchy);

        // Emoji: sent, relayed back onto my label; the picker is locked for 4 seconds.
        var emoji = Host.Get<EmojiDlg>();
        Assert.True(Host.Press("OnPressOpenDlg"));
        Host.Run(1);
        Assert.True(Host.Press("angry"));
        Host.Run(3);
        // Exactly one label shows an emoji, and it is the local player's.
        ObjectLable label = Host.Find("Canvas").GetComponentsInChildren<ObjectLable>().Single(x => x.m_emoji.gameObject.activeSelf);
        Assert.True(label.LocalPlayer);
        Assert.Equal("angry", label.m_emoji.text);
        emoji.OnPressOpenDlg();
        // A second open right after sending is refused while the picker is locked.
        Assert.False(emoji.m_dialogView.gameObject.activeSelf);
        // After 125 frames the lock is over and the picker opens again.
        Host.Run(125);
        emoji.OnPressOpenDlg();
        Assert.True(emoji.m_dialogView.gameObject.activeSelf);

        // U held for one frame hides the BattleUi.
        Input.SetKey(KeyCode.U, true);
        Host.Run(1);
        Input.SetKey(KeyCode.U, false);
        Assert.False(Host.Get<BattleUi>().gameObject.activeInHierarchy);
    }

    /// <summary>
    /// Runs the action with Console.Out pointed at a StringWriter and returns everything written.
    /// The finally block restores the previous writer even when the action throws, so a failing
    /// test leaves the console as it found it.
    /// </summary>
    static string Output(Action action)
    {
        var sw = new StringWriter();
        TextWriter old = System.Console.Out;
        System.Console.SetOut(sw);
        try
        {
            action();
        }
        finally
        {
            System.Console.SetOut(old);
        }
        return sw.ToString();
    }

    [Fact]
    public void GameEndShowsTheScoreboardAndExitLeadsToTheRewardOnTheMenu()
    {
        Player player = Battle();
        Host.Find("Slot BOTTOM_LEFT").GetComponent<UI.MechSetup.WeaponSlot>().SetWeapon(14);
        Spawn(player);
        var ui = Host.Get<BattleUi>();
        var bot = new MMO.Client.Unity.World.Rules.PlayerInfo() { AvatarId = Bot.m_id, Team = 2 };
        // OnGameEndResult is private, so it is called by reflection with 2 and a list holding only
        // the bot's PlayerInfo (team 2).
        var end = typeof(BattleUi).GetMethod("OnGameEndResult", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

        // No enemy team: one list, the enemy's hidden; no local row: no end event.
        Host.Get<Core.GameRules>().m_haveEnamyTeam = false;
        // Without a row for the local player, no BattleEnd line is printed.
        Assert.DoesNotContain("BattleEnd", Output(() => end.Invoke(ui, new object[] { 2, new[] { bot }.ToList() })));
        var dlg = Host.Get<GameFinalDlg>();
        Assert.False(dlg.m_enamyTeam.gameObject.activeSelf);
        Assert.Equal(1, dlg.m_myTeamList.childCount);
        // The first dialog is destroyed so that Host.Get finds the one opened when the game really
        // ends.
        UnityEngine.Object.Destroy(dlg.gameObject);
        Host.Get<Core.GameRules>().m_haveEnamyTeam = true;

        // A kill, then the server's time is up.
        Input.SetKey(KeyCode.JoystickButton3, true);
        // Fire is held until the server counts at least one death for the bot, so the scoreboard
        // below shows one kill.
        Assert.True(Host.RunUntil(() => Bot.m_deads > 0, 400));
        Input.SetKey(KeyCode.JoystickButton3, false);
        // Recording is started here so the exit can be seen to stop it.
        Assert.True(Host.Press("OnPressVideorecordBtn"));
        // A game time of zero ends the game on the server's next update. RunUntil's own result is
        // not checked; the output must contain BattleEnd, and the dialog is read next.
        Host.GameServer.GameTime = 0;
        Assert.Contains("BattleEnd", Output(() => Host.RunUntil(() => Host.Get<GameFinalDlg>() != null, 10)));
        dlg = Host.Get<GameFinalDlg>();
        Assert.True(dlg.m_victory.gameObject.activeSelf);
        var row = dlg.m_myTeamList.GetComponentInChildren<TeamListElement>();
        Assert.Equal("1", row.m_kills.text);
        Assert.True(row.m_selected.gameObject.activeSelf);
        // The enemy list holds the bot's row.
        Assert.Equal(1, dlg.m_enamyTeamList.childCount);

        // Exit: recording stopped, an ad, the game left, the menu; its reward is paid on claim.
        Advertisement.TestResult = ShowResult.Finished;
        // Exit shows the video ad placement and leaves for the menu scene.
        Assert.Contains("[Ads] show video", Output(() => Host.Press("m_exit")));
        Assert.False(Everyplay.IsRecording());
        Assert.True(Host.RunUntil(() => Host.Scene == "MechAngar", 5));
        Host.Run(5);
        // After leaving, only AI items remain on the server.
        Assert.DoesNotContain(Host.GameServer.Items, x => !x.m_bAi);
        var reward = Host.Get<RewardEndGameDlg>();
        Assert.True(reward.m_view.gameObject.activeSelf);
        // The menu's reward dialog offers 5 plainly and 10 as the ad bonus.
        Assert.Equal("5", reward.m_rewardMoney.text);
        Assert.Equal("10", reward.m_bonusMoney.text);
        // A skipped ad leaves the plain reward to claim.
        Advertisement.TestResult = ShowResult.Skipped;
        // Skipped is set only for this press; Failed is restored before claiming.
        Assert.True(Host.Press("OnPressHowRewardedAds"));
        Host.Run(2);
        Advertisement.TestResult = ShowResult.Failed;
        var account = Host.Reception.Accounts.Single();
        int iMoney = account.m_money;
        Assert.True(Host.Press("OnPressGetReward"));
        Host.Run(3);
        // The skipped ad pays only the plain 5.
        Assert.Equal(iMoney + 5, account.m_money);
    }

    [Fact]
    public void AdRewardIsPaidWhenWatchedAndAnUnconfirmedTokenIsResentOnTheNextStart()
    {
        // The same settings are used for both starts below, so the second start finds the same
        // account and its stored reward token.
        string[] arSettings = StartTests.Fresh();
        Advertisement.TestResult = ShowResult.Finished;
        Assert.True(Host.Start(arSettings));
        var account = Host.Reception.Accounts.Single();
        int iMoney = account.m_money;
        Host.Reception.AddReward(account.m_id, Reseption.ERcReward.eRcReward_Ads, 7, 0, 0);
        Host.Reception.AddReward(account.m_id, Reseption.ERcReward.eRcReward_Default, 3, 0, 0);
        Host.Run(3);
        // The bonus shown is 10, the ads reward 7 plus the default 3, but after the watched ad
        // only the 7 is paid.
        Assert.Equal("10", Host.Get<RewardEndGameDlg>().m_bonusMoney.text);
        Assert.True(Host.Press("OnPressHowRewardedAds"));
        Host.Run(3);
        Assert.Equal(iMoney + 7, account.m_money);
        // An empty reward pref means the claim was confirmed and its token cleared.
        Assert.Equal("", PlayerPrefs.GetString("reward", ""));

        // Watched, but the claim never confirmed: sent again on the next start, and kept while unanswered.
        string strToken = Host.Reception.AddReward(account.m_id, Reseption.ERcReward.eRcReward_Ads, 20, 0, 0);
        PlayerPrefs.SetString("reward", strToken);
        PlayerPrefs.Save();
        // With the client disconnected, the claim cannot be confirmed, so the token stays in
        // PlayerPrefs.
        Reseption.RcClient.Instance.Disconnect();
        Host.Call("RewardEndGameDlg.TryShowView");
        Assert.Equal(strToken, PlayerPrefs.GetString("reward", ""));
        Advertisement.TestResult = ShowResult.Failed;
        // Restarting with ads failing shows the token is resent without another ad.
        Assert.True(Host.Start(arSettings));
        Host.Run(3);
        // 7 from the first claim plus 20 from the resent token gives 27.
        Assert.Equal(iMoney + 27, Host.Reception.Accounts.Single().m_money);
        Assert.Equal("", PlayerPrefs.GetString("reward", ""));
    }

    [Fact]
    public void StandingOnADominationPointCapturesItAndScores()
    {
        Player player = Battle("Domination1");
        // A capture time of 1 lets the point be taken within the frames run below.
        Host.GameServer.CaptureTime = 1;
        Spawn(player);
        Assert.All(new[] { "FriendScore", "EnemyScore" }, s => Assert.Equal("0", Host.Find(s).GetComponent<TeamScoreProgressView>().m_cout.text));
        var viewA = Host.Find("DominationPointView A").GetComponent<DominationPointView>();
        var viewC = Host.Find("DominationPointView C").GetComponent<DominationPointView>();
        Assert.Equal("A", viewA.m_pointName.text);
        // Gray marks a point no team holds.
        Assert.Equal(Color.gray, viewA.m_progress.color);
        // The markers follow their points on screen; C, far right, shows its arrow.
        Assert.True(viewC.transform.position.x > viewA.transform.position.x);
        Assert.True(viewC.m_arrow.gameObject.activeSelf);

        // Driving left for 60 frames brings the tank onto point A, which the green progress then
        // shows.
        Input.SetAxis("Horizontal", -1);
        Host.Run(60);
        Input.SetAxis("Horizontal", 0);
        Host.Run(15);
        Assert.Equal(Color.green, viewA.m_progress.color);
        Assert.True(viewA.m_progress.fillAmount > 0);
        // Team 1, the player's, takes the point, and its progress bar is full.
        Assert.True(Host.RunUntil(() => viewA.DominationPoint.teamId == 1, 60));
        Assert.Equal(1f, viewA.m_progress.fillAmount);
        Host.Run(65);
        var friend = Host.Find("FriendScore").GetComponent<TeamScoreProgressView>();
        Assert.Equal("2", friend.m_cout.text);
        // The friend score has reached 2, with progress 0.02 to three decimals.
        Assert.Equal(0.02f, friend.m_progress.fillAmount, 3);
    }

    [Fact]
    public void TargetingGatesTheRocketPodAndNamesTheBot()
    {
        Player player = Battle();
        // Weapon 4 on the top-left slot carries 6 rockets, and one attack spends one (6 to 5).
        Host.Find("Slot TOP_LEFT").GetComponent<UI.MechSetup.WeaponSlot>().SetWeapon(4);
        Spawn(player);
        ServerSlot rockets = Sv(player.Item).m_slots[(int)ESlotType.TOP_LEFT];
        WeaponController w = player.Weapons[(int)ESlotType.TOP_LEFT];
        var module = w.GetComponentInChildren<TargeringModule>();
        // The bot is some 40 units off, out of range: nothing is sent.
        Host.Run(60);
        // Out of range, the weapon cannot fire, and pressing sends nothing, so the server still
        // holds 6.
        Assert.False(w.IsCanFire());
        Assert.True(Host.Press("WeaponSlot TOP_LEFT/OnActivate"));
        Host.Run(10);
        Assert.Equal(6, rockets.m_bullets);

        // Driving up to it: the module names the bot; one press, one attack, and the rockets hit it.
        Input.SetAxis("Horizontal", 1);
        Assert.True(Host.RunUntil(() => module.GetTarget() != null, 300));
        Input.SetAxis("Horizontal", 0);
        // The target the module names has the bot's server id.
        Assert.Equal(Bot.m_id, module.GetTarget().Item.Id);
        int iHp = Bot.Hp;
        Assert.True(Host.Press("WeaponSlot TOP_LEFT/OnActivate"));
        Assert.True(Host.RunUntil(() => Bot.Hp < iHp, 30));
        // The press spent exactly one rocket.
        Assert.Equal(5, rockets.m_bullets);
    }
}
