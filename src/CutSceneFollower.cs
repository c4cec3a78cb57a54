/*
 * Plays a flyover cutscene on the controlled transform, which defaults to the main camera, once
 * any loading has finished. When the flyover completes it reports StartFlyOverEnd and marks itself
 * ready. A skipable follower reports ready from the start and stops the flyover when disabled.
 */
using UnityEngine;
using dependency;

public class CutSceneFollower : FollowerBase
{
    public CutSceneCameraFlyover cutScene;
    public bool skipable = false;

    private bool ready = false;
    public override bool IsReady() { return skipable || ready; }

    void Awake()
    {
        ready = false;
        if (controlled == null)
        {
            controlled = Camera.main.transform;
        }
    }

    void Start()
    {
        // While loading is in progress, the flyover waits until loading finishes, and is
        // removed from that event afterwards.
        if (LoadingScreen.loadingInProgress)
        {
            LoadingScreen.onLoadFinish += Init;
        }
        else
        {
            Init();
        }
    }

    void Init()
    {
        // Unsubscribing here makes a later load finish not restart the flyover; removing an
        // unadded handler from a C# event is harmless.
        LoadingScreen.onLoadFinish -= Init;
        cutScene.StartCutScene(controlled, () =>
        {
            StagesManager.ProcessEvent(StageBase.StageEvent.StartFlyOverEnd);
            ready = true;
        });
    }

    void OnDestroy()
    {
        // Removes the handler if the object is destroyed before loading ends.
        LoadingScreen.onLoadFinish -= Init;
    }

    void OnDisable()
    {
        if (skipable)
        {
            cutScene.enabled = false;
        }
    }
}
