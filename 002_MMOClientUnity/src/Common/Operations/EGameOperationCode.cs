namespace MMO.Common.Operations
{
    /// <summary>
    /// Operations the client sends to the game server.
    /// </summary>
    public enum EGameOperationCode : byte
    {
        EnterWorld = 1,
        Move,
        LookTo,
        ChangeWeaponState,
        TryAttack,
        CreateExplosion,
        AiRequest,
        TryChangeVehicle,
        EquipWeapon,
        TrySpawn,
        SendEmojiMessage
    }

    /// <summary>
    /// Events the game server sends to the client; the payload types are in MMO.Common.NetData.
    /// </summary>
    public enum EGameEventCode : byte
    {
        ItemAdded = 1,
        /// <summary>Payload: the item id (int).</summary>
        ItemRemoved,
        ItemMoved,
        ItemLookTo,
        ItemState,
        ItemProperty,
        ItemVisibility,
        WeaponState,
        BulletCast,
        Emoji,
        Interactor,
        SceneObject,
        Rules,
        GameEnd
    }
}
