/*
 * Shows one friend's name, nickname, icon, icon color and beymaster level, and switches its
 * sub-panels to match the friend's online status and friendship state. Init fills the fields and
 * subscribes to ChatServer's FriendStatusChanged; Kill unsubscribes and is needed before the panel
 * is discarded. A click raises OnBattleFriend only when the friend's last known status is Online.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleFriendPanel : MonoBehaviour {
    public Text UserNameText;
    public Text NickNameText;

    public Image ProfileIconBacking;
    public Image ProfileIcon;
    public Image Backing;

    public Image BeymasterLevelBacking;
    public Text BeymasterLevelText;

    public GameObject BattleButtonPanel;

    public GameObject OfflinePanel;
    public GameObject BusyPanel;
    public GameObject InviteSentPanel;

    public Color OnlineColor;

    private Friend friend;


    private string userName;
    private int beymasterLevel;
    private string playerName;
    private string playerNickname;
    private int playerIconId;
    private Color playerIconColor;
    private FriendStatus friendStatus;
    private FriendState friendState;

    public void Init(Friend friend)
    {
        this.friend = friend;

        userName = friend.UserName;
        playerName = friend.GetReadableName();
        playerNickname = friend.Nickname;
        playerIconId = friend.Profile.Icon;
        playerIconColor = friend.Profile.IconColor;
        // This level is derived from the friend's beymaster points; the label below shows the
        // level stored on the profile.
        beymasterLevel = BeymasterManager.Instance.GetLevel(friend.Profile.BeymasterPoints);

        ProfileIcon.sprite = PlayerProfileModel.Instance.GetIconById(playerIconId);
        ProfileIconBacking.color = playerIconColor;
        ProfileIcon.color = playerIconColor;

        BeymasterLevelBacking.color = playerIconColor;
        BeymasterLevelText.color = playerIconColor;
        BeymasterLevelText.text = friend.Profile.BeymasterLevel.ToString();

        UserNameText.text = playerName;
        NickNameText.text = playerNickname;

        // Status comes from the chat server by username, while state comes from the friend record.
        UpdateStatus(ChatServer.Instance.GetFriendStatus(friend.UserName), friend.State);

        ChatServer.Instance.FriendStatusChanged += OnStatusChanged;
    }

    private void OnStatusChanged(object sender, System.EventArgs e)
    {
        // The event carries no friend, so each panel re-queries its own status on any change and
        // keeps the state stored at the last update.
        UpdateStatus(ChatServer.Instance.GetFriendStatus(userName), friendState);
    }

    public void Kill()
    {
        ChatServer.Instance.FriendStatusChanged -= OnStatusChanged;
    }

    public void UpdateStatus(FriendStatus status, FriendState state)
    {
        friendStatus = status;
        friendState = state;
        // A state or status not matched below leaves the panels as they were.
        switch (state)
        {
            case FriendState.Friends:
                switch (status)
                {
                    case FriendStatus.Offline:
                    case FriendStatus.Invisible:
                        BattleButtonPanel.SetActive(false);
                        OfflinePanel.SetActive(true);
                        InviteSentPanel.SetActive(false);
                        BusyPanel.SetActive(false);
                        Backing.color = Color.white;
                        break;
                    case FriendStatus.Online:
                        BattleButtonPanel.SetActive(true);
                        OfflinePanel.SetActive(false);
                        InviteSentPanel.SetActive(false);
                        BusyPanel.SetActive(false);
                        Backing.color = OnlineColor;
                        break;
                    case FriendStatus.InBattle:
                    case FriendStatus.InTournament:
                    case FriendStatus.InMultiplayer:
                        BattleButtonPanel.SetActive(false);
                        OfflinePanel.SetActive(false);
                        InviteSentPanel.SetActive(false);
                        BusyPanel.SetActive(true);
                        Backing.color = Color.white;
                        break;
                }
                break;
            case FriendState.WaitingOnResponse:
                BattleButtonPanel.SetActive(false);
                OfflinePanel.SetActive(false);
                // The busy panel and backing color are left as earlier updates set them.
                InviteSentPanel.SetActive(true);
                break;
        }
    }

    public delegate void BattleFriendDelegate(Friend friend);
    public event BattleFriendDelegate OnBattleFriend;

    public FriendStatus Status
    {
        get
        {
            return friendStatus;
        }
    }

    public FriendState State
    {
        get
        {
            return friendState;
        }
    }

    public void OnClick()
    {
        // Clicks are ignored unless the last known status is Online, which is also when the battle
        // button shows for friends.
        if (friendStatus != FriendStatus.Online)
        {
            return;
        }
        if (OnBattleFriend != null)
        {
            OnBattleFriend(friend);
        }
    }
}
