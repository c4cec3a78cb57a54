/*
 * Draws distant scenery as batched impostor quads, with one batch per camera context. Awake loads
 * the SD or HD atlas and builds the material, then gives every renderer under each group's targets
 * a scene-object id. OnEnable then builds the per-camera contexts: a hidden batch object, a
 * dynamic mesh, one group context per ImpostorGroup and per-object visibility flags. Enable
 * subscribes to group triggers and makes each camera's first group current, and a trigger moves
 * that camera on to the next group in list order. Each LateUpdate merges up to two visible groups
 * into the camera's mesh, and SetSceneGameObjectsVisibility moves scene objects between camera
 * layers.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class ImpostorManager : MonoBehaviour {
    /// <summary>
    /// This is the capacity of one batch mesh. Each impostor uses four vertices and six indices, so
    /// the scratch arrays hold 160 vertices and the index buffer 240.
    /// </summary>
    private const int MaxImpostorCount = 40;
    
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so the manager that woke last is the one exposed.
    /// </summary>
    private static ImpostorManager _instance = null;
    public static ImpostorManager Instance {
        get {
            return _instance;
        }
        private set {
            _instance = value;
        }
    }
    [SerializeField]
    private List<ImpostorGroup> _impostorGroups;
    public List<ImpostorGroup> ImpostorGroups {
        get {
            return _impostorGroups;
        }
        set {
            _impostorGroups = value;
        }
    }
    private bool _enabled;
    
    /// <summary>
    /// Shared buffers that are filled for one context at a time in RenderImpostorsBatch and then
    /// handed to that context's mesh. They are static, so all manager instances share them.
    /// </summary>
    static Vector3[] _verticesScratch = new Vector3[MaxImpostorCount * 4];
    static Vector2[] _texcoordsScratch = new Vector2[MaxImpostorCount * 4];
    static Color32[] _colorsScratch = new Color32[MaxImpostorCount * 4];
    
    private Texture2D _atlas;
    private Texture2D _atlasAlpha;
    private Material _material;
    /// <summary>
    /// Looked up once and kept in a static field for every later instance.
    /// </summary>
    private static Shader ImpostorShader = null;
    
    /// <summary>
    /// Per-camera rendering state. The group contexts are indexed in the same order as
    /// _impostorGroups, and sceneVisibility is indexed by scene-object id.
    /// </summary>
    class Context {
        public GameObject impostorBatchGameObject;
        public MeshFilter impostorBatchMeshFilter;
        public DynamicMesh mesh;
        public ImpostorGroupContext[] impostorGroupContexts;
		public bool[] sceneVisibility;
        
        /// <summary>
        /// The group this camera is currently in; the trigger handler advances it.
        /// </summary>
        public ImpostorGroupContext currentImpostorGroupContext;

        /// <summary>
        /// Called from ReleaseGfxResources to free the batch object and its mesh.
        /// </summary>
        public void Cleanup() {
            DestroyImmediate(impostorBatchGameObject);
            mesh.DestroyImmediate();
        }
    }
    
    private Context[] _contextArray;
    
    /// <summary>
    /// A renderer-bearing object collected from the impostor targets. Its renderer is the
    /// MeshRenderer, which is null when the object carries some other kind of renderer.
    /// </summary>
    struct SceneObject {
        public GameObject gameObject;
        public MeshRenderer renderer;
    }
    /// <summary>
    /// Indexed by scene-object id, with each distinct GameObject appearing once.
    /// </summary>
    private List<SceneObject> _sceneGameObjects;
    
    /// <summary>
    /// Fixed-capacity append buffer reused every frame. Clear only resets the count and leaves old
    /// references in the array, and Push does no bounds check against MaxImpostorCount.
    /// </summary>
    class ImpostorQueue {
        private int insertIndex;
        public Impostor[] impostors = new Impostor[MaxImpostorCount];
        public int Count {
            get {
                return insertIndex;
            }
        }
        public void Push(Impostor impostor) {
            impostors[insertIndex] = impostor;
            insertIndex++;
        }
        public void Clear() {
            insertIndex = 0;
        }
    }
    
    /// <summary>
    /// Queues for the first and second visible group. Front queues take a group's impostors until
    /// its segment index first drops, and back queues take the rest.
    /// </summary>
    static ImpostorQueue _impostorGroup1_front = new ImpostorQueue();
    static ImpostorQueue _impostorGroup1_back = new ImpostorQueue();
    static ImpostorQueue _impostorGroup2_front = new ImpostorQueue();
    static ImpostorQueue _impostorGroup2_back = new ImpostorQueue();
    
    // Active ImpostorGroup object per camera
    private GameObject[] _currentImpostorGroups = new GameObject[2];
    /// <summary>
    /// Refills the reused two-slot array with each context's current group GameObject. A slot stays
    /// null when there is no context array or only one context.
    /// </summary>
    public GameObject[] CurrentImpostorGroups {
        get {
            _currentImpostorGroups[0] = null;
            _currentImpostorGroups[1] = null;
            if (_contextArray != null) {
                for (int i = 0; i < _contextArray.Length; i++) {
                    _currentImpostorGroups[i] = _contextArray[i].currentImpostorGroupContext.owner.gameObject;
                }
            }
            
            return _currentImpostorGroups;
        }
    }
    
    /// <summary>
    /// Sorts the visible groups' impostors into four queues, merges them into the scratch buffers
    /// by segment index, and uploads the result to the context's mesh.
    /// </summary>
    void RenderImpostorsBatch(Context context) {
        
        // We always render maximum 2 ImpostorGroup objects - previous and current
        ImpostorGroupContext impostorGroupContextFront = null;
        ImpostorGroupContext impostorGroupContextBack = null;
        
        _impostorGroup1_front.Clear();
        _impostorGroup1_back.Clear();
        _impostorGroup2_front.Clear();
        _impostorGroup2_back.Clear();

        // Group impostors preserving render order
        foreach (ImpostorGroupContext groupContext in context.impostorGroupContexts) {
            // Skip invisible active ImpostorGroup
            if (!groupContext.isVisible) {
                continue;
            }

            // The first visible group becomes front and the second becomes back. A third is
            // logged, but its impostors still go into the second group's queues and are drawn with
            // the back colour.
            if (impostorGroupContextFront == null) {
                impostorGroupContextFront = groupContext;
            } else if (impostorGroupContextBack == null) {
                impostorGroupContextBack = groupContext;
            } else {
                Debug.LogError("More than 2 impostor groups provided for rendering. Unexpected situation!");
            }
            
            // Impostors are expected in rising segment order. Once the index decreases, the rest
            // go to the back queue and stay there. For example, indices 3, 5, 7, 1, 2 put 3, 5, 7
            // in front and 1, 2 in back.
            ImpostorQueue queue = impostorGroupContextBack != null ? _impostorGroup2_front : _impostorGroup1_front;
            int prevImpostorGroupIndex = -1;
            foreach (Impostor impostor in groupContext.owner.Impostors) {
                if (prevImpostorGroupIndex > impostor.SegmentIndex) {
                    queue = impostorGroupContextBack != null ? _impostorGroup2_back : _impostorGroup1_back;
                }
                prevImpostorGroupIndex = impostor.SegmentIndex;
                queue.Push(impostor);
            }
            
        }
        
        int writeIndex = 0; // index of current impostor (vertex buffer pos) that will be rendered
        
        int i1f = _impostorGroup1_front.Count - 1; // current impostor index in ImpostorGroup1 front queue (iteration is reversed)
        int i2f = _impostorGroup2_front.Count - 1; // current impostor index in ImpostorGroup2 front queue (iteration is reversed)
        
        // Push impostors from front queues to dynamic mesh
        while (i1f >= 0 || i2f >= 0) {
            // Front queues are merged from their ends, highest segment index first, with ties
            // going to the first group. For example, fronts [2,6] and [4] are written as 6, 4, 2.
            // The back group's colour is read only when its queue is non-empty, so a single
            // visible group never touches the null back context.
            if (i1f >= 0 && (i2f < 0 || _impostorGroup1_front.impostors[i1f].SegmentIndex >= _impostorGroup2_front.impostors[i2f].SegmentIndex)) {
                _impostorGroup1_front.impostors[i1f].PushQuad(impostorGroupContextFront.color, _verticesScratch, _texcoordsScratch, _colorsScratch, ref writeIndex);
                i1f--;
            } else {
                _impostorGroup2_front.impostors[i2f].PushQuad(impostorGroupContextBack.color, _verticesScratch, _texcoordsScratch, _colorsScratch, ref writeIndex);
                i2f--;
            }
        }

        // Push impostors from back queues to dynamic mesh
        int i1b = 0; // current impostor index in ImpostorGroup1 back queue (iteration is normal)
        int i2b = 0; // current impostor index in ImpostorGroup2 back queue (iteration is normal)
        
        while (i1b < _impostorGroup1_back.Count || i2b < _impostorGroup2_back.Count) {
            // Back queues are walked from their starts with the same rule: the larger head segment
            // index is written first, and ties go to group one.
            if (i1b < _impostorGroup1_back.Count && (i2b >= _impostorGroup2_back.Count || _impostorGroup1_back.impostors[i1b].SegmentIndex >= _impostorGroup2_back.impostors[i2b].SegmentIndex)) {
                _impostorGroup1_back.impostors[i1b].PushQuad(impostorGroupContextFront.color, _verticesScratch, _texcoordsScratch, _colorsScratch, ref writeIndex);
                i1b++;
            } else {
                _impostorGroup2_back.impostors[i2b].PushQuad(impostorGroupContextBack.color, _verticesScratch, _texcoordsScratch, _colorsScratch, ref writeIndex);
                i2b++;
            }

        }
        
        // Clear rest of the buffer
        for (int iVert = writeIndex; iVert < MaxImpostorCount * 4; iVert++) {
            _verticesScratch[iVert] = Vector3.zero;
        }     
        
        // The swap happens before the three uploads, and the mesh filter receives mesh.current as
        // it stands after them.
        context.mesh.Swap();
        context.mesh.SetDynamicVertices(_verticesScratch);
        context.mesh.SetDynamicUv0(_texcoordsScratch);
        context.mesh.SetDynamicColors(_colorsScratch);
        
        context.impostorBatchMeshFilter.sharedMesh = context.mesh.current;
    }

    /// <summary>
    /// Group contexts advance only in play mode. The batch is still rebuilt in edit mode because
    /// the component runs there too, and it relies on OnEnable having created _contextArray.
    /// </summary>
    void LateUpdate() {
        for (int i = 0; i < _contextArray.Length; i++) {
            var context = _contextArray[i];
            if (Application.isPlaying) {
                foreach(var groupContext in context.impostorGroupContexts) {
                    groupContext.Update(Time.deltaTime);
                }
            }
            RenderImpostorsBatch(context);
        }
    }
    
    /// <summary>
    /// Raised by a group context. It deactivates that context and makes the next group in
    /// _impostorGroups current for the same camera. For example, with three groups a trigger from
    /// group 1 activates group 2, while a trigger from group 2 leaves group 2 current but
    /// deactivated.
    /// </summary>
    private void OnImpostorGroupTriger(object sender, System.EventArgs args) {
        ImpostorGroupContext transitionGroupContext = (ImpostorGroupContext)sender;
        transitionGroupContext.Deactivate(true);
        
        int activeIndex = _impostorGroups.IndexOf(transitionGroupContext.owner) + 1;
        int cameraContextIndex = transitionGroupContext.CameraContextIndex;
        
        if (activeIndex < _impostorGroups.Count) {
            _contextArray[cameraContextIndex].currentImpostorGroupContext = _contextArray[cameraContextIndex].impostorGroupContexts[activeIndex];
            _contextArray[cameraContextIndex].currentImpostorGroupContext.Activate(true);
        } else {
            _contextArray[cameraContextIndex].currentImpostorGroupContext = _contextArray[cameraContextIndex].impostorGroupContexts[_impostorGroups.Count - 1];
        }
    }

    /// <summary>
    /// Records one camera's visibility for each id, then derives the object's layer from both
    /// cameras' flags. The renderer is disabled only when neither camera sees the object, and with
    /// a single context the second camera counts as not seeing it. For example, hiding an id for
    /// camera 1 while camera 0 still sees it moves the object to layer 21.
    /// </summary>
    public void SetSceneGameObjectsVisibility(int cameraContextIndex, int[] gameObjectIds, bool visibility) {
        Context context = _contextArray[cameraContextIndex];
        for (int i = 0; i < gameObjectIds.Length; i++) {
            int gameObjectId = gameObjectIds[i];
            // Skip redundant actions for duplicated game objects
            if (context.sceneVisibility[gameObjectId] == visibility) {
                continue;
            }
            
            context.sceneVisibility[gameObjectId] = visibility;

			//Change layer for occlusion 
			bool mainCamVisible = _contextArray[0].sceneVisibility[gameObjectId];
			bool secondCamVisible = _contextArray.Length != 1 ? _contextArray[1].sceneVisibility[gameObjectId] : false;
			if (!mainCamVisible && !secondCamVisible) {
				_sceneGameObjects[gameObjectId].gameObject.layer = 24; //NoVisible
			} else if (mainCamVisible && !secondCamVisible) {
				_sceneGameObjects[gameObjectId].gameObject.layer = 21; //FirstCameraOnly			
			} else if (!mainCamVisible && secondCamVisible) {
				_sceneGameObjects[gameObjectId].gameObject.layer = 22; //SecondCameraOnly
			} else if (mainCamVisible && secondCamVisible) {
				_sceneGameObjects[gameObjectId].gameObject.layer = 23; //AllCamera
			}
			
			if (_sceneGameObjects[gameObjectId].renderer != null) {
				if (!mainCamVisible && !secondCamVisible) {
					_sceneGameObjects[gameObjectId].renderer.enabled = false;
				} else {
					_sceneGameObjects[gameObjectId].renderer.enabled = true;
				}
			}

        }
    }
    
    /// <summary>
    /// Atlases and the scene-object map are set up here, before OnEnable, because
    /// CreateGfxResources sizes the visibility arrays from _sceneGameObjects.
    /// </summary>
    void Awake() {
        Instance = this;
        
        string atlasPath = savedDirPath + (QualityManager.instance().IsSD ? "/SD" : "/HD");
        
        // Turns the stored folder into a Resources load path. For example,
        // A/Scenes/Static/Generated/Resources/B with HD quality becomes A/B/HD.
        atlasPath = atlasPath.Replace("Scenes/Static/Generated/Resources/", string.Empty);
        _atlas      = ResourcesLoader.Load(atlasPath + "/ImpostorAtlasRGB") as Texture2D;
        _atlasAlpha = ResourcesLoader.Load(atlasPath + "/ImpostorAtlasAlpha") as Texture2D;
        
        if(ImpostorShader == null)
        {   
            ImpostorShader = Shader.Find("Impostor/Impostor");
        }
        
        _material = new Material(ImpostorShader);
        _material.SetTexture("_MainTex", _atlas);
        _material.SetTexture("_AlphaTex", _atlasAlpha);
        
        // DontSave keeps this runtime material out of saved scenes, and it has to be destroyed
        // explicitly, which OnDestroy does.
        _material.hideFlags = HideFlags.DontSave;

        // Initialize game object map
        _sceneGameObjects = new List<SceneObject>();
        // Maps each renderer's GameObject to a dense id, so an object shared by several targets or
        // groups gets a single id.
        Dictionary<GameObject, int> gameObjectMap = new Dictionary<GameObject, int>();

        if (_impostorGroups != null) {
            foreach (var impostorGroup in _impostorGroups) {
                if (impostorGroup.ImpostorTargets == null) {
                    continue;
                }

                List<int> gameObjectIds = new List<int>();

                foreach (ImpostorTarget impostorTarget in impostorGroup.ImpostorTargets) {

                    if (impostorTarget.GameObject == null) continue;
                    var renderers = impostorTarget.GameObject.GetComponentsInChildren<Renderer>();

                    foreach (var renderer in renderers) {
                        var go = renderer.gameObject;
                        int gameObjectId;
                        if (!gameObjectMap.TryGetValue(go, out gameObjectId)) {
                            gameObjectId = _sceneGameObjects.Count;
                            _sceneGameObjects.Add(new SceneObject() { 
                                gameObject = go,
                                renderer = go.GetComponent<MeshRenderer>()
                            });
                            gameObjectMap.Add(go, gameObjectId);
                        }
                        // Ids are added once per renderer, so a group's list can contain the same
                        // id more than once when its targets overlap.
                        gameObjectIds.Add(gameObjectId);
                    }
                }
                impostorGroup.SetSceneGameObjectIds(gameObjectIds.ToArray());
            }
        }
    }

    /// <summary>
    /// Frees what Awake created. The per-camera batch objects are released separately in OnDisable.
    /// </summary>
    void OnDestroy() {
        if (_atlas) {
            Resources.UnloadAsset (_atlas);
            _atlas = null;
        }

        if (_atlasAlpha) {
            Resources.UnloadAsset (_atlasAlpha);
            _atlasAlpha = null;
        }
        
        DestroyImmediate(_material);
        Instance = null;
    }

    /// <summary>
    /// Disable deactivates the GameObject and so frees the contexts here, while Enable reactivates
    /// it and rebuilds them.
    /// </summary>
    void OnEnable() {
        CreateGfxResources();
    }
    
    void OnDisable() {
        ReleaseGfxResources();
    }

    void Start() {
        Enable();
    }

    /// <summary>
    /// Runs only in play mode and at most once until Disable is called.
    /// </summary>
    public void Enable() {
        if (!Application.isPlaying) {
            return;
        }
        if (_enabled) {
            return;
        }
        _enabled = true;

        // When the object was inactive, reactivating it runs OnEnable first, which recreates
        // _contextArray before the loop below reads it.
        gameObject.SetActive(true);

        if (_impostorGroups != null) {
            foreach (var impostorGroup in _impostorGroups) {
                impostorGroup.OnTriger += OnImpostorGroupTriger;
            }

            foreach (var context in _contextArray) {
                
                // Set first ImpostorGroup active
                context.currentImpostorGroupContext = context.impostorGroupContexts[0];
                context.currentImpostorGroupContext.Activate(false);
            }
        }
    }

    /// <summary>
    /// Unsubscribes from every group, deactivates every group context on every camera, and then
    /// deactivates the GameObject, whose OnDisable releases the batch resources.
    /// </summary>
    public void Disable() {
        if (_enabled) {
            if (_impostorGroups != null) {
                foreach (var impostorGroup in _impostorGroups) {
                    impostorGroup.OnTriger -= OnImpostorGroupTriger;
                }
                
                for (int c = 0; c < _contextArray.Length; c++) {
                    var context = _contextArray[c];
                    for (int i = 0; i < context.impostorGroupContexts.Length; i++) {
                        context.impostorGroupContexts[i].Deactivate(false);
                    }
                }
            }

            gameObject.SetActive(false);
            
            _enabled = false;
        }
    }

    /// <summary>
    /// Rebuilds the contexts for the camera count PostProcessor reports now. Old group contexts are
    /// deactivated before release, and the first group is reactivated only when the manager is
    /// enabled. Trigger subscriptions stay on the ImpostorGroup objects, so they carry over.
    /// </summary>
    public void NotifyCameraModeChanged() {
        if (_contextArray != null) {
            if (_enabled) {
                foreach (var context in _contextArray) {
                    for (int i = 0; i < context.impostorGroupContexts.Length; i++) {
                        context.impostorGroupContexts[i].Deactivate(false);
                    }
                }
            }
            // Release old resources and all dependencies (impostor groups, cameras etc)
            ReleaseGfxResources();
            // Create new resources for new camera context
            CreateGfxResources();
            if (_enabled) {
                foreach (var context in _contextArray) {
                    // Set first ImpostorGroup active
                    context.currentImpostorGroupContext = context.impostorGroupContexts[0];
                    context.currentImpostorGroupContext.Activate(false);
                }
            }
        }
    }
    
    void CreateGfxResources() {
        // Without a PostProcessor there is a single camera context.
        int cameraContextCount = PostProcessor.instance == null ? 1 : PostProcessor.instance.ContextCount;
        
        // Initialize static data and create DynamicMesh
        int[] indices = new int[MaxImpostorCount * 6];

        // Quad i uses vertices 4i to 4i+3 as the triangles (0,1,2) and (1,0,3). For example, quad
        // 2 uses 8, 9, 10 and 9, 8, 11.
        for (int i = 0; i < MaxImpostorCount; i++) {
            indices[i * 6 + 0] = i * 4 + 0;
            indices[i * 6 + 1] = i * 4 + 1;
            indices[i * 6 + 2] = i * 4 + 2;
            indices[i * 6 + 3] = i * 4 + 1;
            indices[i * 6 + 4] = i * 4 + 0;
            indices[i * 6 + 5] = i * 4 + 3;
            
            // The zeroed scratch data also serves as each mesh's persistent starting contents.
            for (int j = 0 ; j < 4; j++) {
                _verticesScratch    [i * 4 + j] = Vector3.zero;
                _texcoordsScratch   [i * 4 + j] = Vector2.zero;
                _colorsScratch      [i * 4 + j] = new Color32(0,0,0,0);
            }
        }
        
        _contextArray = new Context[cameraContextCount];

        for (int k = 0; k < _contextArray.Length; k++) {
            var context = new Context();
            context.mesh = new DynamicMesh("ImpostorsBatch" + k);
            context.mesh.SetPersistentVertices(_verticesScratch);
            context.mesh.SetPersistentUv0(_texcoordsScratch, false);
            context.mesh.SetPersistentColors(_colorsScratch);
            context.mesh.SetPersistentTriangles(indices);

            context.impostorBatchGameObject = new GameObject("ImpostorsBatch" + k);
            context.impostorBatchGameObject.hideFlags = HideFlags.HideAndDontSave;

            // The first camera's batch goes on layer 21 and any other camera's on 22, which are
            // the per-camera layers that scene objects are moved between.
            context.impostorBatchGameObject.layer = k == 0 ? 21 : 22;
            
            context.impostorBatchMeshFilter = context.impostorBatchGameObject.AddComponent<MeshFilter>();
            var meshRenderer = context.impostorBatchGameObject.AddComponent<MeshRenderer>();
            meshRenderer.sharedMaterial = _material;

            context.impostorGroupContexts = new ImpostorGroupContext[_impostorGroups.Count];
            // Every scene object starts out visible to every camera, in line with the layer and
            // enabled renderer set below.
            context.sceneVisibility = new bool[_sceneGameObjects.Count];
            for (int i = 0; i < context.sceneVisibility.Length; i++) {
                context.sceneVisibility[i] = true;
            }
            
            _contextArray[k] = context;
        }
        
        // With one camera everything starts on layer 21, otherwise on layer 23, which both cameras
        // see.
        int sceneGameObjectLayer = (cameraContextCount == 1) ? 21 : 23;
        
        for (int i = 0; i < _sceneGameObjects.Count; i++) {
            var sceneObject = _sceneGameObjects[i];
            sceneObject.gameObject.layer = sceneGameObjectLayer;
            if (_sceneGameObjects[i].renderer != null) {
                _sceneGameObjects[i].renderer.enabled = true;
            }
        }

        // Create ImpostorGroupContext object for each camera
        for (int i = 0; i < _impostorGroups.Count; i++) {
            var impostorGroup = _impostorGroups[i];
            // CreateContexts returns one context per camera. Slot i of each Context holds group i,
            // so the trigger handler's IndexOf plus one finds the next group.
            var impostorGroupContexts = impostorGroup.CreateContexts(_contextArray.Length);
            
            for (int c = 0; c < _contextArray.Length; c++) {
                _contextArray[c].impostorGroupContexts[i] = impostorGroupContexts[c]; 
            }
        }
    }
    
    /// <summary>
    /// Cleans up every context and drops the array. A second call does nothing because the array is
    /// then null.
    /// </summary>
    void ReleaseGfxResources() {
        if (_contextArray != null) {
            for (int i = 0; i < _contextArray.Length; i++) {
                _contextArray[i].Cleanup();
                _contextArray[i] = null;
            }
            _contextArray = null;
        }
    }

    /// <summary>
    /// Folder the atlases were generated into. Awake appends /SD or /HD and strips the resources
    /// prefix from it.
    /// </summary>
    [SerializeField]
    string savedDirPath;
}
