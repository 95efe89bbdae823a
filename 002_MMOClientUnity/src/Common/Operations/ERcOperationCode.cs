namespace MMO.Common.Operations
{
    /// <summary>
    /// Operations the client sends to the reception server.
    /// </summary>
    public enum ERcOperationCode : byte
    {
        Login = 1,
        GameRequest,
        GroupAction,
        GetReward,
        TrySaveLoadAcc,
        TryBuyVehicle,
        ConfirmPurchase,
        GetTop5,
        BanChat
    }

    /// <summary>
    /// Events the reception server sends to the client.
    /// </summary>
    public enum ERcEventCode : byte
    {
        AccountInfo = 1,
        ChangeGroupState,
        HaveReward,
        JoinGame,
        ChatMessage
    }
}
