/// <summary>
/// Reports whether an external music player is playing, and the check always returns false.
/// </summary>
public class ExternalMusicPlayer
{
    private static bool checkMusicPlayer()
    {
        return false;
    }

    public static bool isPlaying
    {
        get
        {
            return checkMusicPlayer();
        }
    }
}
