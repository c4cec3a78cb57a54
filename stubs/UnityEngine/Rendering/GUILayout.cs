// Stand-in for Unity's GUILayout: automatic-layout GUI that shows nothing.
namespace UnityEngine
{
    public static class GUILayout
    {
        public static void Space(float pixels)
        {
        }

        public static void Label(string text)
        {
        }
    }
}
