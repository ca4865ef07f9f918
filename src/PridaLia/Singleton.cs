using UnityEngine;

namespace PridaLia {
    /// <summary>
    /// Base for a behaviour that has one live copy in the scene. Awake records the copy in
    /// Instance; a subclass that overrides Awake must call base.Awake().
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour {
        private static T instance;

        public static T Instance {
            get { return instance; }
        }

        protected virtual void Awake() {
            instance = this as T;
        }
    }
}
