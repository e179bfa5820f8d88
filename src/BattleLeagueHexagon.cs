/*
 * Shows the state of one league slot by enabling one of four objects: active with a countdown,
 * complete, pending invites with their count, or not started. Refresh hides all four first, so
 * only the chosen one stays visible.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleLeagueHexagon : MonoBehaviour
{
    [SerializeField] private GameObject _notStarted;
    [SerializeField] private GameObject _invites;
    [SerializeField] private GameObject _active;
    [SerializeField] private GameObject _complete;
    [SerializeField] private BattleLeagueTimer _timer;
    [SerializeField] private Text _notificationCount;
    
    public void Refresh(LeagueSlot slot)
    {
        _notStarted.SetActive(false);
        _invites.SetActive(false);
        _active.SetActive(false);
        _complete.SetActive(false);

        
        // Joined takes priority over invites. The timer keeps ticking only when the slot has
        // started; otherwise it shows one fixed reading.
        if (slot.IsJoined)
        {
            if (!slot.IsComplete)
            {
                _active.SetActive(true);
                _timer.SetExpireDate(slot.DisplayEndDate, slot.IsStarted);
            }
            else
            {
                _complete.SetActive(true);
            }
        }
        else if (slot.Invites.Count > 0)
        {
            _invites.SetActive(true);
            _notificationCount.text = slot.Invites.Count.ToString();
        }
        else
        {
            _notStarted.SetActive(true);
        }
    }
}
