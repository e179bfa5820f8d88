/*
 * Shows the results of an avatar track, switching between a results screen and a level-up screen,
 * then awards coins and beymaster points before showing a continue button. Enter wires the results
 * screen's dispatcher, plays the summary cue and inits the screen; its "init" event enters the
 * results state and starts the coin reward. A "levelUp" event opens the level-up screen for the
 * current part, whose "close" event returns to results, where the screen resumes instead of
 * reopening. The "complete" event awards beymaster points; Exit removes the listeners and closes
 * both screens.
 */
using UnityEngine;
using System.Collections;

public class AvatarTrackResultsDialog : DialogController
{
	#region Fields

	[SerializeField]
	private AvatarTrackResultsScreen resultsScreen;

	[SerializeField]
	private AvatarTrackLevelUpScreen levelUpScreen;

	[SerializeField]
	private GameObject continueButton;

	/// <summary>
	/// Set by OnPartLevelUp before the state change so the level-up screen receives the part.
	/// </summary>
	private LevelUpPartObject levelUPPart;
	
	/// <summary>
	/// STATE_LEVEL_UP also serves as the event name listened for on the results dispatcher.
	/// </summary>
	private const string STATE_RESUTLS = "results";
	private const string STATE_LEVEL_UP = "levelUp";
	
	private string _state = string.Empty;
	
	private int summaryCueID = -1;

	#endregion
	
	#region DialogController implementation
	
	public override void Enter ()
	{
		base.Enter ();

		continueButton.SetActive(false);
		
		//dipatches
		resultsScreen.Dispatch.AddEventListener(STATE_LEVEL_UP, OnPartLevelUp);
		resultsScreen.Dispatch.AddEventListener("complete", OnResultsScreenComplete);
		
		//audio cues
		summaryCueID = AudioManager.Instance.PlayCue("Audio/Cues/BattleSummary", 0, false);

		// Registered before Init so an "init" event raised during Init is still caught.
		resultsScreen.Dispatch.AddEventListener("init", onResultsInit);
		resultsScreen.Init();

		Entered();
	}

	public void Continue()
	{
		GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.CHOOSEBLADE,-1);
	}
	
	private string State
	{
		get { return _state; }
		set 
		{ 
			switch (value)
			{
			case STATE_RESUTLS:
				// _state still holds the previous value here, because it is assigned only after
				// the switch.
				if (_state == STATE_LEVEL_UP)
				{
					resultsScreen.OnReturnFromLevelUp();
				}
				else
				{
					resultsScreen.Open();

				}
				break;

			case STATE_LEVEL_UP:
				
				levelUpScreen.Open(levelUPPart, summaryCueID);
				// Added on each level-up entry and removed again in OnLevelUpScreenClose, so
				// listeners do not pile up.
				levelUpScreen.Dispatch.AddEventListener("close", OnLevelUpScreenClose);
				break;
			}

			_state = value;
		}
	}
	
	public override void Exit (bool terminate)
	{
		base.Exit (terminate);

		// The "init" listener is not removed here since onResultsInit removes it itself.
		resultsScreen.Dispatch.RemoveEventListener (STATE_LEVEL_UP, OnPartLevelUp);
		levelUpScreen.Dispatch.RemoveEventListener ("close", OnLevelUpScreenClose);
		resultsScreen.Dispatch.RemoveEventListener("complete", OnResultsScreenComplete);

		resultsScreen.Close();
		resultsScreen.Kill();
		levelUpScreen.Close();
		
		//remove beymaster listeners
		BeymasterManager.Instance.OnBeymasterLevelUp -= OnBeymasterLevelUp;

		Exited();
	}

	#endregion
	
	#region Event Handling

	private void onResultsInit()
	{
		resultsScreen.Dispatch.RemoveEventListener("init", onResultsInit);

		// Clearing the previous state makes the setter open the results screen instead of resuming
		// it.
		_state = string.Empty;
		State = STATE_RESUTLS;

		//start coroutine to reward coins after delay
		StartCoroutine(RewardCoins());
	}

	private void OnPartLevelUp()
	{
		levelUPPart = new LevelUpPartObject(resultsScreen.CurrentBladePart);
		State = STATE_LEVEL_UP;
	}

	private void OnLevelUpScreenClose()
	{
		levelUpScreen.Dispatch.RemoveEventListener("close", OnLevelUpScreenClose);
		State = STATE_RESUTLS;
	}
	
	#endregion

	private void OnResultsScreenComplete()
	{
		StartCoroutine(RewardBeymasterPoints());
	}

	private IEnumerator RewardCoins(){
		// After 1.5 seconds the coin display is set to the saved point total.
		yield return new WaitForSeconds(1.5f);
		playerPanel.SetCoins(PlayerSaveDataManager.Instance.GetNumPoints());
	}
	
	private IEnumerator RewardBeymasterPoints(){
		//add listener for BeymasterLevelUp
		BeymasterManager.Instance.OnBeymasterLevelUp += OnBeymasterLevelUp;

		//collect battle results
		DataManager.BattleResults results = DataManager.Instance.LastSimulation;

		//get the beymaster reward values for win and loss
		int winReward  = BeymasterManager.Instance.GetBattlePointReward(true);
		int lossReward = BeymasterManager.Instance.GetBattlePointReward(false);

		//get the number of wins and losses from the results
		int winCount  = results.wins;
		// With win reward 5, loss reward 2 and 7 wins, lossCount is 3 and the total is 5*7 + 2*3 =
		// 41.
		int lossCount = 10 - winCount;

		//compute the total beymaster points gained from the battle
		int beymasterPointReward = (winReward * results.wins) + (lossReward * lossCount);

		//reward the player
		BeymasterManager.Instance.AddPoints(beymasterPointReward);
		// The continue button appears half a second after the points are added.
		yield return new WaitForSeconds(0.5f);

		//show continue button
		continueButton.SetActive(true);
	}

	#region Beymaster Handling

	private void OnBeymasterLevelUp()
	{
		// Shows the level-up dialog each time the event fires while this handler is subscribed.
		DialogManager.Instance.Show("BeymasterLevelUpDialog", null, -1);
	}

	#endregion
}
