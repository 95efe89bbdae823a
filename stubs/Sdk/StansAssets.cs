// Stand-in for Stan's Assets (Ultimate Mobile / Android Native): singleton base, sign-in, Google Play player (id kept in PlayerPrefs "GooglePlayerId", generated once when missing) and sharing.
using UnityEngine;

namespace SA.Common.Pattern
{
    public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T s_instance;

        /// <summary>
        /// The one instance; created on a new GameObject kept across scene loads when none is alive.
        /// </summary>
        public static T Instance
        {
            get
            {
                if (s_instance == null)
                {
                    var go = new GameObject(typeof(T).Name);
                    s_instance = go.AddComponent<T>();
                    DontDestroyOnLoad(go);
                }
                return s_instance;
            }
        }
    }
}

public class UM_GameServiceManager : SA.Common.Pattern.Singleton<UM_GameServiceManager>
{
    public static event System.Action OnPlayerConnected;

    bool m_bConnecting;
    public bool IsConnected { get; private set; }

    /// <summary>
    /// Signs in: the player is connected on the next frame, then OnPlayerConnected is raised.
    /// </summary>
    public void Connect()
    {
        if (IsConnected || m_bConnecting)
        {
            return;
        }
        m_bConnecting = true;
        UnityEngine.StandIn.NextFrame(() =>
        {
            if (this == null)
            {
                return;
            }
            m_bConnecting = false;
            IsConnected = true;
            GooglePlayManager.Instance.SetPlayer();
            System.Console.WriteLine("[GameServices] connected as " + GooglePlayManager.Instance.player.playerId);
            if (OnPlayerConnected != null)
            {
                OnPlayerConnected();
            }
        });
    }

    public void ShowAchievementsUI()
    {
        System.Console.WriteLine("[GameServices] achievements UI" + (IsConnected ? "" : " (not connected)"));
    }
}

public class GooglePlayerTemplate
{
    public string playerId { get; private set; }
    public GooglePlayerTemplate(string strId) { playerId = strId; }
}

public class GooglePlayManager : SA.Common.Pattern.Singleton<GooglePlayManager>
{
    public const string PLAYER_ID_KEY = "GooglePlayerId";

    /// <summary>
    /// The signed-in player; null until UM_GameServiceManager connects.
    /// </summary>
    public GooglePlayerTemplate player { get; private set; }

    internal void SetPlayer()
    {
        string strId = PlayerPrefs.GetString(PLAYER_ID_KEY, string.Empty);
        if (string.IsNullOrEmpty(strId))
        {
            strId = "gp_" + System.Guid.NewGuid().ToString("N");
            PlayerPrefs.SetString(PLAYER_ID_KEY, strId);
            PlayerPrefs.Save();
        }
        player = new GooglePlayerTemplate(strId);
    }
}

public static class UM_ShareUtility
{
    /// <summary>
    /// The last share, kept for the tests to read.
    /// </summary>
    public static string LastMessage { get; private set; }
    public static Texture2D LastTexture { get; private set; }
    public static int ShareCount { get; private set; }

    public static void ShareMedia(string caption, string message, Texture2D texture)
    {
        LastMessage = message;
        LastTexture = texture;
        ShareCount++;
        System.Console.WriteLine("[Share] \"" + caption + "\" \"" + message + "\"" + (texture != null ? " image " + texture.width + "x" + texture.height : ""));
    }
}
