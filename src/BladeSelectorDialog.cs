/*
 * Builds two blades from two customizers and either starts a launch with them or runs a batch
 * simulation and shows the results.
 */
using UnityEngine;
using UnityEngine.UI;

public class BladeSelectorDialog : DialogController 
{
    public BladeCustomizer Player1;
    public BladeCustomizer Player2;
    public Text WinText;
    public Text BurstText;
    public Text MatchLength;

    public void Launch()
    {
        // Player 1 becomes the local blade and Player 2 the remote one, built with ids 1 and 2.
        BladeManager.Instance.SetLocalBlade(Player1.BuildBlade(1));
        BladeManager.Instance.SetRemoteBlade(Player2.BuildBlade(2));
        GameStateManager.Instance.SwitchToState(BaseState.StateType.LAUNCH);
    }
    
    public void Simulate()
    {
        // Results arrive through the SimulationResults callback, and the number of rounds comes
        // from the tuning values.
        BattleSimulator.Instance.Simulate(SimulationResults, Player1.BuildBlade(1), Player2.BuildBlade(2), GameTuningValues.Instance.SimulateRounds);
    }

    public override void Enter ()
    {
        base.Enter ();
        Entered();
    }

    public override void Exit(bool terminate)
    {
        base.Exit (terminate);
        Exited();
    }

    void SimulationResults(BattleSimulator.SimulationResults results)
    {
        WinText.text = "Win: [" + results.mBlade0NumWins + "% / " + results.mBlade1NumWins + "%]";
        // Burst share is taken out of each blade's own wins. For example, 12 bursts in 40 wins
        // gives 30%; a blade with no wins shows 0%.
        BurstText.text = "Win by Burst: [" + (int)((float)results.mBlade0NumBursts/Mathf.Max(1, results.mBlade0NumWins)*100) + "% / " + (int)((float)results.mBlade1NumBursts/Mathf.Max(1, results.mBlade1NumWins)*100) + "%]";
        // The average match time is cut to whole seconds.
        MatchLength.text = "Average Match Length: " + (int)results.mAveTime + "s";
    }
}
