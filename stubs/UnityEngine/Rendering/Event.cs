// Stand-in for Unity's Event: the GUI event being handled; nothing raises one, so the current one is empty unless set.
namespace UnityEngine
{
    public sealed class Event
    {
        public static Event current { get; set; } = new Event();

        public bool isKey { get; set; }
        public KeyCode keyCode { get; set; }
        public Vector2 mousePosition { get; set; }
        public bool shift { get; set; }
        public bool control { get; set; }
        public bool alt { get; set; }
    }
}
