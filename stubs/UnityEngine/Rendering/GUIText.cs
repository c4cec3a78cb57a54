// Stand-in for Unity's GUIText: a screen text that keeps what it is set to and shows nothing.
namespace UnityEngine
{
    public class GUIText : Behaviour
    {
        public string text { get; set; } = "";
    }
}
