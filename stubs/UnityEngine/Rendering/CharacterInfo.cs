// Stand-in for Unity's CharacterInfo: where a glyph sits in its font's texture.
namespace UnityEngine
{
    public struct CharacterInfo
    {
        public Rect uv;
        public bool flipped;
    }
}
