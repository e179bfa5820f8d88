using UnityEngine;

/// <summary>
/// The WBBA event panel on the main battle menu, shown only while the player has a WBBA run that
/// is not over.
/// </summary>
public class WBBAPanelController : MonoBehaviour
{
    public void Init()
    {
        WBBATournamentData tournament = WBBATournamentManager.Instance.ActiveTournament;
        gameObject.SetActive(tournament != null && !tournament.Complete);
    }
}
