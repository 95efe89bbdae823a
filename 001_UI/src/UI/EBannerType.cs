namespace UI
{
    /// <summary>
    /// What a promo banner advertises; PromoBannersManager acts on the pressed banner by its type.
    /// </summary>
    public enum EBannerType
    {
        eBannerType_VehiclePromo
    }
}
