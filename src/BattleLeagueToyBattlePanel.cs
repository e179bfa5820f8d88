using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One side of a toy league match: the player, the score of the current round, the wins carried
/// from earlier rounds, and the finish chooser (its buttons call the battler's LeftWin or RightWin
/// with "Survivor", "RingOut" or "Burst").
/// </summary>
public class BattleLeagueToyBattlePanel : MonoBehaviour
{
    [SerializeField] private ProfileDisplay _profile;
    [SerializeField] private Text _scoreText;
    [SerializeField] private Text _winsText;
    [SerializeField] private GameObject _finishSelect;

    private int mScore;
    private int mWins;
    private bool mIsSelectingFinish;

    public int Score
    {
        get { return mScore; }
    }

    public int Wins
    {
        get { return mWins; }
    }

    public bool IsSelectingFinish
    {
        get { return mIsSelectingFinish; }
    }

    /// <summary>
    /// A new match starts from nothing: score and wins go back to 0 and the chooser closes.
    /// </summary>
    public void Load(ProfileInfo profile)
    {
        _profile.SetProfile(profile);
        SetScore(0, false);
        SetWins(0);
        SetMode(false);
    }

    /// <summary>
    /// An animated change pops the score up, as a scored finish does.
    /// </summary>
    public void SetScore(int score, bool animate)
    {
        mScore = score;
        _scoreText.text = score.ToString();

        if (animate)
        {
            _scoreText.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
            _scoreText.gameObject.AnimateScaleTo(Vector3.one);
        }
    }

    public void SetWins(int wins)
    {
        mWins = wins;
        _winsText.text = wins.ToString();
    }

    public void SetMode(bool selectingFinish)
    {
        mIsSelectingFinish = selectingFinish;
        _finishSelect.SetActive(selectingFinish);
    }
}
