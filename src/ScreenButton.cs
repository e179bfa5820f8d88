/*
 * Raises a serializable, parameterless UnityEvent as soon as the pointer goes down on this object,
 * without waiting for release.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

[System.Serializable]
public class ScreenButtonEvent : UnityEvent
{
	public const string PRESS = "press";
}

public class ScreenButton : MonoBehaviour, IPointerDownHandler
{
	public ScreenButtonEvent OnPress;

	public void OnPointerDown(PointerEventData eventData)
	{
		if (OnPress != null) {
			OnPress.Invoke ();
		}
	}
}
