using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using MMO.Client.Unity.Operations;
using MMO.Client.Unity.Reseption;
using MMO.Common;
using MMO.Common.NetData;
using Server.Reception;
using Xunit;

/// <summary>The reception client against the reception server stand-in, driven by Service().</summary>
public class NetTests
{
    private readonly ReceptionServer m_server = new ReceptionServer();
    private readonly Rc m_rc = new Rc();

    public NetTests()
    {
        PhotonServerRegistry.Clear();
        PhotonServerRegistry.Register("localhost:5055", "Reception", m_server);
    }

    private void Pump()
    {
        for (int i = 0; i < 3; i++)
        {
            m_rc.Service();
        }
    }

    private EOpRet Call(System.Action<OpCallback> send, out IOperationHandler handler)
    {
        EOpRet result = EOpRet.TIMEOUT;
        IOperationHandler got = null;
        send((h, ret) => { got = h; result = ret; });
        Pump();
        handler = got;
        return result;
    }

    private EOpRet Call(System.Action<OpCallback> send)
    {
        IOperationHandler handler;
        return Call(send, out handler);
    }

    private bool Login(string strToken)
    {
        bool? bResult = null;
        m_rc.Connect("localhost:5055", "Reception");
        m_rc.Login(strToken, b => bResult = b);
        Pump();
        return bResult.Value;
    }

    [Fact]
    public void LoginMakesAccountThenFindsItAndFailsUnanswered()
    {
        Assert.True(Login(""));
        string strToken = m_rc.AccessToken;
        int iId = m_rc.AccountId;
        Assert.Equal(ERcConnectState.CONNECT, m_rc.ConnectState);
        Assert.Contains(m_rc.Items, i => i.vehicle_id.Value == m_rc.SelectedVechicleId);
        m_rc.Disconnect();
        Assert.True(Login(strToken));
        Assert.Equal(iId, m_rc.AccountId);
        m_rc.Disconnect();
        Pump();
        Assert.Equal(ERcConnectState.Disconnected, m_rc.ConnectState);

        bool? bResult = null;
        m_rc.Connect("localhost:9", "Reception");
        m_rc.Login(strToken, b => bResult = b);
        Pump();
        Assert.False(bResult.Value);
        Assert.Equal(ERcConnectState.DISCONNECT, m_rc.ConnectState);
    }

    [Fact]
    public void GroupEventsAndReadyStartRules()
    {
        Group group = new Group(1, "a");
        group.ProcessRcEvent(new Rc2Cl_ChangeGroupState() { m_state = (int)EGroupStateCommand.Join, m_accId = 2, m_name = "b" });
        group.ProcessRcEvent(new Rc2Cl_ChangeGroupState() { m_state = (int)EGroupStateCommand.Join, m_accId = 3, m_name = "c" });
        group.ProcessRcEvent(new Rc2Cl_ChangeGroupState() { m_state = (int)EGroupStateCommand.Exit, m_accId = 2 });
        Assert.Null(group.Members[1]);
        group.ProcessRcEvent(new Rc2Cl_ChangeGroupState() { m_state = (int)EGroupStateCommand.Join, m_accId = 4, m_name = "d" });
        Assert.Equal(4, group.Members[1].accountId);

        Assert.True(Login(""));
        List<int> states = new List<int>();
        m_rc.OnChangeGroupState += d => states.Add(d.m_state);
        Assert.Null(m_rc.Group);
        int iMember = m_server.AddGroupMember(m_rc.AccountId);
        Pump();
        Assert.Equal(m_rc.AccountId, m_rc.Group.Members[0].accountId);
        Assert.Equal(iMember, m_rc.Group.Members[1].accountId);
        // START needs a ready member.
        Assert.Equal(EOpRet.WRONG_STATE, Call(cb => Cl2Rc_GroupAction.SendRequest(m_rc, EGroupAction.START, cb)));
        Assert.Equal(EOpRet.SUCCESS, Call(cb => Cl2Rc_GroupAction.SendRequest(m_rc, EGroupAction.START_READ, cb)));
        Assert.True(m_rc.Group.Members[0].ready);
        Call(cb => Cl2Rc_GroupAction.SendRequest(m_rc, EGroupAction.START_NOT_READ, cb));
        Assert.False(m_rc.Group.Members[0].ready);
        m_server.SetMemberReady(iMember, true);
        Pump();
        Assert.True(m_rc.Group.Members[1].ready);
        Assert.Equal(EOpRet.SUCCESS, Call(cb => Cl2Rc_GroupAction.SendRequest(m_rc, EGroupAction.START, cb)));
        Assert.Equal((int)Group.State.LOADING, states.Last());

        string strLevel = null;
        m_rc.OnRequestJoinGame += (host, level) => strLevel = host + "/" + level;
        GameRequest.SendRequest(m_rc, m_rc.SelectedVechicleId);
        Pump();
        Assert.Equal("localhost:5056/Level1", strLevel);
    }

    [Fact]
    public void PurchasesChargeMoneyAndRefuseWhenShort()
    {
        Assert.True(Login(""));
        Account account = m_server.FindAccount(m_rc.AccountId);
        account.m_money = 0;
        IOperationHandler handler;
        Assert.Equal(EOpRet.NOT_ENOUGH_MONEY, Call(cb => m_rc.TryBuyVehicle(account.m_saleVehicleId, "", "", m_rc.SalesInfo.token, cb), out handler));
        Assert.False(((TryBuyVehicle.Handler)handler).Response.m_bSuccess);
        Assert.Single(m_rc.Items);

        account.m_money = 100000;
        Assert.Equal(EOpRet.SUCCESS, Call(cb => m_rc.TryBuyVehicle(account.m_saleVehicleId, "", "", m_rc.SalesInfo.token, cb)));
        Assert.Contains(m_rc.Items, i => i.vehicle_id.Value == m_rc.SalesInfo.vehicleId);
        Assert.Equal(EOpRet.SUCCESS, Call(cb => m_rc.TryBuyVehicle(-1, "", "", "", cb), out handler));
        int iDrawn = ((TryBuyVehicle.Handler)handler).Response.m_vehicleId;
        Assert.Equal(100000 - StaticDb.Instance.vehicle[m_rc.SalesInfo.vehicleId].price.Value - StaticDb.Instance.vehicle[iDrawn].price.Value, m_rc.Money);
        Assert.Equal(m_rc.Items.Count(), m_rc.Items.Select(i => i.vehicle_id.Value).Distinct().Count());

        // A store receipt credits once.
        Assert.False(m_rc.IsVip);
        Assert.Equal(EOpRet.SUCCESS, Call(cb => Cl2Rc_ConfirmPurchase.SendRequest(m_rc, "starter_pack", "r1", cb)));
        int iMoney = m_rc.Money;
        Assert.True(m_rc.IsVip);
        Assert.Equal(EOpRet.SUCCESS, Call(cb => Cl2Rc_ConfirmPurchase.SendRequest(m_rc, "starter_pack", "r1", cb)));
        Assert.Equal(iMoney, m_rc.Money);
    }

    [Fact]
    public void RewardsArePaidOnce()
    {
        Assert.True(Login(""));
        m_server.AddReward(m_rc.AccountId, Reseption.ERcReward.eRcReward_Default, 50, 5, 7);
        m_rc.Disconnect();
        Assert.True(Login(m_rc.AccessToken));
        Rc2Cl_HaveReward reward = Assert.Single(m_rc.Rewards);
        int iMoney = m_rc.Money;
        Assert.Equal(EOpRet.SUCCESS, Call(cb => Cl2Rc_GetReward.SendRequest(m_rc, reward.m_token, cb)));
        Assert.Equal(iMoney + 50, m_rc.Money);
        Assert.Empty(m_rc.Rewards);
        Assert.Equal(EOpRet.NOT_FOUND, Call(cb => Cl2Rc_GetReward.SendRequest(m_rc, reward.m_token, cb)));
    }

    [Fact]
    public void TopListBansAndLinkedAccounts()
    {
        Assert.True(Login(""));
        string strFirst = m_rc.AccessToken;
        IOperationHandler handler;
        Call(cb => Cl2Rc_TrySaveLoadAcc.SendRequest(m_rc, EAccSynchTypeGoogle, "g1", cb), out handler);
        Assert.Empty(((Cl2Rc_TrySaveLoadAcc.Handler)handler).Response.m_otherAccounts);
        m_server.FindAccount(m_rc.AccountId).m_xp = 30;
        m_rc.Disconnect();
        Assert.True(Login(""));
        Call(cb => Cl2Rc_TrySaveLoadAcc.SendRequest(m_rc, EAccSynchTypeGoogle, "g1", cb), out handler);
        Assert.Equal("Player1", ((Cl2Rc_TrySaveLoadAcc.Handler)handler).Response.m_otherAccounts[strFirst]);

        m_server.FindAccount(m_rc.AccountId).m_xp = 10;
        m_rc.Top5Info.TryUpdateData(m_rc);
        Pump();
        Assert.True(m_rc.Top5Info.Inited);
        Assert.Equal(2, m_rc.Top5Info.MyPos.pos);
        Assert.Equal("Player1", m_rc.Top5Info.RelativeTop.name);
        Assert.Equal(0, m_rc.Top5Info.RelativeBottom.xp);
        Assert.Null(m_rc.Top5Info.Top5[2]);

        m_rc.TryBanChat(3, "Player1", "hi", 2, 1);
        Pump();
        Assert.Equal("Player1", Assert.Single(m_server.Bans).m_userName);
    }

    private const MMO.Common.Operations.EAccSynchType EAccSynchTypeGoogle = MMO.Common.Operations.EAccSynchType.GOOGLE_PLAY_ID;
}
