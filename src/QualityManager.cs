/*
 * Lazily creates one instance that sets texture and reflection sizes on first access. It also sets
 * shader keywords and post-processing flags based on the GPU series and device model, and marks
 * smaller devices as SD. Every static size property goes through instance(), so the first read or
 * the first Init call runs this setup.
 */
using UnityEngine;

public class QualityManager {
    public const int minPaintMapSize = 512;

    public static int diffuseCubemapSize {
        get { return instance()._diffuseCubemapSize; }
    }

    public static int specularCubemapSize {
        get { return instance()._specularCubemapSize; }
    }

    public static int paintMapSize {
        get { return instance()._paintMapSize; }
    }

    public static int reflectionWidth {
        get { return instance()._reflectionWidth; }
    }

    public static int reflectionHeight {
        get { return instance()._reflectionHeight; }
    }

    public bool IsSD {
        get; private set;
    }

    public bool IsUSD {
        get; private set;
    }

    private static QualityManager _instance;

    private int _diffuseCubemapSize = -1;
    private int _specularCubemapSize = -1;
    private int _paintMapSize = -1;
    private int _reflectionWidth = -1;
    private int _reflectionHeight = -1;

    private QualityManager () {
        // Width is the longer screen side and height the shorter, so orientation makes no
        // difference; reflections use half of each, e.g. 1080x1920 gives 960x540.
        int width = Mathf.Max(Screen.width, Screen.height);
        int height = Mathf.Min(Screen.width, Screen.height);

        _diffuseCubemapSize = 32;
        _specularCubemapSize = 64;
        _paintMapSize = 1024;
        _reflectionWidth = width/2;
        _reflectionHeight = height/2;

        // Pauses the editor if the paint-map size drops below the minimum; with 1024 set just
        // above, this check does not fire.
        if (_paintMapSize < minPaintMapSize) {
            Debug.Break();
        }

        if (GpuInfo.instance.series == GpuSeries.Mali_Utgard) {
            Shader.DisableKeyword("GENERIC");
            Shader.EnableKeyword("MALI_UTGARD");
        } else {
            Shader.DisableKeyword("MALI_UTGARD");
            Shader.EnableKeyword("GENERIC");
        }
        

        if (SystemInfo.deviceModel == "samsung Nexus 10") {
            PostProcessor.ReducedResolutionRendering = true;
        }
        if (GpuInfo.instance.series == GpuSeries.Mali_Utgard) {
            PostProcessor.SimplifiedRendering = true;
            if (Screen.width >= 1280 || Screen.height >= 720) {
                PostProcessor.ReducedResolutionRendering = true;
            }
        }

        LogQualityManager();

        if (!Application.isEditor) {
            // Outside the editor, a small screen or systemMemorySize (megabytes) of at most 512
            // marks the device SD, and masterTextureLimit 1 halves texture resolution.
            if (width <= 1280 || height <= 800 || SystemInfo.systemMemorySize <= minPaintMapSize) {
                IsSD = true;
                QualitySettings.masterTextureLimit = 1;
            }
        }

        // Passes the SD decision on to compressed texture loading; in the editor it stays false.
        CompressedTexture.IsSD = IsSD;
    }

    public static QualityManager instance() {
        if (_instance == null) {
            _instance = new QualityManager();
        }
        return _instance;
    }


    public static void Init() {
        QualityManager.instance();
    }

    void LogQualityManager () {
    }
    
}
