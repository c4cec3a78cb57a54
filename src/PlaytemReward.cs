/*
 * Provides a ScriptableObject asset listing Playtem rewards, loaded by name on first access and
 * cached. RandomReward picks one entry uniformly and returns a new Reward constructed from it; for
 * four entries Random.Range yields an index from 0 to 3.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "PlaytemReward", menuName = "PlaytemReward")]
public class PlaytemReward : ScriptableObject
{
    private static PlaytemReward _instance;

    [SerializeField]
    private Reward[] rewards;

    public static PlaytemReward instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = ResourcesLoader.Load<PlaytemReward>("PlaytemReward");
            }
            return _instance;
        }
    }

    public Reward RandomReward
    {
        get
        {
            return new Reward(rewards[Random.Range(0, rewards.Length)]);
        }
    }
}
