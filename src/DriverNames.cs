/*
 * Builds random driver names by picking one entry from each of two name lists and passing each
 * part through the locale processor. Setting a seed makes the sequence repeatable.
 */
using System.Collections.Generic;
using UnityEngine;

public class DriverNames : MonoBehaviour 
{
	public string playerName = string.Empty;

	public List<string> fixedNames = new List<string>();
	
	[Header("Random names")]
	public List<string> firstNames = new List<string>();
	public List<string> secondNames = new List<string>();

	System.Random randomizer = new System.Random();

	public void SetSeed(int seed)
	{
		randomizer = new System.Random(seed);
	}

	public string GetRandomName()
	{
		// An empty list gives an empty part, so the result can be just a name with a leading or
		// trailing space.
		string firstName = (firstNames.Count > 0) ? firstNames[randomizer.Next(0, firstNames.Count)] : string.Empty;
		string secondName = (secondNames.Count > 0) ? secondNames[randomizer.Next(0, secondNames.Count)] : string.Empty;

		return string.Format("{0} {1}",  LocaleContainer.Process(firstName), LocaleContainer.Process(secondName));
	}
	
	public List<string> GetRandomNames(int count, int seed = 0)
	{
		// A seed of 0 keeps the current generator instead of reseeding, so 0 cannot serve as a
		// repeatable seed.
		if(seed != 0)
		{
			SetSeed(seed);
		}

		List<string> result = new List<string>();
		for(int i = 0; i < count; ++i)
		{
			result.Add(GetRandomName());
		}

		return result;
	}
}
