/// <summary>
/// Shows one banner while a loading screen is up: AdMob first, and Audience Network when AdMob has
/// no ad; a provider that fails is hidden again.
/// </summary>
public static class AdBannerManager
{
    public static void Show()
    {
        Hide();
        AdMobManager.onShow += OnAdMobShow;
        AdMobManager.ShowBanner();
    }

    public static void Hide()
    {
        AdMobManager.onShow -= OnAdMobShow;
        AudienceNetworkBanner.onShow -= OnAudienceNetworkShow;
        AdMobManager.HideBanner();
        AudienceNetworkBanner.HideBanner();
    }

    static void OnAdMobShow(bool shown)
    {
        AdMobManager.onShow -= OnAdMobShow;
        if (!shown)
        {
            AdMobManager.HideBanner();
            AudienceNetworkBanner.onShow += OnAudienceNetworkShow;
            AudienceNetworkBanner.ShowBanner();
        }
    }

    static void OnAudienceNetworkShow(bool shown)
    {
        AudienceNetworkBanner.onShow -= OnAudienceNetworkShow;
        if (!shown)
            AudienceNetworkBanner.HideBanner();
    }
}
