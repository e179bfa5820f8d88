/*
 * After Init, shows the time left until an end time each frame, using parts from TimerUtility.
 * Once the time left is negative, it shows zeros and reports Complete. The optional clock hand
 * ticks whenever the shown hours, minutes or seconds change. Close stops the updates and clears
 * Complete.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimerDisplay : MonoBehaviour
{
	[SerializeField] private ClockHand clockHand;
	/// <summary>
	/// Starts empty, so the first update always ticks the clock hand.
	/// </summary>
	private string lastTime = "";

	[SerializeField] private Text daysText;
	[SerializeField] private Text hoursText;
	[SerializeField] private Text minutesText;
	[SerializeField] private Text secondsText;

	private System.DateTime endTime;
	private bool init;
	private bool _complete;
	public bool Complete
	{
		get
		{
			return _complete;
		}
	}

	public void Init(System.DateTime endTime)
	{
		this.endTime = endTime;
		init = true;
	}

	public void Close()
	{
		init = false;
		_complete = false;
	}

	void Update()
	{
		if(init)
		{
			var remainingTime = TimerUtility.GetTimeRemaining(endTime);
			if (remainingTime.timeRemaining < 0)
			{
				// The days field is optional; the other three are always written.
				if (daysText != null)
					daysText.text = "00";
				
				hoursText.text = "00";
				minutesText.text = "00";
				secondsText.text = "00";
				_complete = true;
			}
			else
			{
				_complete = false;
				if (daysText != null)
					daysText.text = remainingTime.days;
				
				hoursText.text = remainingTime.hours;
				minutesText.text = remainingTime.minutes;
				secondsText.text = remainingTime.seconds;
			}

			// The comparison uses the joined display strings, so a tick happens once per visible
			// change and never while the value is frozen at zeros.
			if (lastTime != hoursText.text + minutesText.text + secondsText.text && clockHand != null)
				clockHand.Tick();

			lastTime = hoursText.text + minutesText.text + secondsText.text;
		}
	}
}
