// Stand-in for Unity's UnityEngine.AudioClip (engine, not rebuilt): a sound the game references; nothing is played.
namespace UnityEngine
{
    public class AudioClip : Object
    {
    }
}
