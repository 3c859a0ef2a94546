// Stand-in for UnityEngine.AudioSource (Unity is not here): plays nowhere, but keeps its clip,
// volume and loop, and is playing from Play until the clip's length has passed (or Stop).
// PlayClipAtPoint makes a "One shot audio" object holding the clip and volume, gone after the clip.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public bool loop { get; set; }
        float mStarted = -1;

        public bool isPlaying => mStarted >= 0 && clip != null && (loop || Time.time - mStarted < clip.length);
        public void Play() { mStarted = Time.time; }
        public void Stop() { mStarted = -1; }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f)
        {
            if (clip == null) return;
            var go = new GameObject("One shot audio");
            go.transform.position = position;
            var source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.volume = volume;
            source.Play();
            Destroy(go, clip.length);
        }
    }
}
