/*
 * A CustomButton that idles with a spinning ring and reacts to presses with scale, rotation, tint
 * and a jittering label. Init parks it off screen at (−180, −320). Open arms a delay, after which
 * Update pops it in once at (−180, 180). Close slides it back down and clears the flags, so the
 * next Open plays the appearance again.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ReadyButton : CustomButton
{
	[SerializeField] private GameObject spinRing;
	[SerializeField] private GameObject middleRing;
	[SerializeField] private GameObject baseRing;
	[SerializeField] private GameObject text;

	private Vector3 spinSpeedDefault = new Vector3(0,0,-2.5f);
	private Vector3 spinSpeedPressed = new Vector3(0,0,9);
	private Vector3 pressRotation = new Vector3(0, 0, 180);
	private Vector3 upRotation = new Vector3(0, 0, 0);
	private Vector3 pressScale = new Vector3 (.9f, .9f, .9f);
	private Vector3 defaultScale = new Vector3 (1, 1, 1);

	private bool _open;
	private bool _hasAppeared;
	private float openDelay;

	public override void Init()
	{
		base.Init ();
		gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(-180, -320);
	}
	
	public void Update()
	{
		if (_pressed)
		{
			// Spin amounts are applied once per frame, not scaled by frame time.
			spinRing.transform.Rotate(spinSpeedPressed);
			// While held, the label jumps to a random offset of up to 5 units on each axis every
			// frame.
			float x = Random.Range(-5f, 5f);
			float y = Random.Range(-5f, 5f);
			text.transform.localPosition = new Vector3(x, y, 0);
		}
		else
		{
			spinRing.transform.Rotate(spinSpeedDefault);
			text.transform.localPosition = new Vector3(0, 0, 0);
		}

		if (_open)
		{
			if (openDelay <= 0)
			{
				// _hasAppeared makes the pop-in run only once per Open.
				if (!_hasAppeared)
				{
					// Starts at 30% scale and 180° rotation, then eases to full size and upright
					// over one second.
					container.transform.localScale = new Vector3(.3f, .3f, 1);
					gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(-180, 180);

					baseRing.transform.localEulerAngles = pressRotation;
					baseRing.AnimateRotationTo (upRotation, 1, EaseMode.Out, EaseType.Exponential);

					container.AnimateScaleTo (defaultScale, 1, EaseMode.Out, EaseType.Exponential);

					_hasAppeared = true;
				}
			}
			else
			{
				openDelay -= Time.deltaTime;
			}
		}
	}

	public override void OnPointerDown(PointerEventData eventData)
	{
		base.OnPointerDown (eventData);

		spinRing.AnimateScaleTo (new Vector3 (1.3f, 1.3f, 1.3f), .35f, EaseMode.Out, EaseType.Exponential);
		container.AnimateScaleTo(pressScale, .35f, EaseMode.Out, EaseType.Exponential);

		baseRing.AnimateRotationTo (pressRotation, .35f, EaseMode.Out, EaseType.Exponential);

		middleRing.GetComponent<Image> ().color = Color.gray;
	}

	public override void OnPointerUp (PointerEventData eventData)
	{
		base.OnPointerUp (eventData);

		spinRing.AnimateScaleTo (new Vector3 (1f, 1f, 1f), .35f, EaseMode.Out, EaseType.Exponential);
		container.AnimateScaleTo(defaultScale, .35f, EaseMode.Out, EaseType.Exponential);

		baseRing.AnimateRotationTo (upRotation, .35f, EaseMode.Out, EaseType.Exponential);

		middleRing.GetComponent<Image> ().color = Color.white;
	}

	/// <summary>
	/// The default delay is 3.5 seconds.
	/// </summary>
	public void Open(float delay = 3.5f)
	{
		openDelay = delay;
		_open = true;
		_hasAppeared = false;
	}

	public void Close()
	{
		gameObject.AnimateUIPositionTo(new Vector2 (-180, -320), .35f, EaseMode.In, EaseType.Quartic);

		_open = false;
		_hasAppeared = false;
	}
}
