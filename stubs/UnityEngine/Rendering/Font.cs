// Stand-in for Unity's Font: a dynamic font whose requested glyphs get square cells in its texture, row by row.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Font : Object
    {
        const int TextureSize = 1024;
        readonly Dictionary<(char, int, FontStyle), CharacterInfo> glyphs = new Dictionary<(char, int, FontStyle), CharacterInfo>();
        Material fontMaterial;
        int cursorX;
        int cursorY;
        int rowHeight;

        // Raised when a full texture is started over, so the glyphs placed before must be asked again.
        public static event System.Action<Font> textureRebuilt;

        // For blank placeholders made by reflection.
        internal Font()
        {
        }

        public Material material
        {
            get
            {
                if (fontMaterial == null)
                    fontMaterial = new Material(Shader.Find("GUI/Text Shader"))
                    {
                        name = "Font Material",
                        mainTexture = new Texture2D(TextureSize, TextureSize, TextureFormat.Alpha8, false) { name = "Font Texture" }
                    };
                return fontMaterial;
            }
        }

        public void RequestCharactersInTexture(string characters, int size, FontStyle style)
        {
            int cell = size > 0 ? size : 16;
            foreach (char c in characters)
            {
                if (glyphs.ContainsKey((c, size, style)))
                    continue;
                if (cursorX + cell > TextureSize)
                {
                    cursorX = 0;
                    cursorY += rowHeight;
                    rowHeight = 0;
                }
                if (cursorY + cell > TextureSize)
                {
                    cursorY = 0;
                    textureRebuilt?.Invoke(this);
                }
                glyphs[(c, size, style)] = new CharacterInfo
                {
                    uv = new Rect((float)cursorX / TextureSize, (float)cursorY / TextureSize, (float)cell / TextureSize, (float)cell / TextureSize)
                };
                cursorX += cell;
                rowHeight = System.Math.Max(rowHeight, cell);
            }
        }

        // Found only once requested, as in Unity.
        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size, FontStyle style)
        {
            return glyphs.TryGetValue((ch, size, style), out info);
        }
    }
}
