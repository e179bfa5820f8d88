/*
 * Implements a pressable button whose press and release arrive through public calls such as
 * OnPress and OnRelease rather than pointer interfaces. Pressing plays optional audio cues,
 * shrinks the container to 0.9, hides the sheen, and tints the images and text. Release restores
 * them and eases the scale back to 1. Init, run from Start, gathers the tintable parts; the button
 * can also size its hit rect to its text every frame.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class SnappyButton : MonoBehaviour 
{
    [HideInInspector] public EventDispatcher dispatch;

	[SerializeField] private GameObject container = null;
	[SerializeField] protected Image backing = null;
	[SerializeField] protected Image icon = null;
	[SerializeField] protected UnityEngine.EventSystems.EventTrigger eventTrigger = null;

	public Image[] tintedImages = null;

	[SerializeField] private Text text = null;
	[SerializeField] private Text[] tintedTextFields = null;
	
	[SerializeField] private GameObject sheen = null;

	[SerializeField] private Color tintColor;		
	public bool resizeHitToText = false;
	[SerializeField]
	private RectTransform hitRect = null;
	public bool rightAlignIcon = false;
	
	[SerializeField] private string audioCue = string.Empty;
	[SerializeField] private string audioCueSecondary = string.Empty;
    private const string AUDIO_PATH = "Audio/Cues/";

	protected List<Image> tintableImages;

	private Vector3 pressScale = new Vector3(0.9f, 0.9f, 0.9f);
    private BasicTween scaleTween;

	private List<TintText> tintableText;

	private bool _enabled = true;
	private bool _pressed;
	private bool _init;

	public void Start()
	{
		Init();
	}

	/// <summary>
	/// Guarded by _init, so repeat calls do nothing. Text colors are captured here, so later
	/// changes to a text's color are overwritten when it is untinted.
	/// </summary>
	public virtual void Init()
	{
		if(_init)
		{
			return;
		}

		if(eventTrigger == null)
		{
			eventTrigger = GetComponent<UnityEngine.EventSystems.EventTrigger>();
		}
		
		dispatch = new EventDispatcher();

		tintableImages = new List<Image>();
		if(backing != null)
		{
			tintableImages.Add(backing);
		}
		if(icon != null)
		{
			tintableImages.Add(icon);
		}

		if(tintedImages != null)
		{
			for(int i = 0; i < tintedImages.Length; ++i)
			{
				tintableImages.Add(tintedImages[i]);
			}
		}

		tintableText = new List<TintText>();
		if(text != null)
		{
			tintableText.Add(new TintText(text, text.color, tintColor, text.GetComponent<Outline>()));
		}
		if(tintedTextFields != null)
		{
			foreach(Text t in tintedTextFields)
			{
				tintableText.Add(new TintText(t, t.color, tintColor, t.GetComponent<Outline>()));
			}
		}
		
		_init = true;
	}

	public Vector2 Scale
	{
		get
		{
			return new Vector2(container.transform.localScale.x, container.transform.localScale.y);
		}
	}

	/// <summary>
	/// Advances the release scale tween each frame until it completes.
	/// </summary>
	private void Update()
	{
		if(scaleTween != null && !scaleTween.IsComplete)
		{
			float scale = scaleTween.Update();
			container.transform.localScale = new Vector3(scale, scale, 1.0f);
		}

		if(resizeHitToText && !rightAlignIcon)
		{
			hitRect.sizeDelta = text.GetComponent<RectTransform>().sizeDelta;
		}

		// Lays out the text, then the icon, left to right, centered as a group. Example: text 100
		// wide and an icon 20 wide give a total of 130, text x at -65, icon x at -65 + 100 + 10 =
		// 45, and a hit rect 130 wide.
		if(resizeHitToText && rightAlignIcon)
		{
			float elementWidth = text.GetComponent<RectTransform>().sizeDelta.x;
			float iconWidth = icon.GetComponent<RectTransform>().sizeDelta.x;
			float margin = 10.0f;
			float totalWidth = elementWidth + iconWidth + margin;
			float hitWidth = -totalWidth / 2.0f;
			float iconX = hitWidth + elementWidth + margin;
			float rightX = hitWidth;

			text.transform.localPosition = new Vector3(rightX, text.transform.localPosition.y, 0);
			icon.transform.localPosition = new Vector3(iconX, icon.transform.localPosition.y, 0);
			hitRect.sizeDelta = new Vector2(totalWidth, hitRect.sizeDelta.y);
		}
	}

    public virtual void OnClick()
    {
		if(!_enabled)
		{
			return;
		}
		
        dispatch.DispatchEvent(SnappyButtonEvent.CLICK);
    }

	public void OnPress()
	{
		if(!_enabled)
		{
			return;
		}

		// Cue names are appended to the fixed path, and an empty name plays nothing.
		if(audioCue != string.Empty)
		{
			AudioManager.Instance.PlayCue(AUDIO_PATH + audioCue);
		}

		if(audioCueSecondary != string.Empty)
		{
			AudioManager.Instance.PlayCue(AUDIO_PATH + audioCueSecondary);
		}

		scaleTween = null;
		container.transform.localScale = pressScale;

		if(sheen != null)
		{
			sheen.SetActive(false);
		}

		TintImages(true);
		Tint(true);

		_pressed = true;
	}

	public void OnRelease()
	{
		if(!_enabled)
		{
			return;
		}
		
		// Release work runs only after a press, so an exit without a press changes nothing.
		if(!_pressed)
		{
			return;
		}
		
		if(sheen != null)
		{
			sheen.SetActive(true);
		}

		TintImages(false);
		Tint(false);
		
		scaleTween = new BasicTween(pressScale.x, 1.0f, 0.35f, Ease.QuintEaseOut);
		
		_pressed = false;
	}

	public void OnPointerExit()
	{
		if(!_enabled)
		{
			return;
		}

		if(_pressed)
		{
			OnRelease();
		}
	}

	/// <summary>
	/// Unless tint is false, this shows the pressed tint as the disabled look. It also turns off
	/// the EventTrigger so input stops reaching the button.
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

		if(eventTrigger != null)
		{
			eventTrigger.enabled = false;
		}
	}
	
	/// <summary>
	/// Always untints, even if Disable was called with tint false.
	/// </summary>
	public void Enable()
	{
		if(_enabled)
		{
			return;
		}

		TintImages(false);
		Tint(false);

		_enabled = true;
		if(eventTrigger != null)
		{
			eventTrigger.enabled = true;
		}
	}

	private void TintImages(bool tint)
	{
		for(int t = 0; t < tintableImages.Count; ++t)
		{
			if(tint)
			{
				tintableImages[t].color = tintColor;
			}
			else
			{
				// Images return to plain white rather than their starting colors. Text, by
				// contrast, restores the color captured at Init.
				tintableImages[t].color = new Color(1.0f, 1.0f, 1.0f);
			}
		}
	}

	private void Tint(bool tint)
	{
		for(int t = 0; t < tintableText.Count; ++t)
		{
			tintableText[t].Tint(tint);
		}
	}
}

/// <summary>
/// Remembers one Text's starting color and its Outline's alpha, so it can switch between a tint
/// color and the starting color.
/// </summary>
public class TintText
{
	private Text text;
	private Color tintColor;
	private Color initialColor;
	private Outline outline;
	private float outlineAlpha;

	public TintText(Text text, Color initialColor, Color tintColor, Outline outline = null)
	{
		this.text = text;
		this.initialColor = initialColor;
		this.tintColor = tintColor;
		this.outline = outline;
		if(outline != null)
		{
			outlineAlpha = outline.effectColor.a;
		}
	}

	/// <summary>
	/// The outline takes the RGB of whichever color is applied but always keeps its original alpha.
	/// </summary>
	public void Tint(bool tint)
	{
		if(tint)
		{
			text.color = tintColor;
			if(outline != null)
			{
				Color o = tintColor;
				o.a = outlineAlpha;
				outline.effectColor = o;
			}
		}
		else
		{
			text.color = initialColor;
			if(outline != null)
			{
				Color o = initialColor;
				o.a = outlineAlpha;
				outline.effectColor = o;
			}
		}
	}
}
