/*
 * Exposes two animation clips set in the inspector and registers itself in the dependency
 * container only when the level starts with the Launch type.
 */
using UnityEngine;
using dependency;

public class DragCameraAnimationSelector : MonoBehaviour
{
    public AnimationClip dragCameraBaseClip { get { return _dragCameraBaseClip; } }
    public AnimationClip cutSceneFinalClip { get { return _cutSceneFinalClip; } }

    [SerializeField] private AnimationClip _dragCameraBaseClip;
    [SerializeField] private AnimationClip _cutSceneFinalClip;

	void Awake ()
	{
	    if (Settings.Instance.levelData != null && Settings.Instance.levelData.startType == LevelData.StartType.Launch)
	        this.RegisterDependency (string.Empty);
	}
}
