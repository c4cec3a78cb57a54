using UnityEngine;

/// <summary>
/// An asynchronous resource load: yield on request, then read asset. A compressed texture comes
/// out as its texture, as ResourcesLoader.Load gives it.
/// </summary>
public class ResourcesLoaderRequest
{
    public readonly ResourceRequest request;

    public ResourcesLoaderRequest(ResourceRequest request)
    {
        this.request = request;
    }

    public bool isDone
    {
        get { return request.isDone; }
    }

    public Object asset
    {
        get
        {
            var compressed = request.asset as CompressedTexture;
            return compressed != null ? compressed.texture : request.asset;
        }
    }
}
