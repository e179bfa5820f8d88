/*
 * Tracks one match as a lazily created singleton: rounds, round time, wins and burst wins for each
 * player and usage counters, along with the current tournament or WBBA context. NewMatch resets
 * the counters and NewRound starts each round. RecordPlayer1Win and RecordPlayer2Win add round
 * points until one side reaches three, and RecordMatchResults then writes the outcome to save data
 * and analytics, or to the WBBA tournament manager when IsWBBA is set. Tournament progress lives
 * in tournamentRound and is saved whenever it changes.
 */
using UnityEngine;

public class MatchManager
{
    private static MatchManager s_Instance; // don't access this directly

    int currentRound;
    int player1Wins;
    int player2Wins;
    float roundTime;
    int? currentWin;
    int? matchWin;
    int player1BurstWins;
    int player2BurstWins;
    int spiritUses;
    int slingShockUses;
    int abilityUses;
    bool burst;
    int mBladeSlot;
    Tournament currentTournament;
    int tournamentRound;

    /// <summary>
    /// NewMatch resets this to false, so SetIsMultiplayer has to be called after NewMatch.
    /// </summary>
    bool isMultiplayer = false;
    BladeDescription mWBBABlade;

    bool mIsWBBA;
    WBBATournamentManager.WBBAOpponentDifficulty mWBBAOpponentDifficulty;

    /// <summary>
    /// Created on first access and reused after that.
    /// </summary>
    public static MatchManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new MatchManager();
            }

            return s_Instance;
        }
    }

    /// <summary>
    /// A non-null tournament is saved as in progress together with its starting round, and the
    /// player is shown as in battle. Null sets the saved round to -1 and shows the player online.
    /// Player data is saved in both cases.
    /// </summary>
    public void StartTournament(Tournament tournament, int round = 0)
    {
        tournamentRound = round;
        currentTournament = tournament;
        if (tournament != null)
        {
            PlayerSaveDataManager.Instance.SaveTournament("InProgressTournament", currentTournament);
            PlayerSaveDataManager.Instance.SetLastKnownTournamentRound(tournamentRound);
            ChatServer.Instance.SetCurrentStatus(FriendStatus.InBattle);
        }
        else
        {
            PlayerSaveDataManager.Instance.SetLastKnownTournamentRound(-1);
            ChatServer.Instance.SetCurrentStatus(FriendStatus.Online);
        }
        PlayerSaveDataManager.Instance.SavePlayerData(true);
    }

    public bool NextTournamentRound()
    {
        // The round advances only when player 1 won the match. With three opponents, wins that
        // take the round to 1, 2 and 3 return true, and the win that takes it to 4 returns false,
        // as does any loss.
        if (matchWin == 1)
        {
			AchievementManager.Instance.CompleteMatch(BladeManager.Instance.GetLocalBlade(), BladeManager.Instance.GetRemoteBlade(), true);

            tournamentRound++;
        }

        PlayerSaveDataManager.Instance.SetLastKnownTournamentRound(tournamentRound);
        PlayerSaveDataManager.Instance.SavePlayerData(true);
        return tournamentRound < currentTournament.opponents.Length + 1 && matchWin == 1;
    }

    public int GetTournamentPlace()
    {
        // The place improves as rounds are won: with three opponents, round 0 gives place 5 and
        // round 4 gives place 1.
        return (currentTournament.opponents.Length + 1) - tournamentRound + 1;
    }

    public BladeDescription GetTournamentOpponent()
    {
        var bladeOpponents = currentTournament.GetOpponents();
        // Indexed by the current round, so the result depends on NextTournamentRound having
        // advanced it.
        return bladeOpponents[tournamentRound];
    }

    public int GetTournamentRound() {
        return tournamentRound;
    }

    public Tournament GetCurrentTournament()
    {
        return currentTournament;
    }

    public void SetLocalPlayerBladeSlot(int slot)
    {
        mBladeSlot = slot;
    }

    // WBBA //
    public void SetWBBABlade(BladeDescription blade)
    {
        mWBBABlade = blade;
    }

    public void SetWBBAOpponentDifficulty(WBBATournamentManager.WBBAOpponentDifficulty difficulty)
    {
        mWBBAOpponentDifficulty = difficulty;
    }

    public WBBATournamentManager.WBBAOpponentDifficulty GetWBBAOpponentDifficulty()
    {
        return mWBBAOpponentDifficulty;
    }

    public int GetLocalPlayerBladeSlot()
    {
        return mBladeSlot;
    }

    public int GetPlayer1BurstWins()
    {
        return player1BurstWins;
    }

    public int GetPlayer2BurstWins()
    {
        return player2BurstWins;
    }

    public void RecordPlayer1Win(bool winByBurst)
    {
        // A burst win is worth two points and a normal win one, capped at three: a player on 2 who
        // wins by burst ends on 3, not 4, which ends the match.
        player1Wins = Mathf.Min(player1Wins+(winByBurst ? 2 : 1), 3);
		currentWin = currentWin.HasValue ? null : (int?)1;
        burst = winByBurst;
        if(burst == true)
        {
            // Burst wins are counted separately for analytics and for WBBA points.
            player1BurstWins++;
        }

        if(player1Wins >= 3)
        {
            SetMatchWinner(1);
        }
    }

    public void RecordPlayer2Win(bool winByBurst)
    {
        player2Wins = Mathf.Min(player2Wins+(winByBurst ? 2 : 1), 3);
		currentWin = currentWin.HasValue ? null : (int?)2;
        burst = winByBurst;
        if(burst == true)
        {
            player2BurstWins++;
        }

        if(player2Wins >= 3)
        {
            SetMatchWinner(2);
        }
    }

    private void SetMatchWinner(int playerId)
    {
		bool inTutorial = !PlayerSaveDataManager.Instance.HasCompletedTutorialPart(TutorialFlags.ContinueAfterBattle);

        matchWin = matchWin.HasValue ? null : (int?)playerId;
    }

    public int GetCurrentRound()
    {
        return currentRound;
    }

    public float GetRoundTime()
    {
        return roundTime;
    }

    public int GetPlayerWins(int playerId)
    {
        // Any id other than 1 returns player 2's wins.
        return playerId == 1 ? player1Wins : player2Wins;
    }

    public int GetPlayer1Wins()
    {
        return player1Wins;
    }

    public int GetPlayer2Wins()
    {
        return player2Wins;
    }

    public int? GetRoundWinner()
    {
        return currentWin;
    }

    public int? GetMatchWinner()
    {
        return matchWin;
    }

    public void RecordSpiritUsage()
    {
        spiritUses++;
    }

    public void RecordSlingShockUsage()
    {
        slingShockUses++;
    }

    public void RecordAbilityUsage()
    {
        abilityUses++;
    }

    public void NewRound()
    {
        currentRound++;
        roundTime = 0f;
        currentWin = null;
        Debug.Log("New round: " + currentRound);
    }

    public void Update(float time)
    {
        // Round time is scaled by the timing multiplier, so it follows slowed or sped-up play
        // rather than real time.
        roundTime += time*TimingManager.Instance.GetMultiplier();
    }

    public bool MatchIsOver()
    {
        // Three round points for either player end the match, which matches the cap applied when
        // wins are recorded.
        return player1Wins >= 3 || player2Wins >= 3;
    }

    public void RecordMatchResults()
    {
        // WBBA matches skip the regular win/loss records and battle analytics entirely.
        if (IsWBBA)
        {
            RecordWBBAResults();
            return;
        }

        if(MatchIsOver())
        {
            // A matchWin of 1 is a win for the local blade slot and 2 is a loss; anything else,
            // including null, is recorded as a draw.
            if(matchWin != null && matchWin == 1)
            {
                PlayerSaveDataManager.Instance.AddPlayerWin(mBladeSlot, burst);
            }
            else if(matchWin != null && matchWin == 2)
            {
                PlayerSaveDataManager.Instance.AddPlayerLoss(mBladeSlot, burst);
            }
            else
            {
                PlayerSaveDataManager.Instance.AddPlayerDraw(mBladeSlot);
            }

            bool vsFriend = false;
            bool league = false;
            // Multiplayer host or guest counts as a friend battle. League challenged or challenger
            // counts as a league battle and also records a head-to-head event. Exhibition records
            // only its own event, along with whether player 1 won.
            switch (BattleMenuModel.Instance.Mode)
            {
                case BattleMenuModel.BattleMode.MULTIPLAYER_HOST:
                case BattleMenuModel.BattleMode.MULTIPLAYER_GUEST:
                    {
                        vsFriend = true;
                    }
                    break;

                case BattleMenuModel.BattleMode.LEAGUE_CHALLENGED:
                case BattleMenuModel.BattleMode.LEAGUE_CHALLENGER:
                    {
                        league = true;
                        AnalyticsManager.Instance.RecordLeagueDigitalHeadToHead(BattleLeagueDialog.CurrentLeagueSlotId);
                    }
                    break;
                case BattleMenuModel.BattleMode.LEAGUE_EXHIBITION:
                    {
                        bool won = matchWin != null && matchWin == 1;
                        AnalyticsManager.Instance.RecordLeagueDigitalExhibition(BattleLeagueDialog.CurrentLeagueSlotId, won);
                    }
                    break;
            }

            AnalyticsManager.Instance.RecordBattle(player1Wins,
                                                   player2Wins,
                                                   player1BurstWins,
                                                   player2BurstWins,
                                                   currentRound,
                                                   spiritUses,
                                                   slingShockUses,
                                                   abilityUses,
                                                   currentTournament != null,
                                                   isMultiplayer,
                                                   vsFriend,
                                                   league);
            PlayerSaveDataManager.Instance.SavePlayerData(true);
        }
    }

    private void RecordWBBAResults()
    {
        WBBATournamentData activeTournament = WBBATournamentManager.Instance.ActiveTournament;

        // bad data, possible it was wiped out
        if (activeTournament.TimeComplete)
        {
            return;
        }

        if (MatchIsOver())
        {
            // A WBBA battle pays no coins or XP, so the summary's last results are cleared (as a
            // repeated training's are).
            PlayerSaveDataManager.Instance.TrainingDone(false);
            if (matchWin != null && matchWin == 1)
            {
                // Points depend on the chosen opponent difficulty and on whether player 1 won any
                // round by burst.
                int points = WBBATournamentManager.Instance.GetBattlePoints(mWBBAOpponentDifficulty, true, player1BurstWins > 0);
                WBBATournamentManager.Instance.AddPlayerWin(points);
            }
            else if (matchWin != null && matchWin == 2)
            {
                WBBATournamentManager.Instance.AddPLayerLoss();
            }
            else
            {
                WBBATournamentManager.Instance.AddPlayerDraw();
            }

            // Player data is saved with false here, where the other paths pass true, and then the
            // WBBA tournament is saved under its own key.
            PlayerSaveDataManager.Instance.SavePlayerData(false);
            PlayerSaveDataManager.Instance.SaveWBBATournament("WBBATournament", activeTournament);
        }
    }

    public bool IsWBBA
    {
        get { return mIsWBBA; }
        set { mIsWBBA = value; }
    }

    public void SetIsMultiplayer(bool multiplayer)
    {
        isMultiplayer = multiplayer;
    }

    public bool IsMultiplayer()
    {
        return isMultiplayer;
    }

    /// <summary>
    /// Resets every per-match counter and the multiplayer flag, but keeps the tournament, blade
    /// slot and WBBA settings.
    /// </summary>
    public void NewMatch()
    {
        Debug.Log("New match!");
        currentRound = 0;
        player1Wins = 0;
        player2Wins = 0;
        player1BurstWins = 0;
        player2BurstWins = 0;
        abilityUses = 0;
        spiritUses = 0;
        slingShockUses = 0;
        currentWin = null;
        matchWin = null;
        roundTime = 0f;
        burst = false;
        isMultiplayer = false;
    }

    public bool GetBurst()
    {
        // True when player 1 has won at least one round of this match by burst.
        return player1BurstWins > 0;
    }

    public void PlayerForfeited()
    {
        // Outside WBBA, a forfeit is recorded as a non-burst loss for the local blade slot; inside
        // WBBA, the tournament manager handles it. In both cases the player is shown online.
        if (IsWBBA)
        {
            WBBATournamentManager.Instance.OnPlayerQuit();
        }
        else
        {
            PlayerSaveDataManager.Instance.AddPlayerLoss(mBladeSlot, false);
        }
        ChatServer.Instance.SetCurrentStatus(FriendStatus.Online);
    }
}
