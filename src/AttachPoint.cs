/*
 * Keeps a static registry of named anchor transforms, and on Awake shifts each anchor by a
 * fraction of its displacement that shrinks as the screen widens from 4:3 towards 16:9. Other code
 * looks anchors up by game object name through GetTransformByName. GetAngle turns an anchor's x
 * position, relative to every registered anchor, into an angle between minAngle and maxAngle.
 * OnDestroy removes entries and drops the dictionary once it is empty, so the next Awake recreates
 * it.
 */
using System.Collections.Generic;
using UnityEngine;

public class AttachPoint : MonoBehaviour
{
    /// <summary>
    /// Keyed by game object name, so two anchors with the same name cannot both be registered.
    /// </summary>
    static Dictionary<string, Transform> nameToTransform = null;
    public Vector3 displacement;
 
 	static public float minAngle = 57.0f;
 	static public float maxAngle = 80.0f;
    
    void Awake()
    {
        if( nameToTransform == null )
        {
            nameToTransform = new Dictionary<string, Transform>();
        }

        // A duplicate name logs an error and returns before the position shift, so that object
        // stays unmoved and unregistered.
        if( nameToTransform.ContainsKey(name) )
        {
            Debug.LogError( "AttachPoint error! Game Object "+name+" already registered!");
            return;
        }

        var pos = transform.position;
        // The factor is 1 at 4:3 or narrower and 0 at 16:9 or wider; at 3:2 it is (1.778 - 1.5) /
        // 0.444 ≈ 0.625 of the displacement.
        pos += displacement * Mathf.Max(0f, (16f/9f - Mathf.Max((float)Screen.width/Screen.height, 4f/3f)) / (16f/9f - 4f/3f) );
        transform.position = pos;

        nameToTransform.Add(name, transform);
    }
    
    void OnDestroy()
    {
        if( nameToTransform != null )
        {
            nameToTransform.Remove(name);
        }
        
        if( nameToTransform != null && nameToTransform.Count == 0 )
        {
            nameToTransform = null;
        }
    }
 
    static public Transform GetTransformByName(string nameTransform)
    {
        Transform transform_ = null;
        if( nameToTransform != null )
        {
            nameToTransform.TryGetValue(nameTransform, out transform_);
        }
        
        return transform_;
    }
 
    /// <summary>
    /// Returns 0 and logs an error when the name is not registered.
    /// </summary>
    static public float GetAngle( string nameTS )
    {
        float angle = 0.0f;
 
        Transform ts = AttachPoint.GetTransformByName(nameTS);
      
        if( ts != null )
        {
 			float minPos = 1000.0f;
 			float maxPos = -1000.0f;

        	foreach( Transform itr in nameToTransform.Values )
        	{
 				minPos = (itr.transform.position.x < minPos) ? itr.transform.position.x : minPos;
				maxPos = (itr.transform.position.x > maxPos) ? itr.transform.position.x : maxPos;
        	}
 
	        if( ts.position.x > maxPos )
	        {
	            angle = maxAngle;
	        }
	        else
	        if( ts.position.x <= minPos )
	        {
	            angle = minAngle;
	        }
	        else
	        {
				// Linear mapping across the registered x range: with anchors from x -2 to 2, an
				// anchor at x 0 gets 57 + 23 × 0.5 = 68.5 degrees.
				angle = minAngle + (maxAngle - minAngle) * (ts.position.x - minPos) / (maxPos - minPos);

	        }

	    } else
	    {
	    	Debug.LogError( nameTS+" not found!" );
	    }
 
        return angle;
    }
    
	/// <summary>
	/// Draws the full, unscaled displacement in the editor, from the current position to the point
	/// a 4:3 screen would use.
	/// </summary>
	void OnDrawGizmos()
    {
        Gizmos.color = Color.magenta;
        Gizmos.DrawSphere(transform.position, 0.025f);
        
        var p = transform.position;
        p += displacement;
        
        Gizmos.color = Color.black;
        Gizmos.DrawSphere(p, 0.01f);
        Gizmos.DrawLine(transform.position, p);
    }
}
