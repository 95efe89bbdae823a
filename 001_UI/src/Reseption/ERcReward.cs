namespace Reseption
{
    /// <summary>
    /// Kind of reward, the value of Rc2Cl_HaveReward.m_type.
    /// </summary>
    public enum ERcReward
    {
        eRcReward_Default,
        eRcReward_Ads
    }
}
