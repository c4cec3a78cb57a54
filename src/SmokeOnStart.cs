/*
 * Draws start-line smoke layers at one wheel, driven by a rolling history of smoke intensity. Each
 * LateUpdate places the object at the wheel and samples, at a fixed 0.01 s step, whether the wheel
 * smokes. Those samples build a 0–1 status that is pushed into a 50-texel strip holding the last
 * half second. Every layer's material gets that strip, scroll offsets from wheel and car speed,
 * and an alpha that falls with speed. Renderers are switched off once the whole strip is
 * transparent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CarX;

[AddComponentMenu("Vfx/SmokeOnStart")]
public class SmokeOnStart : MonoBehaviour
{
    private const float TimePerTexel    = 0.01f;
    private const float TimePerTexture  = 0.5f;
    private const int TexelCount   = 50;

    [Serializable]
    private class Layer
    {
        public float speedWithMinTransparency = 100;
        public float minTransparency = 0.2f;
        public float maxTransparency = 1;
        public MeshRenderer meshRenderer;
        public float uShift;
        public float uShiftSpeedOnWheelSpeed;
        public float uShiftSpeedOnCarSpeed;
        public float uShiftOffset;
        public int renderingOrder;
    }

    /// <summary>
    /// One-pixel-high strip, width texels wide: new samples enter at the right end and older ones
    /// move left. Writes rotate through three textures, so a texture that was handed out is not
    /// rewritten until two more pushes have passed.
    /// </summary>
    private class TripleBufferTexture
    {
        private const int _bufferCount = 3;
        private int _currentBufferIndex;
        private Texture2D[] _textures;
        private Color32[] _texelBuffer;
        private readonly Color32 Invisible = new Color32(255, 255, 255, 0);
        private int _width;

        public TripleBufferTexture(int width)
        {
            _textures = new Texture2D[_bufferCount];
            for (int i = 0; i < _bufferCount; ++i)
            {
                _textures[i] = new Texture2D(width, 1, TextureFormat.ARGB32, mipmap:false);
                _textures[i].filterMode = FilterMode.Bilinear; 
                _textures[i].wrapMode = TextureWrapMode.Clamp;                
            }


            _texelBuffer = new Color32[width];
            for (int i = 0; i < width; ++i)
            {
                _texelBuffer[i] = Invisible;
            }

            _width = width;
        }

        public Texture2D pushTexels(float[] texels)
        {
            if (texels.Length == 0)
            {
                return _textures[_currentBufferIndex];
            }

            // Example: width 50 and 3 new samples give remainPart 47; texels 3–49 move to 0–46 and
            // the samples fill 47–49. With more samples than the width, only the first width of
            // them are used.
            int leftToCopy = Mathf.Min(texels.Length, _width);

            int remainPart = _width - leftToCopy;
            for (int i = 0; i < remainPart; ++i)
            {
                 _texelBuffer[i] = _texelBuffer[i + leftToCopy];
            }

            for (int i = remainPart; i < _width; ++i)
            {
                _texelBuffer[i] = new Color32(255, 255, 255, (byte)(255.0f * texels[i - remainPart]));
            }
            
			_currentBufferIndex = (_currentBufferIndex + 1) % _bufferCount;
            _textures[_currentBufferIndex].SetPixels32(_texelBuffer);
            _textures[_currentBufferIndex].Apply(updateMipmaps: false);
            return _textures[_currentBufferIndex];
        }
    }

    [SerializeField] Layer[] layers;

    private WheelAccessor _wheelAccessor;
    private float _currentStatus;
    private float _timeToNextStatus;
    private TripleBufferTexture _lifeTimeTexture;
    private CarDragRace _carDragRace;
    private bool _isRenderingEnabled;
    [SerializeField] private float TimeToFade = 0.2f;

    ProjectOnRoad[] _projectOnRoadChildren;
    /// <summary>
    /// Starting at TexelCount keeps rendering off until the first sample above the threshold.
    /// </summary>
    int _zeroAlphaTexelCount = TexelCount;

    void Awake()
    {
        _carDragRace = transform.root.GetComponent<CarDragRace>();
        _wheelAccessor = transform.parent.parent.GetComponent<WheelAccessor>();
        _lifeTimeTexture = new TripleBufferTexture(TexelCount);
        _timeToNextStatus = TimePerTexel;
        _projectOnRoadChildren = gameObject.GetComponentsInChildren<ProjectOnRoad>();
        foreach(ProjectOnRoad p in _projectOnRoadChildren)
        {
            // These are updated by hand in LateUpdate, after the object has been moved to the
            // wheel.
            p.enabled = false;
        }

        foreach (Layer layer in layers)
        {
			layer.meshRenderer.enabled = false;
        }
        setupRenderingOrder();
    }

    void Start()
    {
    }

    void LateUpdate()
    {
        if (_wheelAccessor == null)
        {
            return;
        }

        Transform wt = _wheelAccessor.transform;

        transform.position = wt.position;

        transform.right = wt.right;
        transform.up = Vector3.up;
        // Follows the wheel's position and sideways axis but stays upright in world space.
        transform.forward = Vector3.Cross(wt.right, Vector3.up);

        foreach (ProjectOnRoad p in _projectOnRoadChildren)
        {
            p.Update();
        }

        bool smoke = _wheelAccessor.wheel.GetSmoke() && _carDragRace.SmokeOnStartEffectEnabled;

        List<float> pushed = new List<float>();
        _timeToNextStatus -= Time.deltaTime;
        // Fixed-step sampling: a 0.033 s frame starting from _timeToNextStatus 0.01 runs the loop
        // three times (−0.023, −0.013, −0.003, then 0.007). With the default TimeToFade of 0.2,
        // each step moves the status by 0.05, so a full fade takes 20 steps, or 0.2 s.
        while (_timeToNextStatus < 0)
        {
            if (smoke)
            {
                _currentStatus += TimePerTexel / TimeToFade;
            }
            else
            {
                _currentStatus -= TimePerTexel / TimeToFade;
            }

            _currentStatus = Mathf.Clamp01(_currentStatus);
            pushed.Add(_currentStatus);
            // Counts consecutive samples at or below 1/256; 50 in a row mean the whole strip has
            // scrolled to transparent.
            if (_currentStatus > 1.0f / 256)
            {
                _zeroAlphaTexelCount = 0;
            }
            else
            {
                _zeroAlphaTexelCount++;
            }

            _timeToNextStatus += TimePerTexel;
        }

        bool showStuff = _zeroAlphaTexelCount < TexelCount;
        if (_isRenderingEnabled != showStuff)
        {
            foreach (Layer layer in layers)
            {
                layer.meshRenderer.enabled = showStuff;
            }

            _isRenderingEnabled = showStuff;
        }

        Texture2D texture = _lifeTimeTexture.pushTexels(pushed.ToArray());

        foreach (Layer layer in layers)
        {
            // The scroll rate mixes the negated wheel w over 2π with car speed scaled by 0.1,
            // accumulated into uShift every frame.
            layer.uShift += Time.deltaTime * 
                (-_wheelAccessor.wheel.w * layer.uShiftSpeedOnWheelSpeed / (2.0f * Mathf.PI) 
                 + (_wheelAccessor.car.speedKMH * layer.uShiftSpeedOnCarSpeed *.1f));

            // Reading .material gives this renderer its own material instance, so the settings
            // below leave the shared asset untouched.
            UnityEngine.Material material = layer.meshRenderer.material;
            material.SetTexture("_LifeTimeTex", texture);
            material.SetVector("_MainTex_ST", new Vector4(1,1,layer.uShift,0));
            // Maps texture u 0..1 onto strip u uShiftOffset..1.
            material.SetVector("_LifeTimeTex_ST", new Vector4(1-layer.uShiftOffset, 1, layer.uShiftOffset, 0));
            // Example: speedMPH 50 with speedWithMinTransparency 100 gives t 0.5, an alpha halfway
            // between max 1 and min 0.2, that is 0.6.
            material.color = new Color(1.0f, 1.0f, 1.0f, 
                Mathf.Lerp(layer.maxTransparency, layer.minTransparency, Mathf.Clamp01(_wheelAccessor.car.speedMPH  / layer.speedWithMinTransparency) )
            );
        }
    }

    void setupRenderingOrder()
    {
        foreach (Layer layer in layers)
        {
            UnityEngine.Material[] materials = layer.meshRenderer.materials;
            UnityEngine.Material[] sharedMaterials = layer.meshRenderer.sharedMaterials;
            for (int i = 0; i < materials.Length; ++i)
            {
                // Each layer's instanced materials sit renderingOrder queue slots after their
                // shared material, which sets the draw order between layers.
                materials[i].renderQueue = sharedMaterials[i].renderQueue + layer.renderingOrder;
            }
        }
    }
}
