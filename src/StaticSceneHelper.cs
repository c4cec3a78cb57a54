using UnityEngine;

/// <summary>
/// Marks a camera that draws the optimized static scene. ManualRendarable is set on cameras that
/// are rendered by hand (Camera.Render) instead of each frame by the engine.
/// </summary>
public class StaticSceneHelper : MonoBehaviour
{
	public bool ManualRendarable;
}
