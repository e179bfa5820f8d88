/*
 * Shows the new score with thousands separators and the gain as a signed difference, for example
 * 1200 to 1500 shows "1,500" and "+300".
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleLeagueScoreChange : MonoBehaviour
{
    [SerializeField] private Text _currentScore;
    [SerializeField] private Text _scoreChange;

    public void ShowNewScore(int oldScore, int newScore)
    {
        AudioManager.Instance.PlayCue("Audio/Cues/BL_Tournament_ScoreIncrease", 100);
        _currentScore.text = newScore.ToString("#,##0");
        _scoreChange.text = "+" + (newScore - oldScore).ToString("#,##0");
    }
}
