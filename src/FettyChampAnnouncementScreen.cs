/*
 * Announcement screen counting down either to the championship's start or to its end. Each push
 * loads the character texture and each pop clears and unloads it, so loads and unloads stay
 * paired.
 */
using UnityEngine;

public class FettyChampAnnouncementScreen : IScreen
{
    [SerializeField]
    private GameObject remainRoot;

    [SerializeField]
    private GameObject endRoot;

    [SerializeField]
    private TimerContainer timer;

    [SerializeField]
    private UITexture personFettyTexure;

    /// <summary>
    /// Before the start this is the time until the start; after it, the time until the championship
    /// ends.
    /// </summary>
    private float seconds
    {
        get { return !Championship.Instance.Started ? Championship.Instance.StartsInSeconds : Championship.Instance.ChampionshipEndsInSeconds; }
    }

    public override void OnPush()
    {
        base.OnPush();

        Repaint();
    }

    private void Repaint()
    {
        personFettyTexure.mainTexture = ResourcesLoader.Load<Texture>("LoadingTextures/Char_Fetty_Wap");

        // remainRoot shows once the championship has started, endRoot before that.
        remainRoot.SetActive(Championship.Instance.Started);
        endRoot.SetActive(!Championship.Instance.Started);

        // A lambda is passed so the value is re-evaluated on each call, which also switches source
        // once the championship starts.
        timer.StartTimer(() => (int)seconds);
    }

    public override void OnPop()
    {
        base.OnPop();

        UnloadTexture(personFettyTexure);
    }

    private void UnloadTexture(UITexture uitexture)
    {
        var texture = uitexture.mainTexture;
        // The widget lets go of the texture before the asset is unloaded.
        uitexture.mainTexture = null;
        ResourcesLoader.UnloadAsset(texture);
    }
}
