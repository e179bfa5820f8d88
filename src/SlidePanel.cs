/*
 * Slides a panel's RectTransform between closePosition and openPosition with separate x and y
 * tweens, which Update advances while a slide runs. Open activates the object and makes it visible
 * once the slide starts, and a finished close sets its alpha to 0. Completion is reported through
 * Dispatch as "open" or "close", triggered by the y tween alone.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(CanvasGroup))]
public class SlidePanel : MonoBehaviour 
{
    public float openDuration = 0.35f;
    public float closeDuration = 0.35f;

    public EaseFuntion openEase = Ease.ExpoEaseOut;
    public EaseFuntion closeEase = Ease.QuartEaseIn;

	public Vector2 openPosition;
	public Vector2 closePosition;

	public void Init(float openX = 0.0f, float closeX = 0.0f, float openY = 0.0f, float closeY = 0.0f)
	{
		openPosition.x = openX;
		openPosition.y = openY;
		closePosition.x = closeX;
		closePosition.y = closeY;
	}

    private BasicTween xSlide;
    private BasicTween ySlide;

	private EventDispatcher _dispatch;
	public EventDispatcher Dispatch
	{
		get
		{
			if(_dispatch == null)
			{
				_dispatch = new EventDispatcher();
			}

			return _dispatch;
		}
	}

	private bool _sliding;
	private bool _openning;
	private bool _isOpen;

	/// <summary>
	/// fuse is passed straight to both tweens, which also share the same duration and ease. _isOpen
	/// turns true at the start of the slide, not when it ends.
	/// </summary>
	public void Open(float fuse, float durationOffset = 0.0f)
	{
		gameObject.SetActive(true);

        xSlide = new BasicTween(closePosition.x, openPosition.x, openDuration + durationOffset, openEase, fuse);
        ySlide = new BasicTween(closePosition.y, openPosition.y, openDuration + durationOffset, openEase, fuse);

		RectTrans.anchoredPosition = new Vector3(xSlide.value, ySlide.value, 0.0f);

        // Detaching the close handler first means reversing a running close does not later report
        // "close".
        ySlide.RemoveEventListener(BasicTween.COMPLETE, OnCloseComplete);
        ySlide.AddEventListener(BasicTween.COMPLETE, OnOpenComplete);
		_sliding = true;
		_openning = true;
		_isOpen = true;
	}

    public void Close(float fuse, float durationOffset = 0.0f, bool animate = true)
    {
		if(!animate)
		{
			SnapClose();
			return;
		}

        xSlide = new BasicTween(openPosition.x, closePosition.x, closeDuration + durationOffset, closeEase, fuse);
        ySlide = new BasicTween(openPosition.y, closePosition.y, closeDuration + durationOffset, closeEase, fuse);

		RectTrans.anchoredPosition = new Vector2(xSlide.value, ySlide.value);

        ySlide.RemoveEventListener(BasicTween.COMPLETE, OnOpenComplete);
        ySlide.AddEventListener(BasicTween.COMPLETE, OnCloseComplete);
		_sliding = true;
		_openning = false;
		_isOpen = false;
    }

	/// <summary>
	/// Deactivates at once but still runs the close handler, so listeners get "close" and alpha
	/// drops to 0 without any animation.
	/// </summary>
	public void SnapClose()
	{
		gameObject.SetActive(false);
		OnCloseComplete();
		_sliding = false;
		_isOpen = false;
	}

	public bool IsOpen
	{
		get
		{
			return _isOpen;
		}
	}

	public void Update()
	{
		if(_sliding)
		{
            float x = xSlide.Update();
            float y = ySlide.Update();

			RectTrans.anchoredPosition = new Vector2(x, y);

			// Alpha is only restored here, so a panel closed earlier stays invisible until the
			// opening x tween reports it has started.
			if(_openning && xSlide.HasStarted)
			{
				GetComponent<CanvasGroup>().alpha = 1.0f;
			}
		}
	}

	/// <summary>
	/// Unlike SnapClose, this deactivates the panel and detaches both completion handlers without
	/// raising any event. _isOpen is left as it was.
	/// </summary>
	public void Exit()
	{
		gameObject.SetActive(false);

		if(ySlide != null)
		{
            ySlide.RemoveEventListener(BasicTween.COMPLETE, OnOpenComplete);
            ySlide.RemoveEventListener(BasicTween.COMPLETE, OnCloseComplete);
		}
		
		_sliding = false;
	}

	private RectTransform _rectTrans;
	private RectTransform RectTrans
	{
		get
		{
			if(_rectTrans == null)
			{
				_rectTrans = GetComponent<RectTransform>();
			}

			return _rectTrans;
		}
	}

	private void OnOpenComplete()
	{
        ySlide.RemoveEventListener(BasicTween.COMPLETE, OnOpenComplete);
		_openning = false;
		_sliding = false;
		Dispatch.DispatchEvent("open");
	}

	private void OnCloseComplete()
	{
        GetComponent<CanvasGroup>().alpha = 0.0f;
		
		if(ySlide != null)
		{
            ySlide.RemoveEventListener(BasicTween.COMPLETE, OnCloseComplete);
		}

		_sliding = false;
		Dispatch.DispatchEvent("close");
	}
}
