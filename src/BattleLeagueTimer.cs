/*
 * Shows the time left until an expiry date as two-digit days, hours and minutes. SetExpireDate
 * draws once; Update keeps redrawing each frame only when update is true. Past expiry everything
 * reads 00.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleLeagueTimer : MonoBehaviour
{
    [SerializeField] private Text _days;
    [SerializeField] private Text _hours;
    [SerializeField] private Text _minutes;

    private System.TimeSpan _lastSpan;
    private System.DateTime _expireDate;
    private bool _update;

    public void SetExpireDate(System.DateTime expireDate, bool update)
    {
        // Resetting _lastSpan to zero along with the "00" texts keeps the two in step, so
        // UpdateTime can skip writing unchanged fields.
        _lastSpan = new System.TimeSpan();
        _expireDate = expireDate;
        _update = false;

        _days.text = "00";
        _hours.text = "00";
        _minutes.text = "00";

        _update = update;
        UpdateTime();
    }

    private void Update()
    {
        if (_update)
        {
            UpdateTime();
        }
    }

    private void UpdateTime()
    {
        System.DateTime now = System.DateTime.Now;
        System.TimeSpan span = new System.TimeSpan();
        if (now < _expireDate)
        {
            span = _expireDate - now;
            // Adding half a second rounds to the nearest second: 2 min 59.6 s becomes 3 min 0.1 s
            // and reads as 3 minutes.
            span = span.Add(System.TimeSpan.FromSeconds(0.5));
        }

        // Each field is rewritten only when its part of the span changes.
        if (_lastSpan.Days != span.Days)
        {
            _days.text = span.Days.ToString("00");
        }

        if (_lastSpan.Hours != span.Hours)
        {
            _hours.text = span.Hours.ToString("00");
        }

        if (_lastSpan.Minutes != span.Minutes)
        {
            _minutes.text = span.Minutes.ToString("00");
        }

        _lastSpan = span;
    }
}
