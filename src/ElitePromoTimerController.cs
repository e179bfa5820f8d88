using UnityEngine;

/// <summary>
/// Countdown to the end of the promo contest of the blade on show in the blade room.
/// </summary>
public class ElitePromoTimerController : MonoBehaviour
{
	[SerializeField] private TimerDisplay timer;

	public void Enter() {
		Hide();
	}

	public void Exit() {
		timer.Close();
		Hide();
	}

	public void Show() {
		gameObject.SetActive(true);
	}

	public void Hide() {
		gameObject.SetActive(false);
	}

	public void SetContest(PromoConstestData contest) {
		timer.Init(contest.EndTime);
	}
}
