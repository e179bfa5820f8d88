/*
 * Drives one blade slot's track button through four display states: unavailable, available, in
 * progress and completed. UpdateStatus picks the state from the slot's scanned and track-active
 * flags. While the track is in progress, each Update refreshes the countdown text and tweens the
 * meter toward the elapsed fraction, and the state becomes completed once the remaining time goes
 * negative. OnClick either finishes a completed track and moves the game to the results state, or
 * starts an available one, scheduling a local notification and saving player data.
 */
using UnityEngine;
using UnityEngine.UI;

public class AvatarTrackButton : MonoBehaviour
{
	[SerializeField]
	private Image meter;
	[SerializeField]
	private GameObject availablePanel;
	[SerializeField]
	private GameObject completedPanel;
	[SerializeField]
	private GameObject inProgressPanel;
	[SerializeField]
	private GameObject completedBadge;
	[SerializeField]
	private GameObject iconDisabled;
	[SerializeField]
	private Text timer;
	[SerializeField]
	private SnappyButton2 button;

	/// <summary>
	/// Slot last passed to UpdateStatus; UpdateProgressTimer and OnClick read its track end,
	/// duration and flags, so UpdateStatus must run before either of them.
	/// </summary>
	private PlayerSaveDataManager.BladeSlot bladeSlot;
	/// <summary>
	/// Backing field of State; it stays empty until UpdateStatus runs, so until then Update takes
	/// the else branch and keeps the meter full.
	/// </summary>
	private string _state = string.Empty;
	private BasicTween meterTween;
	/// <summary>
	/// Remaining time seen on the previous timer refresh; a new meter tween starts only when this
	/// value changes. It is reset to 0 on entering the in-progress state.
	/// </summary>
	private int lastTime;
	
	private const string STATE_UNAVAILABLE = "unavailable";
	private const string STATE_AVAILABLE = "available";
	private const string STATE_IN_PROGRESS = "inProgress";
	private const string STATE_COMPLETED = "completed";
	/// <summary>
	/// Seconds the button stays disabled after a click.
	/// </summary>
	private const float CLICK_DELAY = 0.5f;
	
	private float clickDelay;

	
	/// <summary>
	/// The meter follows its tween only while in progress and is pinned full in any other state.
	/// After a click the button is disabled each frame until clickDelay counts down to zero or
	/// below, then re-enabled every frame.
	/// </summary>
	public void Update() {
		if (State == STATE_IN_PROGRESS) {
			UpdateProgressTimer ();
			if (meterTween != null) {
				float value = meterTween.Update ();
				meter.fillAmount = value;
			}
		} else {
			meter.fillAmount = 1;
		}
		
		if (clickDelay > 0) {
			button.Disable(false);
			clickDelay -= Time.deltaTime;
		} else {
			button.Enable();
		}
	}

	public void UpdateStatus(PlayerSaveDataManager.BladeSlot bladeSlot) {
		this.bladeSlot = bladeSlot;
		bool scanned = bladeSlot.mWasScanned;
		
		if (scanned) {
			if (bladeSlot.mTrackActive) {
				State = STATE_IN_PROGRESS;
			} else {
				State = STATE_AVAILABLE;
			}
		} else {
			State = STATE_UNAVAILABLE;
		}
	}
	
	/// <summary>
	/// The setter first hides all six state visuals and then re-enables only those for the new
	/// value, so a value matching no case leaves everything hidden. Entering the in-progress state
	/// empties the meter and resets lastTime, so the next timer refresh starts a fresh tween.
	/// </summary>
	private string State {
		get {
			return _state;	
		}
		set {
			availablePanel.SetActive(false);
			completedPanel.SetActive(false);
			inProgressPanel.SetActive(false);
			meter.gameObject.SetActive(false);
			completedBadge.SetActive(false);
			iconDisabled.SetActive(false);
		
			switch (value) {
				case STATE_AVAILABLE:
					availablePanel.SetActive(true);
					break;
				case STATE_UNAVAILABLE:
					iconDisabled.SetActive(true);
					break;
				case STATE_COMPLETED:
					completedPanel.SetActive(true);
					completedBadge.SetActive(true);
					meter.gameObject.SetActive(true);
					meter.fillAmount = 1;
				break;
				case STATE_IN_PROGRESS:
					inProgressPanel.SetActive(true);
					meter.gameObject.SetActive(true);
					meter.color = Color.white;
					meter.fillAmount = 0;
					lastTime = 0;
					break;
			}
			_state = value;
		}
	}
	
	private void UpdateProgressTimer() {
		TimeStamp timeStamp = TimerUtility.GetTimeRemaining ( bladeSlot.mTrackEnd );
		timer.text = timeStamp.hours + ":" + timeStamp.minutes + ":" + timeStamp.seconds;
		
		// Example: with a 3600-second track and 900 seconds left, to = (3600 - 900) / 3600 = 0.75,
		// the duration clamps to 0.5, and the meter eases from its current fill to 0.75.
		if (lastTime != timeStamp.timeRemaining) {
			System.DateTime now = System.DateTime.Now;
			
			int totalTime = bladeSlot.mAvatarTrackDuration;
			int timeRemaining = TimerUtility.GetTimeRemaining ( bladeSlot.mTrackEnd ).timeRemaining;
			float to = ((float)totalTime - (float)timeRemaining) / totalTime;
			float duration = Mathf.Max (0.25f, Mathf.Min (0.5f, to));
			
			meterTween = new BasicTween(meter.fillAmount, to, duration, Ease.QuadEaseOut);
			meter.fillAmount = meterTween.value;
		}
		lastTime = timeStamp.timeRemaining;
		
		// A negative remaining time means the end has passed; switching to completed stops Update
		// from calling this method and pins the meter full.
		if (timeStamp.timeRemaining < 0) {
			State = STATE_COMPLETED;
		}	
		
	}
	
	/// <summary>
	/// Every click restarts the disable delay; the track dialog is then shown in every case except
	/// the completed branch, which returns early.
	/// </summary>
	public void OnClick() {
		clickDelay = CLICK_DELAY;
		
		// Completing closes out the track, saves, refreshes the status from the slot, and builds
		// the choose-blade screen's current blade as the local blade before hiding the dialog and
		// moving to the track results. The current game state is cast to ChooseBladesState, so it
		// must be that state.
		if (State == STATE_COMPLETED) {
			bladeSlot.CompleteAvatarTrack();
			PlayerSaveDataManager.Instance.SavePlayerData();
			UpdateStatus(bladeSlot);
			BladeDescription bladeDescription = ((ChooseBladesState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().CurrentBlade();
			BeyBlade beyBlade = BladeManager.Instance.CreateBeyBlade(0, true, bladeDescription);
			BladeManager.Instance.SetLocalBlade(beyBlade);
			
			DialogManager.Instance.Hide("ChooseBladeDialog");
			((ChooseBladesState)GameStateManager.Instance.GetCurrentState()).NextState(BaseState.StateType.AVATARTRACKRESULTS);
			return;
		} else if (State == STATE_AVAILABLE) {
			// Starting puts the current blade's top part name, upper-cased, in place of
			// #blade_name, and schedules the notification mAvatarTrackDuration seconds from now
			// only when push notifications are on.
			bladeSlot.BeginAvatarTrack(false);
			string message = Translator.Instance.Token("avatar_track_complete_notification");
			BladeDescription bladeDescription = PlayerSaveDataManager.Instance.GetBladeDescription(PlayerSaveDataManager.Instance.CurrentBlade);
			string name = BladeManager.Instance.GetTopPartName(bladeDescription.Top.ObjectName).ToUpper();
			message = message.Replace("#blade_name", name);
			if (PlayerSaveDataManager.Instance.PushNotificationsEnabled) {
				System.DateTime date = System.DateTime.Now + new System.TimeSpan(days:0, hours:0, minutes:0, seconds:bladeSlot.mAvatarTrackDuration);
				NotificationManager.Instance.SendLocalNotification(message, date);
			}
			PlayerSaveDataManager.Instance.SavePlayerData();
			State = STATE_IN_PROGRESS;	
		}
		
		DialogManager.Instance.Show("AvatarTrackDialog");
		
	}

}
