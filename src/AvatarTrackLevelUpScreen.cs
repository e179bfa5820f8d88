using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Panel shown over the avatar-track results or the match summary when a part reaches a new level:
/// the part's name and new level. Closing it raises "close" on Dispatch so the results resume filling.
/// </summary>
public class AvatarTrackLevelUpScreen : MonoBehaviour {

	[SerializeField] private Text partNameText;
	[SerializeField] private Text partTypeText;
	[SerializeField] private Text levelText;

	private EventDispatcher _dispatch;

	public EventDispatcher Dispatch {
		get {
			if (_dispatch == null) {
				_dispatch = new EventDispatcher();
			}
			return _dispatch;
		}
	}

	/// <summary>
	/// summaryCueId is the results summary cue that was playing when the level-up interrupted it;
	/// it keeps playing under the level-up cue.
	/// </summary>
	public void Open (LevelUpPartObject part, int summaryCueId) {
		gameObject.SetActive(true);

		partNameText.text = part.PartName.ToUpper();
		partTypeText.text = part.PartType.ToString();
		levelText.text = Translator.Instance.Token("common_level") + " " + part.Level.ToString();

		AudioManager.Instance.PlayCue("Audio/Cues/PlayerLevelUp_Minor", 0, true);
	}

	public void Close () {
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Continue button.
	/// </summary>
	public void OnContinueClick () {
		Close();
		Dispatch.DispatchEvent("close");
	}
}
