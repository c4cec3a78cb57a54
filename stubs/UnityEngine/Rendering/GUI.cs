// Stand-in for Unity's GUI: immediate-mode GUI that shows nothing; no button is ever pressed.
namespace UnityEngine
{
    public static class GUI
    {
        public static Color color { get; set; } = Color.white;

        public static bool Button(Rect position, string text)
        {
            return false;
        }
    }
}
