/*
 * Instantiates a prefab at runtime. Prefabs named in singletones share one reference-counted
 * instance, which sits under the most recently enabled link and goes back to the previous host
 * when that link is disabled. Any other prefab gets its own copy, parented to the link, which
 * takes over the link's local transform.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PrefabLink : MonoBehaviour
{
	class Instance
	{
		public GameObject obj;
        public int refCount;
        public Transform newParent;
        public List<Transform> enableStack = new List<Transform>();

		/// <summary>
		/// When the last link is gone, only the reference is dropped and the object is not
		/// destroyed here, so the next Awake creates a new one.
		/// </summary>
		public void DelRef()
		{	
			if( --refCount <= 0 )
			{
				obj = null;
                enableStack.Clear();
			}
		}
	}

    [SerializeField]
    GameObject _prefab;
    static Dictionary< string , Instance > singletones = new Dictionary<string, Instance>()
    {
        { "TopInfoDesk" , new Instance() },
        {"tvOSControl", new Instance() }
    };

	Instance singletoneRef;

	/// <summary>
	/// When true, Awake returns early and singletoneRef stays null, so the other callbacks do
	/// nothing either.
	/// </summary>
	public static bool ForcedDisabledRefs = false;

    void Awake()
    {
        if( ForcedDisabledRefs )
            return;

        if( singletones.TryGetValue( _prefab.name, out singletoneRef ) )
        {
            singletoneRef.refCount++;
            if( singletoneRef.obj == null )
            {
                singletoneRef.obj = (GameObject)Instantiate( _prefab );
                singletoneRef.obj.name = _prefab.name;
                singletoneRef.obj.SetActive( true );
            }
        }
        else
        {
            GameObject go = (GameObject)Instantiate( _prefab );
            go.name = _prefab.name;
            go.transform.parent = transform;
            // The copy takes the link's local transform and the link is reset to identity, so the
            // prefab ends up where the link was placed.
            go.transform.localScale    = transform.localScale;
            go.transform.localRotation = transform.localRotation;
            go.transform.localPosition = transform.localPosition;
            transform.localScale       = Vector3.one;
            transform.localRotation    = Quaternion.identity;
            transform.localPosition    = Vector3.zero;
            go.SetActive( true );

            foreach (ParticleSystemRenderer psr in GetComponentsInChildren<ParticleSystemRenderer>())
                psr.gameObject.AddComponent<ParticleSystemOptimizer>();
        }
    }

    private void SetTransform(Instance instance, Transform trs)
    {
        instance.obj.transform.parent = trs;
        instance.obj.transform.localScale = Vector3.one;
        instance.obj.transform.localRotation = Quaternion.identity;
        instance.obj.transform.localPosition = Vector3.zero;
        instance.newParent = null;

        // Switching the object off and on reruns its components' OnDisable and OnEnable after the
        // move.
        instance.obj.SetActive(false);
        instance.obj.SetActive(true);
    }

    void OnEnable()
    {
        if (singletoneRef != null)
        {
            // Hosts are kept in enable order and the last one holds the shared object; a repeated
            // entry is moved to the end.
            if (singletoneRef.enableStack.Contains(transform))
            {
                Debug.LogWarning("Duplicated transform!");
                singletoneRef.enableStack.Remove(transform);
            }
            singletoneRef.enableStack.Add(transform); 
            SetTransform(singletoneRef, transform);
        }
    }

    void LateUpdate()
    {
        if (singletoneRef != null && singletoneRef.newParent)
        { 
            SetTransform(singletoneRef, singletoneRef.newParent);
            singletoneRef.newParent = null;
        }
    }

    void OnDisable()
    {
        if (singletoneRef != null)
        {
            // If the disabled link held the object, the previous host is queued in newParent and
            // applied in LateUpdate by a link that is still enabled.
            bool was_shown = MicroLinq.Last(singletoneRef.enableStack) == transform;
            singletoneRef.enableStack.Remove(transform);

            if (was_shown)
                singletoneRef.newParent = MicroLinq.Last(singletoneRef.enableStack);
        }
    }

    void OnDestroy()
    {
        if( singletoneRef != null )
        {
            singletoneRef.DelRef();
        }
    }
}
