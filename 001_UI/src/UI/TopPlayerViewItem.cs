using System;
using UnityEngine.UI;

namespace UI
{
    /// <summary>
    /// One leaderboard row of TopPlayerView: the texts it fills with position, name and xp.
    /// </summary>
    [Serializable]
    public class TopPlayerViewItem
    {
        public Text m_name;
        public Text m_position;
        public Text m_xp;
    }
}
