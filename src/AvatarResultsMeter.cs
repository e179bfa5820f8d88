using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Experience meter of one blade part on the avatar-track results screen. It fills from the part's
/// experience before the run to its saved experience (which holds the run's), one level segment at a
/// time. Dispatch raises "open" when the meter has appeared, "levelUp" when the fill reaches the next
/// level (filling then waits for BuildMeterTween and FillMeter(false)), and "complete" when all the
/// experience is shown.
/// </summary>
public class AvatarResultsMeter : MonoBehaviour {

	/// <summary>
	/// Seconds one level segment takes to fill.
	/// </summary>
	public const float FILL_DURATION = 1.0f;

	[SerializeField] private Text partNameText;
	[SerializeField] private Text levelText;
	[SerializeField] private Text experienceText;
	[SerializeField] private Image fillImage;

	[HideInInspector] public bool complete;

	private BladePart _bladePart;
	private EventDispatcher _dispatch;

	private int _endExperience;
	private float _currentExperience;
	private int _level;

	private BasicTween _openTween;
	private BasicTween _meterTween;
	private bool _filling;

	public BladePart BladePart {
		get {
			return _bladePart;
		}
	}

	public EventDispatcher Dispatch {
		get {
			if (_dispatch == null) {
				_dispatch = new EventDispatcher();
			}
			return _dispatch;
		}
	}

	/// <summary>
	/// currentExperience is the part's saved experience, which already holds gainedExperience.
	/// </summary>
	public void Init (BladePart part, int gainedExperience, int currentExperience) {
		_bladePart = part;
		_endExperience = currentExperience;
		_currentExperience = Mathf.Max(0, currentExperience - gainedExperience);
		_level = PlayerSaveDataManager.GetLevelFromExpPoints((int)_currentExperience);
		complete = false;
		_filling = false;
		_meterTween = null;

		partNameText.text = part.PartName.ToUpper();
		ShowLevel();
		ShowExperience();
	}

	/// <summary>
	/// The meter grows in after the delay and raises "open" once it is fully shown.
	/// </summary>
	public void Open (float delay) {
		gameObject.SetActive(true);
		_openTween = new BasicTween(0f, 1f, 0.35f, Ease.ExpoEaseOut, delay);
		transform.localScale = new Vector3(_openTween.value, _openTween.value, 1f);
		_openTween.AddEventListener("complete", OnOpenComplete);
	}

	/// <summary>
	/// Starts filling. With buildTween the segment is built here; after a level-up the caller builds
	/// it with BuildMeterTween and passes false.
	/// </summary>
	public void FillMeter (bool buildTween) {
		if (buildTween) {
			BuildMeterTween();
		}
		_filling = true;
	}

	/// <summary>
	/// Builds the tween for the next segment: from the shown experience to the end of the run's
	/// experience or to the next level's threshold, whichever comes first.
	/// </summary>
	public void BuildMeterTween () {
		float to = _endExperience;
		int nextThreshold = GetNextLevelThreshold();
		if (nextThreshold >= 0 && nextThreshold < to) {
			to = nextThreshold;
		}
		_meterTween = new BasicTween(_currentExperience, to, FILL_DURATION, Ease.QuadEaseOut);
	}

	private void Update () {
		if (_openTween != null) {
			float scale = _openTween.Update();
			transform.localScale = new Vector3(scale, scale, 1f);
		}

		if (_filling && _meterTween != null) {
			_currentExperience = _meterTween.Update();
			ShowExperience();
			if (_meterTween.IsComplete) {
				_currentExperience = _meterTween.to;
				ShowExperience();
				OnSegmentComplete();
			}
		}
	}

	private void OnOpenComplete () {
		_openTween.RemoveEventListener("complete", OnOpenComplete);
		_openTween = null;
		transform.localScale = Vector3.one;
		Dispatch.DispatchEvent("open");
	}

	/// <summary>
	/// A reached level threshold raises "levelUp" and waits; otherwise the meter is complete.
	/// </summary>
	private void OnSegmentComplete () {
		_filling = false;
		_meterTween = null;

		int level = PlayerSaveDataManager.GetLevelFromExpPoints((int)_currentExperience);
		if (level > _level) {
			_level = level;
			_bladePart.Level = level;
			ShowLevel();
			Dispatch.DispatchEvent("levelUp");
			return;
		}

		complete = true;
		Dispatch.DispatchEvent("complete");
	}

	/// <summary>
	/// -1 at the top level, where no threshold is left.
	/// </summary>
	private int GetNextLevelThreshold () {
		int maxLevel = PlayerSaveDataManager.GetLevelFromExpPoints(int.MaxValue);
		if (_level >= maxLevel) {
			return -1;
		}
		return PlayerSaveDataManager.GetExpAtLevel(_level + 1);
	}

	private void ShowLevel () {
		levelText.text = Translator.Instance.Token("common_level") + " " + _level.ToString();
	}

	/// <summary>
	/// The fill is the share of the current level's range, full at the top level.
	/// </summary>
	private void ShowExperience () {
		experienceText.text = ((int)_currentExperience).ToString("#,##0");

		int levelStart = PlayerSaveDataManager.GetExpAtLevel(_level);
		int nextThreshold = GetNextLevelThreshold();
		if (nextThreshold < 0) {
			fillImage.fillAmount = 1f;
		} else {
			fillImage.fillAmount = Mathf.Clamp01((_currentExperience - levelStart) / (nextThreshold - levelStart));
		}
	}
}
