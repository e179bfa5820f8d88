using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Base of hand-made buttons: tracks whether the pointer is held down on it. Subclasses add their
/// own look on press and release and animate `container`.
/// </summary>
public class CustomButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    [SerializeField]
    protected GameObject container;

    protected bool _pressed;

    public virtual void Init()
    {
        _pressed = false;
    }

    public virtual void OnPointerDown(PointerEventData eventData)
    {
        _pressed = true;
    }

    public virtual void OnPointerUp(PointerEventData eventData)
    {
        _pressed = false;
    }
}
