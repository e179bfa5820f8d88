using System;
using UnityEngine;

/// <summary>
/// One player in a league picker: shows the profile and holds whether it is picked. Tapping it
/// (OnClick) toggles the pick, unless the panel can't be picked or the list allows no more picks.
/// </summary>
public class BattleLeagueFriendPanel : MonoBehaviour
{
    [SerializeField] private ProfileDisplay _profile;
    [SerializeField] private GameObject _selected;
    [SerializeField] private GameObject _unavailable;

    private ProfileInfo mProfile;
    private Func<bool> mCanSelectNew;
    private bool mCanSelect;
    private bool mIsSelected;

    public event Action OnSelectedChanged;

    public ProfileInfo Profile
    {
        get { return mProfile; }
    }

    public string UserName
    {
        get { return mProfile.BuildUserName(); }
    }

    public bool CanSelect
    {
        set
        {
            mCanSelect = value;
            _unavailable.SetActive(!value);
        }
    }

    /// <summary>
    /// Setting it only shows the new value; OnSelectedChanged is raised for taps.
    /// </summary>
    public bool IsSelected
    {
        get { return mIsSelected; }
        set
        {
            mIsSelected = value;
            _selected.SetActive(value);
        }
    }

    /// <summary>
    /// A loaded panel starts unpicked. Delay 0 removes the fade and slide so the panel appears at
    /// once, as the scoreboard rows do. canSelectNew is asked on each tap whether one more pick is
    /// allowed.
    /// </summary>
    public void Load(ProfileInfo profile, float delay, Func<bool> canSelectNew)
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

        mProfile = profile;
        mCanSelectNew = canSelectNew;
        IsSelected = false;
        _profile.SetProfile(profile);
    }

    public void OnClick()
    {
        if (!mCanSelect)
        {
            return;
        }

        // Dropping a pick is always allowed; a new pick only while the list has room.
        if (!mIsSelected && !mCanSelectNew())
        {
            return;
        }

        IsSelected = !mIsSelected;
        if (OnSelectedChanged != null)
        {
            OnSelectedChanged();
        }
    }
}
