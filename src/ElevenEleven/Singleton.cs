namespace ElevenEleven {
    /// <summary>
    /// The same singleton base under this namespace's name; Instance and Awake come from
    /// PridaLia.Singleton.
    /// </summary>
    public class Singleton<T> : PridaLia.Singleton<T> where T : UnityEngine.MonoBehaviour {
    }
}
