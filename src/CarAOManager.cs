using System.Collections.Generic;

/// <summary>
/// The cars' ambient occlusion projectors active in the scene.
/// </summary>
public static class CarAOManager
{
	private static readonly List<ProjectOnRoad> projectors = new List<ProjectOnRoad>();

	public static void AddAO(ProjectOnRoad projector)
	{
		if (!projectors.Contains(projector))
		{
			projectors.Add(projector);
		}
	}

	public static void RemoveAO(ProjectOnRoad projector)
	{
		projectors.Remove(projector);
	}
}
