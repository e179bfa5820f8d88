/*
 * Shows the outcome of a battle round and moves on after five seconds. Enter fills the three texts
 * with round win, loss and tie tokens, swaps them for victory, defeat and draw headlines when a
 * tournament match is over, and activates only the panel that matches GetRoundWinner: 1 is a win,
 * 2 a loss, anything else a draw. Update counts time and calls NextRound once. On a single-player
 * game or on the server, NextRound either launches the next round or hands a finished tournament
 * match to BattleResultsState.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleResultsDialog : DialogController
{
    // Prefabs
    public GameObject Win;
    public GameObject Lose;
    public GameObject Draw;

    public Text winText;
    public Text loseText;
    public Text drawText;

    /// <summary>
    /// Seconds since Enter; Enter resets it, so the five-second timer restarts each time the dialog
    /// opens.
    /// </summary>
    private float counter = 0;

    public override void Enter()
    {
        base.Enter();

        winText.text = Translator.Instance.Token("battle_you_won");
        loseText.text = Translator.Instance.Token("battle_you_lost");
        drawText.text = Translator.Instance.Token("battle_you_tied");

        counter = 0;

        // If its the end of a battle then show victory or defeat as
        // the headline, else just say win or lose
        if(MatchManager.Instance.GetCurrentTournament() != null &&
            MatchManager.Instance.MatchIsOver())
        {
            winText.text = Translator.Instance.Token("battle_results_victory_headline");
            loseText.text = Translator.Instance.Token("battle_results_defeat_headline");
            drawText.text = Translator.Instance.Token("battle_results_draw_headline");
        }

        if(MatchManager.Instance.GetRoundWinner() == 1)
        {
            Win.SetActive(true);
            Lose.SetActive(false);
            Draw.SetActive(false);
        }
        else if(MatchManager.Instance.GetRoundWinner() == 2)
        {
            Win.SetActive(false);
            Lose.SetActive(true);
            Draw.SetActive(false);
        }
        else
        {
            Win.SetActive(false);
            Lose.SetActive(false);
            Draw.SetActive(true);
        }

        Entered();
    }

    private void Update()
    {
        // Once counter reaches 5 the outer check fails, so NextRound fires once per Enter; for
        // example, frames of 0.016 s first pass 5.0 on the 313th frame.
        if(counter < 5.0f)
        {
            counter += Time.deltaTime;
            if(counter >= 5.0f)
            {
                NextRound();
            }
        }
    }

    public void NextRound()
    {
        // On a multiplayer client nothing happens here, which leaves the round change to the
        // server.
        if (!NetworkConnectionManager.Instance.IsMultiplayer()
            || NetworkConnectionManager.Instance.IsServer())
        {
            // A finished match with no current tournament takes neither branch. The tournament
            // branch casts the current state, so that state must be a BattleResultsState.
            if (!MatchManager.Instance.MatchIsOver())
            {
                GameStateManager.Instance.SwitchToState(BaseState.StateType.LAUNCH, 0);
            }
            else if (MatchManager.Instance.MatchIsOver()
                     && MatchManager.Instance.GetCurrentTournament() != null)
            {
                ((BattleResultsState)GameStateManager.Instance.GetCurrentState()).
                    OnTournamentMatchComplete();
            }
        }
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        Exited();
    }
}
