/*
 * Renders one scoreboard row. Load resets the Fuse animation delay, highlights the row and shows
 * the "you" marker when the profile matches the local user, and shows the rank as a number, a
 * trophy or "-". A delay of 0 removes the row's alpha and position animation components, so the
 * row appears at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleLeagueScoreboardPanel : MonoBehaviour
{
    [SerializeField] private GameObject _meBacking;
    [SerializeField] private GameObject _normalBacking;
    [SerializeField] private Text _scoreText;
    [SerializeField] private Text _rankText;
    [SerializeField] private GameObject _trophy;
    [SerializeField] private GameObject _you;
    [SerializeField] private ProfileDisplay _profile;
    
    private string _userName;

    public void Load(ProfileInfo profile, int score, int rank, float delay, bool plusScore)
    {
        Fuse anim = GetComponent<Fuse>();
        if (anim != null)
        {
            anim.delay = delay;
            anim.Reset();
        }

        if (delay == 0)
        {
            Destroy(GetComponentInChildren<AnimateAlpha>());
            Destroy(GetComponentInChildren<AnimateAnchoredPosition>());
        }
        
        _userName = profile.BuildUserName();

        _profile.SetProfile(profile);

        _scoreText.text = score.ToString("#,##0");
        if (plusScore)
            _scoreText.text = "+" + _scoreText.text;

        if (PlayerSaveDataManager.Instance.NetworkUserName == _userName)
        {
            _meBacking.SetActive(true);
            _normalBacking.SetActive(false);
            _you.SetActive(true);
        }
        else
        {
            _meBacking.SetActive(false);
            _normalBacking.SetActive(true);
            _you.SetActive(false);
        }

        // Rank 0 means unranked: both rank and score read "-", even when plusScore added a sign.
        if (rank == 0)
        {
            if (_trophy != null)
                _trophy.SetActive(false);
            _rankText.gameObject.SetActive(true);
            _scoreText.text = "-";
            _rankText.text = "-";
        }
        else if (_trophy == null)
        {
            _rankText.gameObject.SetActive(true);
            _rankText.text = rank.ToString();
        }
        else if (rank == 1)
        {
            _trophy.SetActive(true);
            _rankText.gameObject.SetActive(false);
        }
        else
        {
            _trophy.SetActive(false);
            _rankText.gameObject.SetActive(true);
            // Rank -1 also reads "-", but the score stays visible.
            _rankText.text = rank == -1 ? "-" : rank.ToString();
        }
    }
}
