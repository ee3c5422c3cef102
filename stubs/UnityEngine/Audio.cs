// Stand-in for the Unity engine, written from what the game's scripts call: sources keep their
// state; no sound is played.
namespace UnityEngine
{
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        internal bool isPlaying;
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1;
        public void Play() => isPlaying = true;
    }
}
