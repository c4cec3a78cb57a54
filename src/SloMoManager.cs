/*
 * Slows the game by setting Time.timeScale and Time.fixedDeltaTime together through a hidden
 * singleton that is created on first use. Each requester registers a scale under its own object
 * key, and the smallest scale, capped at 1, is applied. Force sets a scale directly, and
 * ForceDeactivate holds normal speed until it is released. Every change calls Race.UpdatePitch,
 * and split-screen mode ignores most calls.
 */
using System.Collections.Generic;
using UnityEngine;

public class SloMoManager : MonoBehaviour
{
	static private SloMoManager instance;
	
	private bool forcedDeactivate = false;

    /// <summary>
    /// A request of 0.5 and one of 0.2 together run the game at 0.2.
    /// </summary>
    private Dictionary< object , float > slomos = new Dictionary< object, float >();
	private float current = 1;
	
	/// <summary>
	/// Replaced at creation by the Time.fixedDeltaTime in effect at that moment, which every later
	/// scale multiplies.
	/// </summary>
	private float defaultFixed = 0.016f;
	
	static public bool Get( Component c, out float timeScale )
	{
		if( instance != null && instance.slomos.ContainsKey( c ) )
		{
			timeScale = instance.slomos[c];
			return true;
		}
		
		timeScale = 0f;
		return false;
	}
	
	static public void Set( object c, float timeScale , bool forceForSplit = false )
	{
		if( !forceForSplit && Settings.SplitScreen )
			return;

		if( instance == null )
		{
			instance = new GameObject( "__SloMoManager" ).AddComponent<SloMoManager>();
			instance.defaultFixed = Time.fixedDeltaTime;
		}
		
		instance.slomos[c] = timeScale;
		instance.SetTimeScale();
	}
	
	static public void Force( float ts )
	{
		if( Settings.SplitScreen )
			return;
		
		if( instance == null )
		{
			instance = new GameObject( "__SloMoManager" ).AddComponent<SloMoManager>();
			instance.defaultFixed = Time.fixedDeltaTime;
		}

		if( instance.forcedDeactivate )
			return;
		
		// Bypasses the request list; the next Set or Reset recomputes the scale from the list and
		// replaces this one.
		Time.fixedDeltaTime = instance.defaultFixed*ts;
		Time.timeScale = ts;
		instance.current = ts;
		
		Race.UpdatePitch();
	}

	static public void ForceDeactivate( bool state = true )
	{
        if( Settings.SplitScreen )
            return;

		if( instance == null )
		{
			instance = new GameObject( "__SloMoManager" ).AddComponent<SloMoManager>();
			instance.defaultFixed = Time.fixedDeltaTime;
		}

		instance.forcedDeactivate = state;
		if( state )
		{	
			Time.timeScale = 1;
			instance.current = 1;
			Time.fixedDeltaTime = instance.defaultFixed;
			Race.UpdatePitch();
		}
	}
	
	static public void ResetAll()
	{
		if( instance == null )
			return;

		instance.slomos.Clear();

		Time.timeScale = 1.0f;
		instance.current = 1.0f;
		Time.fixedDeltaTime = instance.defaultFixed;
		Race.UpdatePitch();
	}
	
	static public void Reset( object c, bool forceForSplit = false )
	{
		if( !forceForSplit && Settings.SplitScreen )
			return;

		if( instance == null )
			return;

        if (instance.slomos.Remove(c))
			instance.SetTimeScale();
	}
	
	/// <summary>
	/// With no requests the minimum stays 1, which restores normal speed; the physics step shrinks
	/// along with the scale, so a default of 0.016 at 0.2 becomes 0.0032.
	/// </summary>
	private void SetTimeScale()
	{
		if( instance.forcedDeactivate )
			return;

		float mintimescale = 1.0f;
		foreach( float t in slomos.Values )
            mintimescale = Mathf.Min( mintimescale , t );

        Time.fixedDeltaTime = defaultFixed*mintimescale;
        Time.timeScale      = mintimescale;
        current             = mintimescale;

		Race.UpdatePitch();
	}

    /// <summary>
    /// Restores normal time if a reduced scale is still applied when this object is destroyed.
    /// </summary>
    void OnDestroy()
    {
        if( current < 1.0f )
        {
            Time.fixedDeltaTime = defaultFixed;
            Time.timeScale      = 1.0f;

			Race.UpdatePitch();

            slomos.Clear();
        }

		// Clearing the static reference lets the next Set, Force or ForceDeactivate create a new
		// manager.
		instance = null;
    }
}
