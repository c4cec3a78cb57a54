/*
 * Marks a box-shaped trigger zone in front of the object. When the player's car or a rendering
 * camera enters it, OnTriger is raised with the matching ImpostorGroupContext as sender.
 * CreateContexts builds one context per camera slot by index. A context later passes that index to
 * SetSceneGameObjectsVisibility, so ImpostorManager toggles the scene objects stored through
 * SetSceneGameObjectIds. Contexts are not serialized; a single one is rebuilt after each
 * deserialization.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
[ExecuteInEditMode]
public class ImpostorGroup: MonoBehaviour, ISerializationCallbackReceiver
{
    [SerializeField]
    private bool _isCarTrigger;
    public event EventHandler OnTriger;
    
    [SerializeField, HideInInspector]
    private GameObject[] _impostors;
    [SerializeField]
    private ImpostorTarget[] _impostorTargets;

    private Impostor[] _impostorComponents;
    private int[] _sceneGameObjectIds;
    private int[] _carLayers;

    private ImpostorGroupContext[] _contexts;
    public ImpostorTarget[] ImpostorTargets
    {
        get
        {
            return _impostorTargets;
        }
        set
        {
            _impostorTargets = value;
        }
    }      

    public Impostor[] Impostors
    {
        get
        {
            if (_impostors != null)
            {
                // In edit mode the cache is rebuilt on every read, so changes to _impostors show
                // up at once; in play mode it is built once. If _impostors is null, the old cache,
                // possibly null, is returned.
                if (_impostorComponents == null || (!Application.isPlaying))
                {
                    _impostorComponents = new Impostor[_impostors.Length];
                    for (int i = 0; i < _impostors.Length; ++i)
                    {
                        _impostorComponents[i] = _impostors[i].GetComponent<Impostor>();
                    }
                }
            }
            
            return _impostorComponents;
        }
    }

    /// <summary>
    /// Replaces any earlier contexts. Each one starts hidden at once (alpha 0, no fade), and index
    /// i becomes its camera context index.
    /// </summary>
    public ImpostorGroupContext[] CreateContexts(int count)
    {
        _contexts = new ImpostorGroupContext[count];
        for (int i = 0; i < count; ++i)
        {
            _contexts[i] = new ImpostorGroupContext(this, i);
            _contexts[i].HideImpostors(false);
        }
        return _contexts;
    }

    public void SetSceneGameObjectsVisibility(int cameraContextIndex, bool visibility)
    {
        if (ImpostorManager.Instance)
        {
            ImpostorManager.Instance.SetSceneGameObjectsVisibility(cameraContextIndex, _sceneGameObjectIds, visibility);
        }
    }

    public void SetSceneGameObjectIds(int[] gameObjectIds)
    {
        _sceneGameObjectIds = gameObjectIds;
    }

    void ISerializationCallbackReceiver.OnBeforeSerialize()
    {        
    }

    void ISerializationCallbackReceiver.OnAfterDeserialize()
    {
        // Any count other than one is reset here to a single context, including contexts from an
        // earlier CreateContexts call with another count.
        if (_contexts == null || _contexts.Length != 1)
        {
            CreateContexts(1);
        }
    }

    void Awake()
    {
        GetComponent<Collider>().isTrigger = true;
    }

	void Start()
	{
        if (_isCarTrigger)
        {
            _carLayers = new[] { LayerMask.NameToLayer("Cars"), LayerMask.NameToLayer("CarNoTrafficCollision") };
        }

        BoxCollider collider = GetComponent<BoxCollider>();
        Vector3 size = collider.size;
        // Forces the trigger 10 units deep along local z with its center at z = 5, so it spans
        // local z 0 to 10 in front of the object; x and y sizes stay as authored.
        size.z = 10;
        collider.size = size;        
        Vector3 center = collider.center;
        center.z = size.z / 2;
        collider.center = center;
    }

    void OnTriggerEnter(Collider other)
    {
        ImpostorGroupContext context = null;

        if (_isCarTrigger)
        {
            // Only the player's car on one of the two car layers selects a context, and that is
            // always context 0.
            if (other.gameObject.layer == _carLayers[0] || other.gameObject.layer == _carLayers[1])
            {
                CarDragRace carDragRace = other.gameObject.GetComponent<CarDragRace>();
                if (carDragRace && carDragRace.isPlayerCar)
                {
                    context = _contexts[0];
                }
            }
        }
        else
        {
            Camera camera = other.gameObject.GetComponent<Camera>();
            if (camera && PostProcessor.instance)
            {
                // Each index is made the PostProcessor's active context so its camera can be
                // compared; whether or not it matches, the PostProcessor is left on the last index
                // tried.
                for (int i = 0; i < _contexts.Length; ++i)
                {
                    PostProcessor.instance.SelectActiveContext(i);
                    if (camera == PostProcessor.instance.activeCamera)
                    {
                        context = _contexts[i];
                        break;
                    }
                }
            }
        }

        if (context != null && OnTriger != null)
        {
            OnTriger(context, null);
        }
    }
}
