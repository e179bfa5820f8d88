/*
 * Provides a pointer-driven button that shrinks and tints on press, eases back on release, and
 * reports a click with its id. The click goes both to the inspector OnClick event and to listeners
 * stored per event type. Init builds the tint helpers and the listener table; it runs from Awake
 * or from the first AddEventListener or RemoveEventListener call. A click is dropped if the
 * pointer left during the press, or if it comes within half a second of the previous click. Back
 * buttons register with BackButtonManager while enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Collections.Generic;

/// <summary>
/// Serializable so it can appear in the inspector; its string argument carries the button's id.
/// </summary>
[System.Serializable]
public class SnappyButtonEvent : UnityEvent<string>
{
	public const string CLICK = "click";
}


public class SnappyButton2 : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler, IPointerClickHandler
{
	[SerializeField]
	private GameObject container;
	[SerializeField]
	private GameObject hitArea;
	[SerializeField]
	private Text[] textFields;
	[SerializeField]
	private Image[] images;
	[SerializeField]
	private RawImage[] rawImages;
	[SerializeField]
	private Color tintColor = Color.gray;

	[SerializeField]
	private string[] audioCues;
	private const string AUDIO_PATH = "Audio/Cues/";

	[SerializeField]
	private SnappyButtonEvent OnClick;

	public string id = string.Empty;
	private Vector3 pressScale = new Vector3(0.9f, 0.9f, 0.9f);

	private BasicTween scaleTween;

	private List<TintText> texts;
	private List<SnappyButtonImage> tintImages;
	private Dictionary<string, SnappyButtonEvent> eventDictionary;

	private bool _enabled = true;
	private bool _initialized;

	private bool _pressed;
	private bool _exited;

	private const float CLICK_DELAY = 0.5f;
	private float _clickDelay;

	public bool isBackButton;
	
	private bool _quitting;

	#region creation/destruction
	public void Awake()
	{
		if(!_initialized)
		{
			Init();
		}
	}

	/// <summary>
	/// During shutdown, OnEnable and OnDisable skip their work, so back-button registration is not
	/// touched.
	/// </summary>
	public void OnApplicationQuit()
	{
		_quitting = true;
	}

	public void OnEnable()
	{		
		if(_quitting)
		{
			return;
		}
		
		scaleTween = null;
		// Resets the scale so a button disabled mid-press does not reappear shrunk.
		container.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		
		if(isBackButton)
		{
			BackButtonManager.Instance.RegisterButton(this);
		}
	}

	public void OnDisable()
	{
		if(_quitting)
		{
			return;
		}
		
		if(isBackButton)
		{
			BackButtonManager.Instance.UnRegister(this);
		}
	}

	public void Init()
	{
		if(_initialized)
		{
			return;
		}

		eventDictionary = new Dictionary<string, SnappyButtonEvent>();

		texts = new List<TintText>();
		if(textFields != null)
		{
			foreach(Text t in textFields)
			{
				texts.Add(new TintText(t, t.color, tintColor, t.GetComponent<Outline>()));
			}
		}

		tintImages = new List<SnappyButtonImage>();
		if(images != null)
		{
			foreach(Image i in images)
			{
				tintImages.Add(new SnappyButtonImage(i, i.color, tintColor));
			}
		}

		if(rawImages != null)
		{
			foreach(RawImage i in rawImages)
			{
				tintImages.Add(new SnappyButtonImage(i, i.color, tintColor));
			}
		}

		_initialized = true;
		_quitting = false;
	}
	#endregion

	#region update
	public void Update()
	{
		if(scaleTween != null && !scaleTween.IsComplete)
		{
			float scale = scaleTween.Update();
			container.transform.localScale = new Vector3(scale, scale, 1.0f);
		}

		if(_clickDelay > 0.0f)
		{
			_clickDelay -= Time.deltaTime;
		}
	}
	#endregion

	#region enable/disable
	/// <summary>
	/// Unlike SnappyButton, this only sets the flag; the input handlers check it themselves.
	/// </summary>
	public void Disable(bool tint = true)
	{
		if(!_enabled)
		{
			return;
		}
		
		if(tint)
		{
			TintImages(true);
			Tint(true);
		}
		
		_enabled = false;
	}

	public void Enable()
	{
		if(_enabled)
		{
			return;
		}

		TintImages(false);
		Tint(false);

		_enabled = true;
	}
	#endregion

	#region color
	private void TintImages(bool tint)
	{
		for(int i = 0; i < tintImages.Count; ++i)
		{
			tintImages[i].Tint(tint);
		}
	}

	private void Tint(bool tint)
	{
		for(int i = 0; i < texts.Count; ++i)
		{
			texts[i].Tint(tint);
		}
	}
	#endregion

	#region input
	public void OnPointerDown(PointerEventData eventData)
	{
		if(!_enabled)
		{
			return;
		}

		foreach(string c in audioCues)
		{
			AudioManager.Instance.PlayCue(AUDIO_PATH + c);
		}

		TintImages(true);
		Tint(true);

		scaleTween = null;
		container.transform.localScale = pressScale;

		_pressed = true;
		// A new press clears the exit flag so this press can produce a click.
		_exited = false;
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		if(!_enabled)
		{
			return;
		}
		
		if(!_pressed)
		{
			return;
		}
		
		TintImages(false);
		Tint(false);
	
		scaleTween = new BasicTween(pressScale.x, 1.0f, 0.35f, Ease.QuintEaseOut);
		
		_pressed = false;
	}

	/// <summary>
	/// An exit during a press also runs the release tint and scale animation.
	/// </summary>
	public void OnPointerExit(PointerEventData eventData)
	{
		if(!_enabled)
		{
			return;
		}

		if(_pressed)
		{
			OnPointerUp(eventData);
		}

		// Set even when no press was active, and the flag then blocks clicks until the next
		// pointer down.
		_exited = true;
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if(_exited)
		{
			return;
		}
		
		if(!_enabled)
		{
			return;
		}

		// Debounce: each accepted click starts a 0.5-second window that Update counts down.
		// Example: clicks at 0 and 0.3 seconds give one event, and a click at 0.6 seconds gives a
		// second.
		if(_clickDelay > 0.0f)
		{
			return;
		}

		_clickDelay = CLICK_DELAY;		

		if(OnClick != null)
		{
			OnClick.Invoke(id);
		}

		DispatchEvent(SnappyButtonEvent.CLICK);
	}
	#endregion

	#region event
	/// <summary>
	/// Calls Init itself because Awake does not run on inactive objects, so listeners can be added
	/// before the button first activates. One SnappyButtonEvent per event type is created on
	/// demand.
	/// </summary>
	public void AddEventListener(string eventType, UnityEngine.Events.UnityAction<string> listener)
	{
		if(!_initialized)
		{
			Init();
		}

		SnappyButtonEvent e = null;
		if(eventDictionary.TryGetValue(eventType, out e))
		{
			e.AddListener(listener);
		}
		else
		{
			e = new SnappyButtonEvent();
			e.AddListener(listener);
			eventDictionary.Add(eventType, e);
		}
	}

	public void RemoveEventListener(string eventType, UnityEngine.Events.UnityAction<string> listener)
	{
		if(!_initialized)
		{
			Init();
		}

		SnappyButtonEvent e = null;
		if(eventDictionary.TryGetValue(eventType, out e))
		{
			e.RemoveListener(listener);
		}
	}

	/// <summary>
	/// Event types with no listeners are ignored.
	/// </summary>
	private void DispatchEvent(string eventType)
	{
		SnappyButtonEvent e = null;
		if(eventDictionary.TryGetValue(eventType, out e))
		{
			e.Invoke(id);
		}
	}
	#endregion
}
