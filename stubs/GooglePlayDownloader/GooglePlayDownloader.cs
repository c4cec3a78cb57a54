// Stand-in for the Google Play expansion-file downloader: not running on Android, so no expansion file is needed and there is no package version code (0).
public static class GooglePlayDownloader
{
    public static int GetVersion()
    {
        return 0;
    }
}
