using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Contest panel of a promo-contest blade in the blade room: the blade's name and whether the
/// contest time is over (the reward is paid then).
/// </summary>
public class ElitePromoProgressController : MonoBehaviour
{
	[SerializeField] private Text bladeNameText;
	[SerializeField] private Text rewardText;
	[SerializeField] private GameObject inProgressLabel;
	[SerializeField] private GameObject completeLabel;

	public void Init(BladeLayer top, PromoConstestData contest) {
		bladeNameText.text = top.PartName.ToUpper();
		rewardText.text = contest.Reward.ToString("#,##0");
		inProgressLabel.SetActive(!contest.ChallengeTimesUp);
		completeLabel.SetActive(contest.ChallengeTimesUp);
	}
}
