using System.Collections.Generic;

public static class RewardListExt
{
	/// <summary>
	/// A list of separate copies, so changes to them leave the source rewards as they are.
	/// </summary>
	public static List<Reward> Copy(this List<Reward> rewards)
	{
		var result = new List<Reward>(rewards.Count);
		foreach (var r in rewards)
			result.Add(r.Copy());
		return result;
	}
}
