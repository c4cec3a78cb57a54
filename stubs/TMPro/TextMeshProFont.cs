// Stand-in for TextMesh Pro's font asset: a holder for the signed-distance-field atlas.
using UnityEngine;

namespace TMPro
{
    public class TextMeshProFont : ScriptableObject
    {
        public Texture2D atlas;
    }
}
