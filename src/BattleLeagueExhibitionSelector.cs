using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Offers three AI opponents for a league exhibition, one per difficulty (easy, medium, hard), each
/// a random blade. Picking one sets the match's opponent difficulty, from which blade select levels
/// the opponent; easy is picked until the player picks another.
/// </summary>
public class BattleLeagueExhibitionSelector : MonoBehaviour
{
    [SerializeField] private Text _easyName;
    [SerializeField] private Text _mediumName;
    [SerializeField] private Text _hardName;
    [SerializeField] private GameObject _easySelected;
    [SerializeField] private GameObject _mediumSelected;
    [SerializeField] private GameObject _hardSelected;

    private BladeDescription[] mOpponents = new BladeDescription[3];
    private int mSelected;

    public BladeDescription SelectedBlade
    {
        get { return mOpponents[mSelected]; }
    }

    public void LoadOpponents()
    {
        for (int i = 0; i < mOpponents.Length; ++i)
        {
            // The level is set later from the difficulty and the player's own blade.
            mOpponents[i] = BladeManager.Instance.GetRandomBlade(1);
        }

        _easyName.text = GetName(mOpponents[0]);
        _mediumName.text = GetName(mOpponents[1]);
        _hardName.text = GetName(mOpponents[2]);

        SelectOpponent(0);
    }

    /// <summary>
    /// 0 easy, 1 medium, 2 hard.
    /// </summary>
    public void SelectOpponent(int index)
    {
        mSelected = index;

        _easySelected.SetActive(index == 0);
        _mediumSelected.SetActive(index == 1);
        _hardSelected.SetActive(index == 2);

        switch (index)
        {
            case 0:
                MatchManager.Instance.SetWBBAOpponentDifficulty(WBBATournamentManager.WBBAOpponentDifficulty.EASY);
                break;
            case 1:
                MatchManager.Instance.SetWBBAOpponentDifficulty(WBBATournamentManager.WBBAOpponentDifficulty.MEDIUM);
                break;
            case 2:
                MatchManager.Instance.SetWBBAOpponentDifficulty(WBBATournamentManager.WBBAOpponentDifficulty.HARD);
                break;
        }
    }

    private string GetName(BladeDescription blade)
    {
        return BladeManager.Instance.GetBladeTop(blade.Top).PartName;
    }
}
