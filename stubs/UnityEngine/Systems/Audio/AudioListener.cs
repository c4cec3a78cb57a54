// Stand-in for Unity's AudioListener: the ears of the scene, switched on and off; nothing is heard.
namespace UnityEngine
{
    public enum AudioVelocityUpdateMode
    {
        Dynamic = 2
    }

    public class AudioListener : Behaviour
    {
        public AudioVelocityUpdateMode velocityUpdateMode { get; set; }
    }
}
