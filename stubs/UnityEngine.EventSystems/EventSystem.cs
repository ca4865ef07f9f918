// Stand-in for Unity's UnityEngine.EventSystems.EventSystem and UIBehaviour (engine, not rebuilt): UIBehaviour is
// the MonoBehaviour base of the UI components; EventSystem only names the current one (input comes from Stubs.Pointer).

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive()
        {
            return enabled && gameObject.activeInHierarchy;
        }
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }
    }
}
