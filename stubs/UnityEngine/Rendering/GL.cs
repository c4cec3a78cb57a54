// Stand-in for Unity's GL: immediate-mode drawing that draws nothing; Clear sets what the target holds.
namespace UnityEngine
{
    public static class GL
    {
        public const int QUADS = 7;

        // What the screen holds: the colour it was last cleared to.
        internal static Color screenContents = Color.black;

        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor)
        {
            if (!clearColor)
                return;
            if (RenderTexture.active != null)
                RenderTexture.active.contents = backgroundColor;
            else
                screenContents = backgroundColor;
        }

        public static void PushMatrix()
        {
        }

        public static void PopMatrix()
        {
        }

        public static void LoadOrtho()
        {
        }

        public static void Begin(int mode)
        {
        }

        public static void End()
        {
        }

        public static void TexCoord2(float x, float y)
        {
        }

        public static void Vertex3(float x, float y, float z)
        {
        }
    }
}
