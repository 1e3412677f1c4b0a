// Stand-in for Unity's UnityEngine.EventSystems (Unity is not available here): the base class of the UI components.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }
}
