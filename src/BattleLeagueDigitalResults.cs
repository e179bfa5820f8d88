using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The league points of the digital battle just played (the local player is player 1), scored as a
/// toy league match is: 300 for a win, 60 for a loss, 150 each for a draw.
/// </summary>
public class BattleLeagueDigitalResults : MonoBehaviour
{
    public const int kWinPoints = 300;
    public const int kLossPoints = 60;
    public const int kDrawPoints = 150;

    [SerializeField] private GameObject _win;
    [SerializeField] private GameObject _loss;
    [SerializeField] private GameObject _draw;
    [SerializeField] private Text _pointsText;

    private int mTotalPoints;

    public int TotalPoints
    {
        get { return mTotalPoints; }
    }

    public void InitializeResults()
    {
        int? winner = MatchManager.Instance.GetMatchWinner();

        if (winner == 1)
        {
            mTotalPoints = kWinPoints;
        }
        else if (winner == 2)
        {
            mTotalPoints = kLossPoints;
        }
        else
        {
            mTotalPoints = kDrawPoints;
        }

        _win.SetActive(winner == 1);
        _loss.SetActive(winner == 2);
        _draw.SetActive(winner != 1 && winner != 2);
        _pointsText.text = "+" + mTotalPoints.ToString("#,##0");
    }
}
