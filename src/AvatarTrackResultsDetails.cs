/*
 * Shows the totals of a simulated battle run (wins, bursts, coins, experience and beymaster
 * points) and reveals the three reward panels only after a delay. Init fills the texts, hides the
 * panels and hooks the history button. Open starts the countdown that Update runs down each frame.
 * Close hides everything and unhooks the button, so each Init is paired with one Close.
 */
using UnityEngine;
using UnityEngine.UI;

public class AvatarTrackResultsDetails : MonoBehaviour {

	[SerializeField]
	private Text winsText;
	[SerializeField]
	private Text burstsText;
	[SerializeField]
	private GameObject beycoinsRewardPanel;	
	[SerializeField]
	private GameObject xpRewardPanel;	
	[SerializeField]
	private GameObject beymasterRewardPanel;
    [SerializeField]
    private Text beycoinsRewardText;
    [SerializeField]
    private Text beymasterPointsRewardText;
    [SerializeField]
	private Text xpRewardText;
	[SerializeField]
	private SnappyButton2 battleHistoryButton;

	private bool _open;
	private float _delay;

    private int beymasterPointReward;

    #region Public Functions

    public void Init(DataManager.BattleResults results) {
		winsText.text = "+" + results.wins;
		burstsText.text = "+" + results.bursts;
		// The "#,##0" format adds group separators, so 12345 shows as +12,345.
		beycoinsRewardText.text = "+" + results.points.ToString("#,##0");
		xpRewardText.text = "+" + results.experience.ToString("#,##0");


        int winPointReward = BeymasterManager.Instance.GetBattlePointReward(true);
        int lossPointReward = BeymasterManager.Instance.GetBattlePointReward(false);

        int numWins = results.wins;
        // The run is counted as ten battles, so every battle not won counts as a loss; 7 wins
        // gives 3 losses.
        int numLosses = 10 - numWins;

        // Example: with a win reward of 20 and a loss reward of 5, 7 wins gives 7*20 + 3*5 = 155
        // points.
        beymasterPointReward = (winPointReward * results.wins) + (lossPointReward * numLosses);

        beymasterPointsRewardText.text = "+" + (beymasterPointReward).ToString("#,##0");

		// Panels start hidden so that Update can reveal them once the Open delay has run out.
		beycoinsRewardPanel.SetActive(false);
		xpRewardPanel.SetActive(false);
		beymasterRewardPanel.SetActive(false);

		battleHistoryButton.AddEventListener("click", OnBattleHistoryClick);
	}
	
	public void Update() {
		if(_open) {
			if(_delay > 0) {
				_delay -= Time.deltaTime;
			} else {
				beycoinsRewardPanel.SetActive(true);
				xpRewardPanel.SetActive(true);
				beymasterRewardPanel.SetActive(true);
			}
		}
	}

	public void Open(float delay) {
		gameObject.SetActive(true);
		_delay = delay;
		_open = true;
    }

    public void Close() {
		gameObject.SetActive(false);
		beycoinsRewardPanel.SetActive(false);
		xpRewardPanel.SetActive(false);
		beymasterRewardPanel.SetActive(false);
		battleHistoryButton.RemoveEventListener("click", OnBattleHistoryClick);
	}
	#endregion
	#region Private Functions
	private void OnBattleHistoryClick(string buttonID) {
		DialogManager.Instance.Show("BattleHistory", null, 0);
	}


    #endregion
}
