// Stand-in for Unity's AudioClip: sound data of a given length; it is always loaded and plays nothing.
namespace UnityEngine
{
    public enum AudioDataLoadState
    {
        Loaded = 2
    }

    public class AudioClip : Object
    {
        public float length { get; internal set; }
        public AudioDataLoadState loadState => AudioDataLoadState.Loaded;

        // Samples a second, for the play position counted in samples.
        internal int frequency => 44100;
    }
}
