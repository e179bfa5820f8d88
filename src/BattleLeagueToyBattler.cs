/*
 * Runs a toy-battle league screen as either a single head-to-head match or a bracket tournament,
 * stepping through a VS intro, a round-by-round battle, a match result and a final scoreboard.
 * LeftWin or RightWin scores a round, pushes a Round snapshot, and then either starts the next
 * round or declares a winner once a side's total reaches 3. Coroutines time the transitions, while
 * _matchOver, the round stack and the two panels' Wins and Score carry state between them.
 * Tournament matches feed the bracket and draws are replayed; final points go into a
 * name-to-points map that is returned to the dialog when the results are dismissed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BattleLeagueToyBattler : MonoBehaviour
{
	[SerializeField]
	private GameObject _vs;

	[SerializeField]
	private ProfileDisplay _leftVs;

	[SerializeField]
	private ProfileDisplay _rightVs;

	[SerializeField]
	private GameObject _battle;

	[SerializeField]
	private GameObject _battleDimmer;

	[SerializeField]
	private GameObject _battleMenu;

	[SerializeField]
	private ProfileDisplay _matchResults;

	[SerializeField]
	private GameObject _matchResultsDraw;

	[SerializeField]
	private BattleLeagueTournament _tournament;

	[SerializeField]
	private BattleLeagueScoreboard _finalScores;

	[SerializeField]
	private Text _battleRound;

	[SerializeField]
	private GameObject _roundEffects;

	[SerializeField]
	private GameObject _nextRoundButton;

	[SerializeField]
	private GameObject _previousRoundButton;

	[SerializeField]
	private BattleLeagueToyBattlePanel _leftBattle;

	[SerializeField]
	private BattleLeagueToyBattlePanel _rightBattle;

	[SerializeField]
	private GameObject _battleControls;

	[SerializeField]
	private GameObject _battleRoundDisplay;

	[SerializeField]
	private Text _battleRoundDisplayText;

	/// <summary>
	/// Objects shown only in tournament mode; _singleMatchItems holds their single-match
	/// counterparts, and each set is toggled opposite to the other.
	/// </summary>
	[SerializeField]
	private GameObject[] _tournamentItems = new GameObject[0];

	[SerializeField]
	private GameObject[] _singleMatchItems = new GameObject[0];

	private bool _isTournament;

	private ProfileInfo[] _players;

	private ProfileInfo _leftPlayer;

	private ProfileInfo _rightPlayer;

	/// <summary>
	/// Set once a winner or draw is declared; it blocks win and finish-selection input until
	/// BeginBattle or RestartMatch clears it.
	/// </summary>
	private bool _matchOver;

	/// <summary>
	/// One snapshot per finished round, newest on top; PreviousRound pops it to undo a round, its
	/// count gives the round number, and CheckForWinner reads every entry for analytics.
	/// </summary>
	private Stack<Round> _rounds = new Stack<Round>();

	/// <summary>
	/// Maps player user name to points earned; it stays null until BuildNewScores fills it from the
	/// final results.
	/// </summary>
	private Dictionary<string, int> _newScores;

	/// <summary>
	/// Finish type of the latest reported win for each side; reporting a win for one side clears
	/// the other side's finish to null.
	/// </summary>
	private string _leftFinish;

	private string _rightFinish;

	/// <summary>
	/// True while the battle theme plays, so back-to-back tournament matches don't restart it;
	/// OnDisable uses it to restore the general theme.
	/// </summary>
	private bool _battleMusic;

	/// <summary>
	/// Sets up a one-off match: single-match items on, tournament items off, every stage hidden,
	/// then the VS intro for the two given players. Clearing _newScores first keeps an earlier
	/// result from being reported.
	/// </summary>
	public void BeginMatch(ProfileInfo left, ProfileInfo right)
	{
		_newScores = null;
		for (int i = 0; i < _tournamentItems.Length; i++)
		{
			_tournamentItems[i].SetActive(false);
		}
		for (int j = 0; j < _singleMatchItems.Length; j++)
		{
			_singleMatchItems[j].SetActive(true);
		}
		_vs.SetActive(false);
		_battle.SetActive(false);
		_matchResults.gameObject.SetActive(false);
		_matchResultsDraw.SetActive(false);
		_tournament.gameObject.SetActive(false);
		_finalScores.gameObject.SetActive(false);
		_isTournament = false;
		_players = new ProfileInfo[0];
		_leftPlayer = left;
		_rightPlayer = right;
		ShowVS();
	}

	/// <summary>
	/// Hands the players to the bracket view, hides every stage and, after a 0.75 s delay, advances
	/// the bracket with no winner to show the first pairing.
	/// </summary>
	public void BeginTournament(ProfileInfo[] players)
	{
		_newScores = null;

		for (int i = 0; i < _tournamentItems.Length; i++)
		{
			_tournamentItems[i].SetActive(true);
		}
		for (int j = 0; j < _singleMatchItems.Length; j++)
		{
			_singleMatchItems[j].SetActive(false);
		}
		_isTournament = true;
		_players = players;
		_tournament.SetPlayers(players);
		_vs.SetActive(false);
		_battle.SetActive(false);
		_matchResults.gameObject.SetActive(false);
		_matchResultsDraw.SetActive(false);
		_tournament.gameObject.SetActive(false);
		_finalScores.gameObject.SetActive(false);
		StartCoroutine(DelayedTournamentStart());
	}

	/// <summary>
	/// Replays the current pairing from zero wins with an empty round stack; DeclareWinnerRoutine
	/// calls this when a tournament match ends in a draw.
	/// </summary>
	public void RestartMatch()
	{
		_battle.SetActive(true);
		_matchOver = false;
		_leftBattle.SetScore(0, false);
		_rightBattle.SetScore(0, false);
		_leftBattle.SetWins(0);
		_rightBattle.SetWins(0);
		_rounds.Clear();
		_battleMenu.SetActive(false);
		StartNewRound(true);
		UpdateNextPrevious();
	}

	/// <summary>
	/// Both cancel paths return to the arena without passing scores, unlike ResultsShown.
	/// </summary>
	public void CancelTournament()
	{
		_battleMenu.SetActive(false);
		GetComponentInParent<BattleLeagueDialog>().LoadArena(true);
	}

	public void CancelMatch()
	{
		_battleMenu.SetActive(false);
		GetComponentInParent<BattleLeagueDialog>().LoadArena(true);
	}

	/// <summary>
	/// Returns to the arena with the scores that BuildNewScores collected, or null if no results
	/// were built.
	/// </summary>
	public void ResultsShown()
	{
		GetComponentInParent<BattleLeagueDialog>().LoadArena(true, _newScores);
	}

	private IEnumerator DelayedTournamentStart()
	{
		yield return new WaitForSeconds(0.75f);
		yield return AdvanceTournamentRoutine(null);
	}

	/// <summary>
	/// Shows the bracket and advances it with the previous match's winner, which is null on the
	/// first call.
	/// </summary>
	private IEnumerator AdvanceTournamentRoutine(ProfileInfo winner)
	{
		_vs.SetActive(false);
		_battle.SetActive(false);
		_matchResults.gameObject.SetActive(false);
		_matchResultsDraw.SetActive(false);
		_tournament.gameObject.SetActive(true);
		_finalScores.gameObject.SetActive(false);
		AudioManager.Instance.PlayCue("Audio/Cues/BL_Bracket_Spawn", 0, true);
		_tournament.gameObject.SetActive(true);
		yield return _tournament.AdvanceTournament(winner);
		_tournament.gameObject.SetActive(false);
		yield return new WaitForSeconds(0.25f);
		// When the bracket is done, every placed player gets points and a place; otherwise the
		// bracket's next pair plays.
		if (_tournament.IsDone)
		{
			_finalScores.gameObject.SetActive(true);
			BattleLeagueScoreboard.CustomResult[] results = new BattleLeagueScoreboard.CustomResult[_tournament.PlayerPlacement.Count];
			for (int i = 0; i < results.Length; i++)
			{
				int place = -1;
				// Points scale with bracket size. With 8 players maxScore is 1600, so first gets
				// 1600 (place 1), second 800 (place 2), third and fourth 400 (both place 3), and
				// everyone else keeps the default 200 with place -1.
				int maxScore = _tournament.PlayerPlacement.Count * 200;
				int score = maxScore / 8;
				switch (i)
				{
				case 0:
					score = maxScore;
					place = 1;
					break;
				case 1:
					score = maxScore / 2;
					place = 2;
					break;
				case 2:
				case 3:
					score = maxScore / 4;
					place = 3;
					break;
				}
				results[i] = new BattleLeagueScoreboard.CustomResult(_tournament.PlayerPlacement[i], score, place);
			}
			BuildNewScores(results);
			_finalScores.LoadResults(results);
			AnalyticsManager.Instance.RecordLeagueToyTournament(BattleLeagueDialog.CurrentLeagueSlotId, _tournament.PlayerPlacement.Count);
		}
		else
		{
			_leftPlayer = _tournament.CurrentPlayer1;
			_rightPlayer = _tournament.CurrentPlayer2;
			ShowVS();
		}
	}

	/// <summary>
	/// Loads both players into the VS cards and hides every stage; the countdown coroutine is what
	/// actually shows the VS card.
	/// </summary>
	public void ShowVS()
	{
		AudioManager.Instance.PlayCue("Audio/Cues/BL_Tournament_VS");
		_leftVs.SetProfile(_leftPlayer);
		_rightVs.SetProfile(_rightPlayer);
		_vs.SetActive(false);
		_battle.SetActive(false);
		_matchResults.gameObject.SetActive(false);
		_matchResultsDraw.SetActive(false);
		_tournament.gameObject.SetActive(false);
		_finalScores.gameObject.SetActive(false);
		StartCoroutine(BattleCountdownRoutine());
	}

	/// <summary>
	/// Shows VS for 2.5 s, zooms the camera in, and opens the battle 1.5 s later. The music is
	/// stopped and the battle theme started only when _battleMusic is false, which is on the first
	/// match.
	/// </summary>
	private IEnumerator BattleCountdownRoutine()
	{
		_vs.SetActive(true);
		yield return new WaitForSeconds(2.5f);
		_vs.SetActive(false);
		ZoomCameraIn();
		if (!_battleMusic)
		{
			MusicManager.Instance.Stop();
		}
		yield return new WaitForSeconds(1.5f);
		if (!_battleMusic)
		{
			MusicManager.Instance.Play("Theme_RC");
			_battleMusic = true;
		}
		BeginBattle();
	}

	/// <summary>
	/// Restores the general theme on disable, but only if the battle theme was started.
	/// </summary>
	private void OnDisable()
	{
		if (_battleMusic)
		{
			MusicManager.Instance.Play("Theme_General");
			_battleMusic = false;
		}
	}

	/// <summary>
	/// Expects the active camera to be a FlyByCamera; ZoomCameraOut applies the opposite parameters
	/// when a result leads back to the bracket or the scoreboard.
	/// </summary>
	private void ZoomCameraIn()
	{
		FlyByCamera flyByCamera = CameraManager.Instance.GetActiveCamera() as FlyByCamera;
		flyByCamera.ModifyParams(new Vector3(0.02f, 9f, 2.5f), 0.5f, 0f);
	}

	private void ZoomCameraOut()
	{
		FlyByCamera flyByCamera = CameraManager.Instance.GetActiveCamera() as FlyByCamera;
		flyByCamera.ModifyParams(new Vector3(-0.02f, 30f, 30f), 0.5f, 0f);
	}

	public void StartNewRound(bool roundChange = true)
	{
		StartCoroutine(StartNewRoundRoutine(roundChange));
	}

	/// <summary>
	/// Shows the round prompt with the next round number (stack count plus one) and hides the
	/// controls for 2.25 s in all. With roundChange false the header label is set at once; with
	/// true it is set after 1 s together with UpdateWins, and the header object is toggled off and
	/// on so anything that runs on enable plays again. Both panel scores are reset before the
	/// controls return.
	/// </summary>
	public IEnumerator StartNewRoundRoutine(bool roundChange = true)
	{
		string roundText = Translator.Instance.Token("battle_round") + " " + (_rounds.Count + 1);
		if (!roundChange)
		{
			_battleRound.text = roundText;
		}
		AudioManager.Instance.PlayCue("Audio/Cues/RoundPrompt", 250);
		_battleControls.SetActive(false);
		_battleRoundDisplayText.text = roundText;
		_battleRoundDisplay.SetActive(true);
		yield return new WaitForSeconds(1f);
		if (roundChange)
		{
			AudioManager.Instance.PlayCue("Audio/Cues/BL_Tournament_RoundWin");
			UpdateWins();
			_battleRound.text = roundText;
			_battleRound.gameObject.SetActive(false);
			_battleRound.gameObject.SetActive(true);
		}
		yield return new WaitForSeconds(1.25f);
		_leftBattle.SetScore(0, false);
		_rightBattle.SetScore(0, false);
		UpdateNextPrevious();
		AudioManager.Instance.PlayCue("Audio/Cues/BL_Tournament_PlayerSpawn");
		_battleRoundDisplay.SetActive(false);
		_battleControls.SetActive(true);
	}

	/// <summary>
	/// Loads both players into their panels and opens the battle at round 1; passing false sets the
	/// round label immediately because there are no wins to refresh.
	/// </summary>
	public void BeginBattle()
	{
		_roundEffects.SetActive(false);
		_matchOver = false;
		_rounds.Clear();
		_leftBattle.Load(_leftPlayer);
		_rightBattle.Load(_rightPlayer);
		_vs.SetActive(false);
		_battle.SetActive(true);
		_matchResults.gameObject.SetActive(false);
		_matchResultsDraw.SetActive(false);
		_tournament.gameObject.SetActive(false);
		_finalScores.gameObject.SetActive(false);
		StartNewRound(false);
		UpdateNextPrevious();
	}

	/// <summary>
	/// Survivor and RingOut score 1 and Burst scores 2; any other string, null included, scores 0.
	/// </summary>
	private int GetScoreForFinish(string finish)
	{
		switch (finish)
		{
		default:
			return 0;
		case "Survivor":
		case "RingOut":
			return 1;
		case "Burst":
			return 2;
		}
	}

	/// <summary>
	/// Ignored once the match is over. Otherwise it clears the right finish, sets the left score
	/// from the finish, closes any open finish picker and advances through NextRound.
	/// </summary>
	public void LeftWin(string finish)
	{
		if (!_matchOver)
		{
			_rightFinish = null;
			_leftFinish = finish;
			int score = GetScoreForFinish(finish);
			_leftBattle.SetScore(score, true);
			CancelFinish();
			UpdateNextPrevious();
			NextRound();
		}
	}

	/// <summary>
	/// Mirror of LeftWin for the right side.
	/// </summary>
	public void RightWin(string finish)
	{
		if (!_matchOver)
		{
			_rightFinish = finish;
			_leftFinish = null;
			int score = GetScoreForFinish(finish);
			_rightBattle.SetScore(score, true);
			UpdateNextPrevious();
			CancelFinish();
			NextRound();
		}
	}

	/// <summary>
	/// A side's total is its carried wins plus this round's score. Once either total reaches 3, the
	/// higher total wins and equal totals draw; for example, left with 2 wins taking a Burst has 2
	/// + 2 = 4 and wins. It then tallies every finish type on the stack, for both sides, for
	/// analytics and returns true; otherwise it returns false.
	/// </summary>
	private bool CheckForWinner()
	{
		int leftWinnings = _leftBattle.Wins + _leftBattle.Score;
		int rightWinnings = _rightBattle.Wins + _rightBattle.Score;
		if (leftWinnings >= 3 || rightWinnings >= 3)
		{
			if (leftWinnings == rightWinnings)
			{
				DeclareWinner(null);
			}
			else if (leftWinnings > rightWinnings)
			{
				DeclareWinner(_leftPlayer);
			}
			else
			{
				DeclareWinner(_rightPlayer);
			}
			int survivorFinishes = 0;
			int ringOuts = 0;
			int bursts = 0;
			foreach (Round round in _rounds)
			{
				switch (round.LeftFinish)
				{
				case "Survivor":
					survivorFinishes++;
					break;
				case "RingOut":
					ringOuts++;
					break;
				case "Burst":
					bursts++;
					break;
				}
				switch (round.RightFinish)
				{
				case "Survivor":
					survivorFinishes++;
					break;
				case "RingOut":
					ringOuts++;
					break;
				case "Burst":
					bursts++;
					break;
				}
			}
			AnalyticsManager.Instance.RecordLeagueToyHeadToHead(BattleLeagueDialog.CurrentLeagueSlotId, _isTournament, _rounds.Count, survivorFinishes, ringOuts, bursts);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Sets _matchOver before the result sequence starts, so a late win report cannot push another
	/// round.
	/// </summary>
	private void DeclareWinner(ProfileInfo profile)
	{
		_matchOver = true;
		StartCoroutine(DeclareWinnerRoutine(profile));
	}

	/// <summary>
	/// Takes both panels' wins from the newest snapshot, or 0 when the stack is empty; after
	/// PreviousRound pops, this restores the earlier totals.
	/// </summary>
	private void UpdateWins()
	{
		Round lastRound = ((_rounds.Count != 0) ? _rounds.Peek() : null);
		_leftBattle.SetWins((lastRound != null) ? lastRound.LeftWins : 0);
		_rightBattle.SetWins((lastRound != null) ? lastRound.RightWins : 0);
	}

	/// <summary>
	/// Shows a match-complete prompt, updates wins, then shows the winner card or the draw card for
	/// 2 s. In a tournament a draw replays the pair and a win advances the bracket; in a single
	/// match the scoreboard shows win and loss points, or draw points for both players at place 1.
	/// </summary>
	private IEnumerator DeclareWinnerRoutine(ProfileInfo profile)
	{
		AudioManager.Instance.PlayCue("Audio/Cues/RoundPrompt", 250);
		_battleControls.SetActive(false);
		_battleRoundDisplayText.text = Translator.Instance.Token("battle_league_match_complete");
		_battleRoundDisplay.SetActive(true);
		yield return new WaitForSeconds(1f);
		UpdateWins();
		AudioManager.Instance.PlayCue("Audio/Cues/BL_Tournament_RoundWin");
		yield return new WaitForSeconds(1.25f);
		_battleRoundDisplay.SetActive(false);
		_battle.SetActive(false);
		AudioManager.Instance.PlayCue("Audio/Cues/BL_Tournament_MatchWinner");
		if (profile != null)
		{
			_matchResults.gameObject.SetActive(true);
			_matchResults.SetProfile(profile);
		}
		else
		{
			_matchResultsDraw.SetActive(true);
		}
		yield return new WaitForSeconds(2f);
		_matchResults.gameObject.SetActive(false);
		_matchResultsDraw.SetActive(false);
		yield return new WaitForSeconds(1f);
		if (_isTournament)
		{
			if (profile == null)
			{
				RestartMatch();
			}
			else
			{
				ZoomCameraOut();
				yield return AdvanceTournamentRoutine(profile);
			}
		}
		else
		{
			ZoomCameraOut();
			_matchResultsDraw.SetActive(false);
			_matchResults.gameObject.SetActive(false);
			_finalScores.gameObject.SetActive(true);
			BattleLeagueScoreboard.CustomResult[] results = null;
			if (profile != null)
			{
				// Whichever of the two players is not the winner, compared by reference.
				ProfileInfo loser = (profile != _leftPlayer) ? _leftPlayer : _rightPlayer;
				results = new BattleLeagueScoreboard.CustomResult[2]
				{
					new BattleLeagueScoreboard.CustomResult(profile, BattleLeagueDigitalResults.kWinPoints, 1),
					new BattleLeagueScoreboard.CustomResult(loser, BattleLeagueDigitalResults.kLossPoints, 2)
				};
			}
			else
			{
				results = new BattleLeagueScoreboard.CustomResult[2]
				{
					new BattleLeagueScoreboard.CustomResult(_leftPlayer, BattleLeagueDigitalResults.kDrawPoints, 1),
					new BattleLeagueScoreboard.CustomResult(_rightPlayer, BattleLeagueDigitalResults.kDrawPoints, 1)
				};
			}
			BuildNewScores(results);
			_finalScores.LoadResults(results);
		}
	}

	/// <summary>
	/// Keeps only non-zero scores, keyed by each player's built user name; when a name repeats, the
	/// later result overwrites the earlier one.
	/// </summary>
	private void BuildNewScores(BattleLeagueScoreboard.CustomResult[] results)
	{
		_newScores = new Dictionary<string, int>();
		foreach (BattleLeagueScoreboard.CustomResult result in results)
		{
			if (result.Score != 0)
			{
				_newScores[result.Player.BuildUserName()] = result.Score;
			}
		}
	}

	/// <summary>
	/// Opens the left panel's finish picker: it dims the battle, moves the panel last in sibling
	/// order and shrinks the right panel to 75%.
	/// </summary>
	public void LeftSelectFinsh()
	{
		if (!_matchOver)
		{
			_battleDimmer.SetActive(true);
			_leftBattle.SetMode(true);
			_leftBattle.transform.SetAsLastSibling();
			_rightBattle.gameObject.AnimateScaleTo(new Vector3(0.75f, 0.75f, 0.75f));
		}
	}

	public void RightSelectFinish()
	{
		if (!_matchOver)
		{
			_battleDimmer.SetActive(true);
			_rightBattle.SetMode(true);
			_rightBattle.transform.SetAsLastSibling();
			_leftBattle.gameObject.AnimateScaleTo(new Vector3(0.75f, 0.75f, 0.75f));
		}
	}

	/// <summary>
	/// Undoes whichever picker is open, restoring sibling order and the other panel's full size; if
	/// neither panel is selecting, only the dimmer changes.
	/// </summary>
	public void CancelFinish()
	{
		_battleDimmer.SetActive(false);
		if (_leftBattle.IsSelectingFinish)
		{
			_leftBattle.SetMode(false);
			_leftBattle.transform.SetAsFirstSibling();
			_rightBattle.gameObject.AnimateScaleTo(new Vector3(1f, 1f, 1f));
		}
		else if (_rightBattle.IsSelectingFinish)
		{
			_rightBattle.SetMode(false);
			_rightBattle.transform.SetAsFirstSibling();
			_leftBattle.gameObject.AnimateScaleTo(new Vector3(1f, 1f, 1f));
		}
	}

	public void ShowBattleMenu()
	{
		_battleMenu.gameObject.SetActive(true);
	}

	public void HideBattleMenu()
	{
		_battleMenu.gameObject.SetActive(false);
	}

	/// <summary>
	/// Previous is shown once a round has been recorded; Next is shown only after a score has been
	/// entered this round.
	/// </summary>
	private void UpdateNextPrevious()
	{
		_previousRoundButton.SetActive(_rounds.Count > 0);
		_nextRoundButton.SetActive(_leftBattle.Score > 0 || _rightBattle.Score > 0);
	}

	/// <summary>
	/// Drops the newest round and replays from the state before it; the wins update in
	/// StartNewRound then reads the new top snapshot.
	/// </summary>
	public void PreviousRound()
	{
		CancelFinish();
		_rounds.Pop();
		StartNewRound();
	}

	/// <summary>
	/// Stores this round's finishes and each side's running total (wins plus score), then either
	/// starts the next round or lets CheckForWinner end the match.
	/// </summary>
	public void NextRound()
	{
		CancelFinish();
		_rounds.Push(new Round(_leftFinish, _leftBattle.Wins + _leftBattle.Score, _rightFinish, _rightBattle.Wins + _rightBattle.Score));
		if (!CheckForWinner())
		{
			StartNewRound();
		}
	}

	/// <summary>
	/// Snapshot of one finished round. LeftWins and RightWins are cumulative totals up to and
	/// including this round, and null finishes become empty strings so the analytics tally skips
	/// them.
	/// </summary>
	private class Round
	{
		public Round(string leftFinish, int leftWins, string rightFinish, int rightWins)
		{
			LeftFinish = leftFinish ?? string.Empty;
			LeftWins = leftWins;
			RightFinish = rightFinish ?? string.Empty;
			RightWins = rightWins;
		}

		public string LeftFinish { get; private set; }

		public int LeftWins { get; private set; }

		public string RightFinish { get; private set; }

		public int RightWins { get; private set; }
	}
}
