/*
 * Shows league invitations one at a time, as a carousel that wraps at both ends. Load stores the
 * array, shows the first invite, shows the navigation buttons only when there is more than one,
 * and lights the icon for the given slot. SetIndex wraps the index into range and then fills the
 * profile fields through the private Load overload.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class BattleLeagueInvitations : MonoBehaviour
{
    [SerializeField] private Text _userNameText;
    [SerializeField] private Text _nickNameText;
    [SerializeField] private Image _profileIconBacking;
    [SerializeField] private Image _profileIcon;
    [SerializeField] private Image _beymasterLevelBacking;
    [SerializeField] private Text _beymasterLevelText;
    [SerializeField] private Text _countText;
    [SerializeField] private GameObject _inviteContainer;
    [SerializeField] private GameObject _buttons;
    [SerializeField] public GameObject[] _slotIcons = new GameObject[3];
    
    
    private LeagueInvite[] _invites;
    private int _index;

    public LeagueInvite CurrentInvite
    {
        get { return _invites[_index]; }
    }
    
    public void Load(LeagueInvite[] invites,int slotId)
    {
        _invites = invites;
        SetIndex(0);
        // Arrows appear only for two or more invites; the invites array must not be empty.
        _buttons.SetActive(invites.Length > 1);
        for (int i = 0; i < _slotIcons.Length; i++)
        {
            _slotIcons[i].SetActive(i == slotId);
        }
    }

    /// <summary>
    /// Wraps the index in both directions: with 3 invites, index 3 becomes 0 and -1 becomes 2. The
    /// counter then reads "1/3" and "3/3".
    /// </summary>
    private void SetIndex(int index)
    {
        while (index >= _invites.Length)
        {
            index -= _invites.Length;
        }

        while (index < 0)
        {
            index += _invites.Length;
        }

        _index = index;
        Load(CurrentInvite.Player);
        _countText.text = string.Format("{0}/{1}", _index + 1, _invites.Length);


    }

    private void Load(ProfileInfo profile)
    {

        // The container stays hidden while its fields are being filled and is shown again at the
        // end of this method.
        _inviteContainer.SetActive(false);

        int beymasterLevel = BeymasterManager.Instance.GetLevel(profile.BeymasterPoints);
        _profileIcon.sprite = PlayerProfileModel.Instance.GetIconById(profile.Icon);
        _profileIconBacking.color = profile.IconColor;
        _profileIcon.color = profile.IconColor;

        _beymasterLevelText.text = beymasterLevel.ToString();
        _beymasterLevelBacking.color = profile.IconColor;
        _beymasterLevelText.color = profile.IconColor;

        _userNameText.text = profile.GetReadableName();

        // The nickname comes from the friend whose user name matches the inviter; if there is no
        // such friend, or the nickname is empty, the nickname text is hidden.
        Friend f = PlayerSaveDataManager.Instance.Friends.Where(x => x.UserName == profile.BuildUserName())
            .FirstOrDefault();
        if (f == null || string.IsNullOrEmpty(f.Nickname))
        {
            _nickNameText.gameObject.SetActive(false);
        }
        else
        {
            _nickNameText.gameObject.SetActive(true);
            _nickNameText.text = f.Nickname;
        }


        _inviteContainer.SetActive(true);
    }

    public void Next()
    {
        SetIndex(_index + 1);
    }

    public void Previous()
    {
        SetIndex(_index - 1);
    }
    
}
