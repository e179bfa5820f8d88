/*
 * Shows a rank change. ShowNewRank fills the old and new rank texts and records the direction.
 * OnShown plays a sound, waits 1.5 s, and then triggers the MoveUp or MoveDown animation. Dismiss
 * raises Dismissed for listeners.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class BattleLeagueRankChange : MonoBehaviour
{
    public Animator _rankAnimator;
    public Text _oldRankText;
    public Text _newRankText;
    public Text _competitorCountText;
    public event Action Dismissed;

    private bool _movedUp;
    private bool _shown;

    public bool ShouldShow { get; set; }

    public void ShowNewRank(int oldRank, int newRank, int totalPlayers)
    {
        // A lower number is a better rank: going from 5 to 3 counts as moving up, while an equal
        // rank counts as moving down.
        _movedUp = newRank < oldRank;
        _newRankText.text = newRank.ToString();
        _oldRankText.text = oldRank.ToString();
        _oldRankText.color = Color.white;
        _competitorCountText.text = Translator.Instance.Token("common_of") + " " + totalPlayers;
    }

    public void OnShown()
    {
        _shown = true;
        StartCoroutine(DoRankChange());
    }

    private IEnumerator DoRankChange()
    {
        AudioManager.Instance.PlayCue("Audio/Cues/PlayerLevelUp_Minor", 200);
        yield return new WaitForSeconds(1.5f);
        if (_movedUp)
            _rankAnimator.SetTrigger("MoveUp");
        else
            _rankAnimator.SetTrigger("MoveDown");
    }


    public void Dismiss()
    {
        if (Dismissed != null)
            Dismissed();
    }
}
