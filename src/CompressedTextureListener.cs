/*
 * Lazily created, scene-persistent object whose Update calls
 * CompressedTexture.RestoreAfterGfxDeviceLost every frame; Touch creates it at most once.
 */
using UnityEngine;

public class CompressedTextureListener : MonoBehaviour
{
    static CompressedTextureListener _instance;

    public static void Touch()
    {
        if (_instance == null)
        {
            GameObject go = new GameObject("CompressedTextureListener");
            DontDestroyOnLoad(go);
            _instance = go.AddComponent<CompressedTextureListener>();
        }
    }

    void Update()
    {
        CompressedTexture.RestoreAfterGfxDeviceLost();
    }
}
