// Stand-in for ProFlares' flare batch: the scene's batch registers itself as Instance; it draws no flares, so there are no meshes to set up.
using UnityEngine;

public class ProFlareBatch : MonoBehaviour
{
    public static ProFlareBatch Instance { get; private set; }

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void SetupMeshes(bool rebuild)
    {
    }
}
