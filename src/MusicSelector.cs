/*
 * Picks the music prefab for the current race type when the object wakes. The race type comes from
 * Settings.Instance.levelData, or is Drag when there is no level data. If no matching prefab is
 * instantiated, the MusicController on this object is enabled instead, which pushes it onto
 * MusicPlayer's stack.
 */
using System.Collections.Generic;
using UnityEngine;

public class MusicSelector : MonoBehaviour
{
    [System.Serializable]
    public class MusicPrefab
    {
        public LevelData.RaceType raceLevel;
        public GameObject musicToLoad;
    }
    public List<MusicPrefab> prefabs;

	// Use this for initialization
	void Awake ()
    {
        var level = LevelData.RaceType.Drag;
        if(Settings.Instance.levelData)
        {
            level = Settings.Instance.levelData.raceType;
        }
        MusicPrefab prefab = null;
        // The loop has no break, so when several entries share a race type the last one wins.
        foreach(var it in prefabs)
        {
            if (it.raceLevel == level)
            {
                prefab = it;
            }
        }

        GameObject instance = null;
        if (prefab!=null && prefab.musicToLoad)
        {
            instance = GameObject.Instantiate(prefab.musicToLoad) as GameObject;
        }
        if(!instance)
        {
            var controller = GetComponent<MusicController>();
            if(controller)
            {
                controller.enabled = true;
            }
        }
    }
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    void Start()
    {
    }
}
