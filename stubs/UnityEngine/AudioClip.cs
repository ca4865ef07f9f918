// Stand-in for Unity's UnityEngine.AudioClip (engine, not rebuilt): a sound the game references; nothing is played.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            var clip = new AudioClip();
            clip.name = name;
            clip.length = frequency > 0 ? (float)lengthSamples / frequency : 0f;
            return clip;
        }
    }
}
