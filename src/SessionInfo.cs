using com.cyrevex.dragracing.protocol.common;
using UnityEngine;

/// <summary>
/// The online session's settings asset: where the support service listens, and who the player is
/// to the game servers.
/// </summary>
public class SessionInfo : ScriptableObject
{
    const string AssetName = "SessionInfo";

    static SessionInfo _instance;

    /// <summary>
    /// The settings asset, loaded when the game ships one; null while there is none.
    /// </summary>
    public static SessionInfo SafeInstance
    {
        get
        {
            if (_instance == null)
            {
                _instance = Resources.Load(AssetName) as SessionInfo;
            }

            return _instance;
        }
    }

    public static SessionInfo Instance
    {
        get
        {
            if (SafeInstance == null)//still null
            {
                _instance = CreateInstance<SessionInfo>();
            }

            return _instance;
        }
    }

    public string ServiceAddr;
    public int ServicePort;

    /// <summary>
    /// The platform account the player signed in with, or null when not signed in.
    /// </summary>
    public string SocialId()
    {
        return SocialHelper.instance.isSignIn ? SocialHelper.instance.userId : null;
    }

    public PlayerId GetPlayerId()
    {
        return new PlayerId();
    }
}
