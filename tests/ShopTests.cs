/*
 * Drives the main menu's shop, garage, customize, profile, top-players, chat-ban and share screens
 * end to end through Host. Host starts the game from a settings array, presses buttons by path,
 * runs frames and exposes the reception's saved accounts. Every test begins with Fresh, so it gets
 * a new account on its own data. Passing the same settings to Host.Start again restarts against
 * that saved data. Tests change the server record through Mine and call Save before a restart,
 * while Rc shows what the client received. BuyPaid makes the store answer paid only around a
 * single press.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Core;
using Example;
using Server.Reception;
using UI;
using UI.MechSetup;
using UI.Social.Chat;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Utils;
using Xunit;

/// <summary>
/// The shop, customizing and account screens from the main menu, through the example host.
/// </summary>
public class ShopTests
{
    /// <summary>
    /// Settings for a fresh run (its own PlayerPrefs folder, reception accounts file and remote config);
    /// the access token the last test left in memory is dropped, so a new account logs in.
    /// </summary>
    static string[] Fresh(string strData = null)
    {
        // Formatting the GUID with "N" drops the hyphens and gives each call its own folder, so no
        // two runs share PlayerPrefs or an accounts file.
        string strDir = Path.Combine(Path.GetTempPath(), "shop-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(strDir);
        string strCfg = Path.Combine(strDir, "trueapi.cfg");
        // The same remote config is written for every fresh run; the promo banner test depends on
        // the entries it names.
        File.WriteAllText(strCfg, "promo_strider=1\npromo_strider.token=t\npromo_bastion=1\n");
        // LocalStorage.Instance outlives a single test. A token left over from the previous start
        // would log the next start into that account instead of creating a new one.
        LocalStorage.Instance.m_accessToken = string.Empty;
        // With strData given, the accounts file lies outside the run folder. Two Fresh runs with
        // separate PlayerPrefs can then share one reception; otherwise the file sits inside the
        // folder.
        return new[] { "persistentDataPath=" + strDir, "reception.data=" + (strData ?? Path.Combine(strDir, "reception.json")), "trueapi.config=" + strCfg };
    }

    /// <summary>
    /// Read through the current RcClient instance on each use, so it follows restarts rather than
    /// holding an old client.
    /// </summary>
    static MMO.Client.Unity.Reseption.Rc Rc { get { return Reseption.RcClient.Instance.Rc; } }

    /// <summary>
    /// Looks up the server-side record by the client's account id. Fields set on it reach the
    /// client only after Host.Reception.Save and a restart.
    /// </summary>
    static Account Mine { get { return Host.Reception.FindAccount(Rc.AccountId); } }

    /// <summary>
    /// True only when the object exists and is active together with all its parents, so a found but
    /// hidden dialog counts as not shown.
    /// </summary>
    static bool Shown(string strPath)
    {
        GameObject go = Host.Find(strPath);
        return go != null && go.activeInHierarchy;
    }

    /// <summary>
    /// Buys through the store, which answers paid only while this runs.
    /// </summary>
    static void BuyPaid(string strButton)
    {
        // The finally block switches paid answers off even when the press fails, so later
        // purchases fall back to unpaid.
        StandardPurchasingModule.AnswerPaidForTests(true);
        try
        {
            Assert.True(Host.Press(strButton));
            // The purchase gets five frames to complete before the store is switched back.
            Host.Run(5);
        }
        finally
        {
            StandardPurchasingModule.AnswerPaidForTests(false);
        }
    }

    /// <summary>
    /// Checks the store prices shown in the gold dialog, then an unpaid purchase, then a paid
    /// purchase made while disconnected, then a store whose initialization fails while the dialog
    /// is open.
    /// </summary>
    [Fact]
    public void BuyGold_ShowsPrices_UnpaidGrantsNothing_PendingIsCompletedOnNextStart_FailedStoreSaysSo()
    {
        Assert.True(Host.Start(Fresh()));
        Assert.True(Host.Press("OnPressShowBuyGoldsDlg"));
        Host.Run(1);
        Assert.Equal("0.99 USD", Host.Find("gold_small/price").GetComponent<Text>().text);
        Assert.Equal("9.99 USD", Host.Find("gold_large/price").GetComponent<Text>().text);
        // The host's commands can't reach the store's test setter.
        Host.Exec("call UnityEngine.Purchasing.StandardPurchasingModule.AnswerPaidForTests 1");
        Host.Press("gold_small/OnPressBuy");
        Host.Run(3);
        // The dialog closes after the attempt even though the fresh account's 1000 money and 0
        // gold are unchanged.
        Assert.False(Shown("BuyCoinsDlg(Clone)"));
        Assert.Equal(1000, Rc.Money);
        Assert.Equal(0, Mine.m_gold);

        // Paid while the reception link is down: kept pending, then completed by the next start's menu.
        Host.Press("OnPressShowBuyGoldsDlg");
        Host.Run(1);
        // Cutting the reception link before the paid purchase means the grant cannot be delivered
        // at once.
        Reseption.RcClient.Instance.Disconnect();
        BuyPaid("gold_small/OnPressBuy");
        // RunUntil polls for up to 100 frames. Both conditions must hold: the menu is back and the
        // server record holds the small pack's 100 gold. The same purchase also leaves the account
        // VIP.
        Assert.True(Host.RunUntil(() => Host.InMainMenu && Mine.m_gold == 100, 100));
        Assert.True(Rc.IsVip);

        // A store that fails while the dialog waits for it.
        FieldInfo instance = typeof(IAP).GetField("s_instance", BindingFlags.NonPublic | BindingFlags.Static);
        object old = instance.GetValue(null);
        instance.SetValue(null, new IAP());
        try
        {
            Host.Press("OnPressShowBuyGoldsDlg");
            Host.Run(1);
            // Calling the failure callback directly stands for the store's answer arriving while
            // the dialog waits; the dialog then replaces its prices with the error text.
            IAP.Instance.OnInitializeFailed(InitializationFailureReason.PurchasingUnavailable);
            Assert.Equal("Price load error", Host.Find("gold_medium/price").GetComponent<Text>().text);
        }
        finally
        {
            instance.SetValue(null, old);
        }
    }

    [Fact]
    public void StarterPack_CountsDownForANewNonVip_BuysTheStarterPack_HiddenWhenVipOrOld()
    {
        string[] arSettings = Fresh();
        Assert.True(Host.Start(arSettings));
        var banner = Host.Get<StarterPackBanner>();
        Assert.Equal(1f, banner.m_canvasGroup.alpha);
        Assert.Equal("2.99 USD", banner.m_price.text);
        string strTime = banner.m_time.text;
        // The countdown text is read before and after 35 frames, so it must change within that
        // span.
        Host.Run(35);
        Assert.NotEqual(strTime, banner.m_time.text);

        BuyPaid("StarterPackBanner/OnPressBuy");
        // A fresh account starts with 1000 money, as the gold test shows, so 6000 means the pack
        // added 5000.
        Assert.Equal(6000, Rc.Money);
        Assert.False(banner.gameObject.activeSelf);

        // Ending VIP now leaves the account's age as the reason to hide the banner: it was created
        // 25 hours before this restart.
        Mine.m_vipEnd = DateTime.UtcNow;
        Mine.m_created = DateTime.UtcNow.AddHours(-25);
        // Save writes the changed record to the accounts file, which the restart reads.
        Host.Reception.Save();
        Assert.True(Host.Start(arSettings));
        Assert.Equal(0f, Host.Get<StarterPackBanner>().m_canvasGroup.alpha);
    }

    [Fact]
    public void MysteryBox_RefusedWhenShort_ElseGivesAVehicleUnderThePickedThimble()
    {
        Assert.True(Host.Start(Fresh()));
        Host.Press("OnOpenGarage");
        var box = Host.Get<BuyVehicleDlg>();
        Mine.m_money = 0;
        Host.Press("OnStartBuy");
        Host.Run(3);
        Assert.True(box.m_buyBtn.gameObject.activeSelf);
        // The account starts with a single item, so a refusal adds none.
        Assert.Single(Rc.Items);

        Mine.m_money = 100000;
        Host.Press("OnStartBuy");
        // The dialog hides its button while the thimbles mix: a second press charges nothing.
        Host.Press("OnStartBuy");
        // Clicked while the thimbles still mix, so the pick is ignored and pivot 0 stays empty.
        Host.Click("Thimble1");
        // After 75 frames the mixing is over. The Thimble2 click then picks, and the vehicle
        // appears under m_pivots[1].
        Host.Run(75);
        Host.Click("Thimble2");
        Host.Run(40);
        Assert.Equal(2, Rc.Items.Count());
        // Money falls by exactly one vehicle's price. For example, with a price of 500 the balance
        // is 99500; a second charge from the extra press would leave less.
        Assert.Equal(100000 - StaticDb.Instance.vehicle[Rc.Items.Last().vehicle_id.Value].price.Value, Rc.Money);
        var view = box.m_pivots[1].GetComponentInChildren<LevelObjects.TankView>();
        // Matching "Tank", the id and a trailing space keeps id 1 from matching a view for id 12.
        Assert.StartsWith("Tank" + Rc.Items.Last().vehicle_id.Value + " ", view.name);
        Assert.Null(box.m_pivots[0].GetComponentInChildren<LevelObjects.TankView>());
        Assert.True(box.m_playBtn.gameObject.activeSelf);
    }

    [Fact]
    public void SaleRoom_ShowsTheOffer_TooLittleMoneyOpensBuyDialog_ElseBuysWithTheToken()
    {
        string[] arSettings = Fresh();
        Assert.True(Host.Start(arSettings));
        // Money is zeroed, saved and the game restarted, so the client's balance and SalesInfo
        // come from the saved record.
        Mine.m_money = 0;
        Host.Reception.Save();
        Assert.True(Host.Start(arSettings));
        int iVehicle = Rc.SalesInfo.vehicleId;
        Host.Load("SaleRoom");
        Host.Run(2);
        var room = Host.Get<SaleRoomScreen>();
        Assert.Equal(StaticDb.Instance.vehicle[iVehicle].price.Value.ToString(), room.m_price.text);
        Assert.StartsWith("Tank" + iVehicle + " ", room.m_tankPivot.GetComponentInChildren<LevelObjects.TankView>().name);
        Host.Press("SaleRoomScreen/OnPressBuy");
        Host.Run(1);
        // With too little money the buy press opens the coins dialog inside the room instead of
        // buying.
        Assert.NotNull(room.GetComponentInChildren<BuyCoinsDlg>());
        Host.Press("SaleRoomScreen/OnPressExit");
        Host.Run(1);
        Assert.Equal("SelectCharacter", Host.Scene);

        Mine.m_money = 100000;
        Host.Reception.Save();
        Assert.True(Host.Start(arSettings));
        Host.Load("SaleRoom");
        Host.Run(2);
        Host.Press("SaleRoomScreen/OnPressBuy");
        Host.Run(3);
        Assert.Equal("SelectCharacter", Host.Scene);
        Assert.Contains(Rc.Items, i => i.vehicle_id.Value == iVehicle);
        // The purchase used up the account's sale token.
        Assert.Null(Mine.m_saleToken);
    }

    [Fact]
    public void Customize_StepsShownVehicles_RecoloursLive_SaveNeedsVip_CancelRestores()
    {
        Assert.True(Host.Start(Fresh()));
        var screen = Host.Get<SelectCharacterScreen>();
        var vipOnly = Host.Get<ShowIfVip>();
        Assert.False(vipOnly.m_object.gameObject.activeSelf);
        Host.Press("OnOpenCastomize");
        Host.Run(1);
        var steps = new System.Collections.Generic.List<int>();
        for (int i = 0; i < 5; i++)
        {
            Host.Press("OnPressNextMech");
            steps.Add(screen.SelectedVehicle);
        }
        Host.Press("OnPressPrevMech");
        steps.Add(screen.SelectedVehicle);
        // Starting at 0, next gives 1, 2 and 3, skips 4 (its show_in_game is 0 in the loaded data)
        // and reaches 5, then wraps to 0. Prev from 0 wraps back to 5.
        Assert.Equal(new[] { 1, 2, 3, 5, 0, 5 }, steps);
        // The first mech hidden: from the last, next wraps past it.
        StaticDb.Instance.vehicle[0].show_in_game.Value = 0;
        try
        {
            Host.Press("OnPressNextMech");
            Assert.Equal(1, screen.SelectedVehicle);
        }
        finally
        {
            // StaticDb is shared with other tests, so the hidden flag is restored even if the
            // assert fails.
            StaticDb.Instance.vehicle[0].show_in_game.Value = 1;
        }

        Host.Exec("slide m_primaryColor/m_changeR 0.5");
        Host.Run(2);
        // The slider's 0.5 is shown on a 0–255 scale: 0.5 × 255 = 127.5, displayed as 127. The
        // material takes the 0.5 directly, so the colour updates before any save.
        Assert.Equal("127", Host.Find("m_primaryColor/m_valueR").GetComponent<Text>().text);
        Renderer body = screen.m_tankPivot.GetComponentsInChildren<MeshRenderer>()[0];
        Assert.Equal(0.5f, body.material.GetColor("_FirstColor").r);
        Host.Press("OnPressSave");
        Host.Run(1);
        // Without VIP, Save opens the coins dialog and leaves the stored colour at its default.
        // Cancel then resets the shown vehicle and the material colour.
        Assert.True(Shown("BuyCoinsDlg(Clone)"));
        Assert.Equal(LocalStorage.DEF_PRIMARY, LocalStorage.Instance.m_primaryColor);
        Host.Press("OnPressCancel");
        Assert.Equal(0, screen.SelectedVehicle);
        Assert.Equal(LocalStorage.DEF_PRIMARY, screen.ColorizeMaterial.GetColor("_FirstColor"));
        Assert.True(screen.m_mainPage.gameObject.activeSelf);

        BuyPaid("gold_small/OnPressBuy");
        // The small gold pack makes the account VIP, and 31 frames give ShowIfVip time to show its
        // object.
        Host.Run(31);
        Assert.True(vipOnly.m_object.gameObject.activeSelf);
        // LocalStorage outlives the test, so the colour and selected mech are put back in finally.
        Color saved = LocalStorage.Instance.m_primaryColor;
        try
        {
            Host.Press("OnOpenCastomize");
            Host.Press("OnPressNextMech");
            Host.Exec("slide m_primaryColor/m_changeG 0.25");
            Host.Run(1);
            Host.Press("OnPressSave");
            // With VIP, Save stores the green of 0.25 and mech 1, one step on from 0.
            Assert.Equal(0.25f, LocalStorage.Instance.m_primaryColor.g);
            Assert.Equal(1, LocalStorage.Instance.m_selectedMech);
            Host.Press("OnOpenCastomize");
            Host.Exec("slide m_primaryColor/m_changeG 1");
            Host.Run(1);
            Host.Press("OnPressCancel");
            // Cancel restores the last saved colour, 0.25, not the default.
            Assert.Equal(0.25f, screen.ColorizeMaterial.GetColor("_FirstColor").g);
        }
        finally
        {
            LocalStorage.Instance.m_primaryColor = saved;
            LocalStorage.Instance.m_selectedMech = LocalStorage.DEF_VEHICLE;
        }
    }

    [Fact]
    public void PromoBanners_OnePerStart_OpensGarage_HiddenPastCountOrOwned()
    {
        string[] arSettings = Fresh();
        Assert.True(Host.Start(arSettings));
        // On the first start only the strider banner shows, not bastion.
        Assert.True(Shown("promo_strider"));
        Assert.False(Shown("promo_bastion"));
        Host.Press("promo_strider");
        Assert.True(Host.Get<UI.Garage.GarageView>().gameObject.activeSelf);
        // Pressing the strider banner opens the garage on vehicle 5 and hides the banner.
        Assert.Equal(5, Host.Get<SelectCharacterScreen>().SelectedVehicle);
        Assert.False(Shown("promo_strider"));

        Assert.True(Host.Start(arSettings));
        Assert.True(Shown("promo_strider"));
        Host.Press("promo_strider/Close");
        // Close hides both the banner and the shared background.
        Assert.False(Shown("promo_strider") || Shown("PromoBanners/m_bg"));

        // Shown up to its count: the next enabled one takes its place, and an owned vehicle's none.
        Assert.True(Host.Start(arSettings));
        Assert.False(Shown("promo_strider"));
        Assert.True(Shown("promo_bastion"));
        Mine.m_vehicles.Add(3);
        Host.Reception.Save();
        Assert.True(Host.Start(arSettings));
        Assert.False(Shown("promo_strider") || Shown("promo_bastion"));
    }

    [Fact]
    public void Profile_NoTimeForNonVip_BuyVipAndChangeName_GoogleLinkSwitchesAccount()
    {
        // The accounts file is kept outside any run folder and passed to both Fresh calls, so the
        // second run acts as another device on the same reception.
        string strData = Path.Combine(Path.GetTempPath(), "shop-" + Guid.NewGuid().ToString("N") + ".json");
        Assert.True(Host.Start(Fresh(strData)));
        Account first = Mine;
        var screen = Host.Get<SelectCharacterScreen>();
        Host.Press("ProfileBtn");
        var profile = Host.Get<UserProfileDlg>();
        Host.Run(1);
        // A non-VIP account shows "No" instead of a remaining time.
        Assert.Equal("No", profile.m_vipTime.text);
        Host.Press("OnPressBuyVip");
        Assert.False(profile.gameObject.activeSelf);
        Assert.True(Shown("BuyCoinsDlg(Clone)"));
        Host.Press("OnOpenChangeNameDlg");
        Assert.True(Host.Get<ChangeNameDlg>().gameObject.activeSelf);
        // Confirming an empty name leaves the account's name on screen.
        screen.m_playerName.text = "";
        Host.Press("OnChangePlayerName");
        Assert.Equal(first.m_name, screen.m_playerName.text);

        Host.Press("ProfileBtn");
        Host.Press("OnPressSynchGooglePlay");
        // Pressed again while signing in: one handler waits.
        Host.Press("OnPressSynchGooglePlay");
        // Reflection reads the private static OnPlayerConnected event. A single entry in its
        // invocation list shows the second press added no handler.
        var connected = (Delegate)typeof(UM_GameServiceManager).GetField("OnPlayerConnected", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        Assert.Single(connected.GetInvocationList());
        Host.Run(3);
        Assert.True(profile.m_googleOk.gameObject.activeSelf);
        Assert.False(profile.m_selectAccountDlg.gameObject.activeSelf);
        // The Google player id saved in PlayerPrefs by the link; it is copied into the second
        // run's prefs.
        string strGoogle = PlayerPrefs.GetString(GooglePlayManager.PLAYER_ID_KEY, "");

        // A second device signed in to the same Google account sees the first account and switches to it.
        Assert.True(Host.Start(Fresh(strData)));
        // Fresh cleared the token and gave new PlayerPrefs, so this start created a second account
        // in the same file.
        Assert.NotEqual(first.m_id, Rc.AccountId);
        // With the copied id, this run links to the same Google account and is offered the first
        // account.
        PlayerPrefs.SetString(GooglePlayManager.PLAYER_ID_KEY, strGoogle);
        Host.Press("ProfileBtn");
        Host.Press("OnPressSynchGooglePlay");
        Host.Run(3);
        Assert.True(Shown("m_selectAccountDlg"));
        // The first account gets two hours of VIP before the switch. By the time the profile opens
        // a little less than two hours remain, so the time text contains ":59:".
        Host.Reception.FindAccount(first.m_id).m_vipEnd = DateTime.UtcNow.AddHours(2);
        // Picking the listed account goes back to the Start scene and logs in with that account's
        // token.
        Host.Press("m_accountListPref(Clone)");
        Host.Run(1);
        Assert.Equal("Start", Host.Scene);
        Assert.True(Host.RunUntil(() => Host.InMainMenu, 100));
        Assert.Equal(first.m_id, Rc.AccountId);
        Assert.Equal(first.m_token, LocalStorage.Instance.m_accessToken);
        Host.Press("ProfileBtn");
        Host.Run(1);
        Assert.Contains(":59:", Host.Get<UserProfileDlg>().m_vipTime.text);
    }

    [Fact]
    public void TopPlayers_FilledByXpAndFadeIn_AskedAgainOnlyWhenStale()
    {
        Assert.True(Host.Start(Fresh()));
        var top = Host.Get<TopPlayerView>();
        Assert.Equal("-", top.m_itemsTop5[0].m_name.text);
        Mine.m_xp = 30;
        // AddGroupMember returns the id of a second account, given 40 XP, more than the player's
        // 30.
        Host.Reception.FindAccount(Host.Reception.AddGroupMember(Rc.AccountId)).m_xp = 40;
        Host.Press("OnOpenGarage");
        Host.Press("OnPressBack");
        Host.Run(2);
        // A quick trip to the garage and back does not ask again while the held list is still
        // fresh, so the rows stay empty.
        Assert.Equal("-", top.m_itemsTop5[0].m_name.text);

        // Moving the engine clock 181 seconds ahead makes the held list stale, so the next return
        // to the menu asks again.
        EngineHost.Step(181f);
        Host.Press("OnOpenGarage");
        Host.Press("OnPressBack");
        Host.Run(60);
        // Rows are ordered by XP: Player2 with 40 before Player1 with 30. Unused rows show "-".
        Assert.Equal(new[] { "Player2", "Player1", "-" }, top.m_itemsTop5.Take(3).Select(r => r.m_name.text));
        Assert.Equal(new[] { "1", "2", "-" }, top.m_itemsMyPos.Select(r => r.m_position.text));
        Assert.Equal("30", top.m_itemsMyPos[1].m_xp.text);
        // The 60 frames also let the list fade fully in.
        Assert.True(top.m_content.alpha >= 1f);
    }

    [Fact]
    public void ChatBan_FirstPressOnlyConfirms_BanReachesServer_BadgeFollowsUnreadMessages()
    {
        Assert.True(Host.Start(Fresh()));
        Host.Press("OnPressShowSocialBtn");
        var dlg = Host.Get<ChatBanHammerDlg>();
        // These fields are set before the dialog is activated, so it reads them when enabled.
        dlg.UserName = "Player9";
        dlg.ChannelId = 3;
        dlg.AcclId = 9;
        dlg.gameObject.SetActive(true);
        Assert.Equal("Player9", dlg.m_userName.text);
        Assert.False(dlg.m_buttons.gameObject.activeSelf);
        // The first press only shows the confirm buttons; no ban is recorded yet.
        Host.Press("OnActivateBanHammer");
        Host.Run(2);
        Assert.True(dlg.m_buttons.gameObject.activeSelf);
        Assert.Empty(Host.Reception.Bans);
        Host.Exec("call ChatBanHammerDlg.Ban 24");
        Host.Run(2);
        Assert.False(dlg.gameObject.activeSelf);
        ChatBan ban = Assert.Single(Host.Reception.Bans);
        Assert.Equal(9, ban.m_accId);
        // A 24-hour ban should end between 23.9 and 24 hours from now, which allows for the frames
        // run since it was made.
        Assert.InRange((ban.m_until - DateTime.UtcNow).TotalHours, 23.9, 24);

        var badge = Host.Get<ActiveIfNotReadMsg>();
        Host.Run(7);
        // With no unread messages the badge stays hidden.
        Assert.False(badge.m_content.gameObject.activeSelf);
        // The banned writer's message does not reach the channel; another player's does, and stays unread.
        Host.Exec("server reception WriteChat 3 Player9 spam");
        Host.Run(7);
        Assert.False(badge.m_content.gameObject.activeSelf);
        Host.Exec("server reception WriteChat 3 Player8 \"hello there\"");
        Host.Run(7);
        Assert.True(badge.m_content.gameObject.activeSelf);
        Assert.Equal("hello there", Assert.Single(Rc.NotReadedMessages).m_strMessage);
        // Emptying the unread list hides the badge on a later check.
        Rc.NotReadedMessages.Clear();
        Host.Run(7);
        Assert.False(badge.m_content.gameObject.activeSelf);
    }

    [Fact]
    public void Share_GrabsTheScreenAtEndOfFrame_ScreenShotMakerWritesPngs()
    {
        Assert.True(Host.Start(Fresh()));
        int iShares = UM_ShareUtility.ShareCount;
        Host.Press("SharedBtn");
        // The press alone shares nothing; the screen is grabbed at the end of the frame, and one
        // frame later the share is counted.
        Assert.Equal(iShares, UM_ShareUtility.ShareCount);
        Host.Run(1);
        Assert.Equal(iShares + 1, UM_ShareUtility.ShareCount);
        Assert.Equal("#WarBoxes", UM_ShareUtility.LastMessage);
        Assert.Equal(Screen.width, UM_ShareUtility.LastTexture.width);

        Func<string[]> shots = () => Directory.GetFiles(Application.dataPath, "screen_*.png");
        // Older screenshots are deleted first, so the check only sees files from this run.
        Array.ForEach(shots(), File.Delete);
        Host.Place("Utils.ScreenShotMaker");
        Host.Run(1);
        // K is held for one frame to trigger ScreenShotMaker.
        Input.SetKey(KeyCode.K, true);
        Host.Run(1);
        Input.SetKey(KeyCode.K, false);
        string[] arFiles = shots();
        // The files are deleted before the asserts, so none are left behind even when a check
        // fails.
        Array.ForEach(arFiles, File.Delete);
        Assert.Contains(arFiles, f => f.Contains("screen_2732x2048_"));
        Assert.Contains(arFiles, f => f.EndsWith("_ui.png"));
    }
}
