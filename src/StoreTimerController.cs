/*
 * Counts down to the end of the store sale, which Init sets as the given start time plus the sale
 * duration, writing days, hours, minutes and seconds as two-digit text each frame. The panel stays
 * invisible from Init until the first SetTime, and the clock hand ticks whenever the shown values
 * change. Setting SoldOut hides the headline and timer and stops the updates.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class StoreTimerController : MonoBehaviour {

	[SerializeField] private RectTransform headlineBackingRect;
	[SerializeField] private RectTransform headlineTextRect;
	[SerializeField] private Text daysNumberText;
	[SerializeField] private Text hoursNumberText;
	[SerializeField] private Text minutesNumberText;
	[SerializeField] private Text secondsNumberText;
	[SerializeField] private GameObject headlineContainer;
	[SerializeField] private GameObject timerContainer;
	[SerializeField] private ClockHand clockHand;

	private bool timeSet;
	private string lastTime = string.Empty;
	private DateTime unlockDate;
	private bool _soldOut;

	public void Init (DateTime startTime) {
		unlockDate = startTime;
		unlockDate = unlockDate.AddSeconds(StoreDialog.kStoreSaleDuration);
		timeSet = false;
		GetComponent<CanvasGroup>().alpha = 0f;
	}

	public bool SoldOut {
		get { 
			return _soldOut;
		}
		set {
			headlineContainer.SetActive(!value);
			timerContainer.SetActive(!value);
			_soldOut = value;
		}
	}

	private void Update () {
		if (_soldOut) {
			return;
		}
		DateTime now = DateTime.Now;
		TimeSpan timeSpan = unlockDate.Subtract(now);
		// Refit background asset to the size of the dynamic text
		headlineBackingRect.sizeDelta = new Vector2(headlineTextRect.sizeDelta.x * 2 + 200, headlineBackingRect.sizeDelta.y);
		SetTime(timeSpan);
	}

	private void SetTime (TimeSpan timeSpan) {
		int daysTotal = (int) timeSpan.TotalDays;
		if (daysTotal > 9) {
			daysNumberText.text = daysTotal.ToString();
		} else if (daysTotal > 0) {
			daysNumberText.text = "0" + daysTotal.ToString();
		} else {
			// Zero and negative values show as 00, so the timer reads all zeros once the sale has
			// ended; days above 99 print in full.
			daysNumberText.text = "00";
		}
		// Each unit subtracts the larger ones already counted: for 1 day 2 h 3 min 4 s, TotalHours
		// 26 minus 24 gives 2, and TotalMinutes 1563 minus 1560 gives 3.
		int hoursTotal = (int) timeSpan.TotalHours - (24 * daysTotal);
		if (hoursTotal > 9) {
			hoursNumberText.text = hoursTotal.ToString();
		} else if (hoursTotal > 0) {
			hoursNumberText.text = "0" + hoursTotal.ToString();
		} else {
			hoursNumberText.text = "00";
		}
		int minutesTotal = (int) timeSpan.TotalMinutes - ((24 * 60 * daysTotal) + (60 * hoursTotal));
		if (minutesTotal > 9) {
			minutesNumberText.text = minutesTotal.ToString();
		} else if (minutesTotal > 0) {
			minutesNumberText.text = "0" + minutesTotal.ToString();
		} else {
			minutesNumberText.text = "00";
		}
		int secondsTotal = (int) timeSpan.TotalSeconds - ((24 * 60 * 60 * daysTotal) + (60 * 60 * hoursTotal) + (60 * minutesTotal));
		if (secondsTotal > 9) {
			secondsNumberText.text = secondsTotal.ToString();
		} else if (secondsTotal > 0) {
			secondsNumberText.text = "0" + secondsTotal.ToString();
		} else {
			secondsNumberText.text = "00";
		}
		if (!timeSet) {
			timeSet = true;
			GetComponent<CanvasGroup>().alpha = 1f;
		}

		// Comparing with the previous frame's values ticks the clock hand about once per second
		// rather than every frame.
		if (lastTime != daysTotal.ToString() + hoursTotal.ToString() + minutesTotal.ToString() + secondsTotal.ToString()) {
			if (clockHand != null) {
				clockHand.Tick();
			}
		}

		lastTime = daysTotal.ToString() + hoursTotal.ToString() + minutesTotal.ToString() + secondsTotal.ToString();
	}
}
