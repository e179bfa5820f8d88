using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Touch area over one part of the blade in the blade room. A press that moves sideways by at
/// least kSwipeDistance raises "swipeLeft" or "swipeRight" (ignored while SwipingEnabled is off);
/// any other press raises "click". Listeners on Dispatch get the id they registered with.
/// </summary>
public class InputPanel : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	public enum InputPanelID
	{
		Layer,
		Middle,
		Bottom,
	}

	/// <summary>
	/// Screen pixels a press must travel sideways to count as a swipe.
	/// </summary>
	public const float kSwipeDistance = 50f;

	private EventDispatcher2 _dispatch;
	private bool _swipingEnabled = true;
	private bool _pressed;
	private Vector3 _pressPosition;

	public EventDispatcher2 Dispatch {
		get {
			if (_dispatch == null) {
				_dispatch = new EventDispatcher2();
			}
			return _dispatch;
		}
	}

	public bool SwipingEnabled {
		set {
			_swipingEnabled = value;
		}
	}

	public void OnPointerDown(PointerEventData eventData) {
		_pressed = true;
		_pressPosition = Input.mousePosition;
	}

	/// <summary>
	/// A mostly sideways move of kSwipeDistance or more is a swipe: leftward raises "swipeLeft".
	/// </summary>
	public void OnPointerUp(PointerEventData eventData) {
		if (!_pressed) {
			return;
		}
		_pressed = false;

		Vector3 move = Input.mousePosition - _pressPosition;
		bool swipe = Mathf.Abs(move.x) >= kSwipeDistance && Mathf.Abs(move.x) > Mathf.Abs(move.y);
		if (!swipe) {
			Dispatch.DispatchEvent("click");
		} else if (_swipingEnabled) {
			Dispatch.DispatchEvent(move.x < 0f ? "swipeLeft" : "swipeRight");
		}
	}
}
