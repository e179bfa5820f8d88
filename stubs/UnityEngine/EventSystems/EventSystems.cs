// Stands in for the Unity engine's UnityEngine.EventSystems: the pointer handler interfaces that UI
// components implement, the event data passed to them, EventTrigger, and UIBehaviour (the base of
// every UI component). There is no event system sending pointer events; a caller (a test) calls the
// handlers directly.
namespace UnityEngine.EventSystems
{
    /// <summary>The base of every event handler interface.</summary>
    public interface IEventSystemHandler
    {
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    /// <summary>A pointer event; the handlers read none of its details.</summary>
    public class PointerEventData
    {
    }

    /// <summary>A component that forwards pointer events to configured callbacks (none are configured here).</summary>
    public class EventTrigger : MonoBehaviour
    {
    }

    /// <summary>The base of the UI components.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
    }
}
