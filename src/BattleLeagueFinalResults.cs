using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The podium of a finished league: its first three players and the player's own final place.
/// </summary>
public class BattleLeagueFinalResults : MonoBehaviour
{
    [SerializeField] private ProfileDisplay _first;
    [SerializeField] private Text _firstScore;
    [SerializeField] private ProfileDisplay _second;
    [SerializeField] private Text _secondScore;
    [SerializeField] private ProfileDisplay _third;
    [SerializeField] private Text _thirdScore;
    [SerializeField] private Text _ownPlace;

    /// <summary>
    /// Places follow the order of the slot's active players, which the sync ranks best first.
    /// </summary>
    public void LoadData(LeagueSlot slot)
    {
        LeaguePlayer[] ranked = slot.Players.Where(x => x.IsActive).ToArray();

        LoadPlace(ranked, 0, _first, _firstScore);
        LoadPlace(ranked, 1, _second, _secondScore);
        LoadPlace(ranked, 2, _third, _thirdScore);

        string me = PlayerSaveDataManager.Instance.NetworkUserName;
        int place = System.Array.FindIndex(ranked, x => x.Player.BuildUserName() == me) + 1;
        _ownPlace.text = place == 0
            ? "-"
            : place + " " + Translator.Instance.Token("common_of") + " " + ranked.Length;
    }

    private void LoadPlace(LeaguePlayer[] ranked, int index, ProfileDisplay display, Text score)
    {
        bool filled = index < ranked.Length;
        display.gameObject.SetActive(filled);
        score.gameObject.SetActive(filled);
        if (filled)
        {
            display.SetProfile(ranked[index].Player);
            score.text = ranked[index].Score.ToString("#,##0");
        }
    }
}
