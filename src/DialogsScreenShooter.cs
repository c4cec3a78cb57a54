/*
 * Takes a screenshot of every page of every comics screen in the listed level sequences. Start
 * walks each sequence's levels and runs ProcessComics for the start, lose, restart and win comics
 * in turn, waiting for each to finish. ProcessComics spawns the comics screen, shoots a frame,
 * then keeps advancing the text and shooting until ForceNextText returns false.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

class DialogsScreenShooter : MonoBehaviour
{
	string comicsName;
	int id;
	int id_main;
	
	public List<LevelsSequence> sequences = new List<LevelsSequence>();

	void OnNext()
	{
		if(!Directory.Exists("Screens"))
			Directory.CreateDirectory("Screens");
		
		// Names come from the global id_main counter, the comics name and the per-comics id, for
		// example "7_Level1_Start2.png".
		Application.CaptureScreenshot("Screens/" + id_main + "_" + comicsName + id + ".png" );
		++id;
		++id_main;
	}

	IEnumerator ProcessComics( LevelData levelData, LevelData.Comics comics, string name )
	{
		// Empty comics yield no screen and no files, and id is not reset.
		if( comics == null || comics.phrases.Count == 0 )
			yield break;
		GameObject go = Instantiate(comics.screen);
		LoadingScreen ls = go.GetComponent<LoadingScreen>();
		if( ls == null )
			ls = go.AddComponent<LoadingScreen>();
		ls.chapterName = levelData.levelsSequence != null ? levelData.levelsSequence.chapterName : string.Empty;
		ls.raceName = levelData.raceTitle;
		ls.comics = comics;
		
		comicsName = name;
		id = 0;
		
		ls.StartScreenShoots();
		yield return null; // coroutine should wait until two frames
		OnNext();
		yield return null; yield return null;
		while( ls.ForceNextText() )
		{
			yield return null;
			OnNext();
			yield return null; yield return null;
		}
		
		Destroy(go);
	}
	
	IEnumerator Start () 
	{
		foreach( LevelsSequence seq in sequences )
		{
			foreach( LevelData ld in seq.levelsSequence )
			{
				yield return StartCoroutine( ProcessComics(ld, ld.comics, ld.name+"_Start") );
				yield return StartCoroutine( ProcessComics(ld, ld.comicsOnLose, ld.name+"_Lose") );
				yield return StartCoroutine( ProcessComics(ld, ld.comicsShort, ld.name+"_Restart") );
				yield return StartCoroutine( ProcessComics(ld, ld.comicsOnWin, ld.name+"_Win") );
			}
		}
	}

	void Update () {
	}
}
