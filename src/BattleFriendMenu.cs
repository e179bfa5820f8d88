/*
 * Lists the player's friends as battle panels and lets one be challenged, or starts a random
 * match. Open shows a no-internet notice when the device or the chat server is offline, and Update
 * starts the sync once both are back; otherwise Open syncs the friend list with the server at
 * once. One panel is built for each friend that is not an incoming request. Picking a friend or a
 * random match stores the mode in BattleMenuModel and moves the game to blade selection.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BattleFriendMenu : BattleMenu {
    public OverlayPanelController2 OverlayPanel;
    public GameObject FriendPanelPrefab;
    public RectTransform FriendsContainer;

    public GameObject LoadingWheel;
    public GameObject NoFriends;
    public GameObject NoInternet;

    private List<BattleFriendPanel> friends;

    /// <summary>
    /// True while the menu opened offline and waits for connectivity; Update clears it as it starts
    /// the sync, so the sync starts only once.
    /// </summary>
    private bool _startedOffline;

    public override void Open() {
        gameObject.SetActive(true);
        OverlayPanel.Open();
        LoadingWheel.SetActive(false);
        NoFriends.SetActive(false);
        NoInternet.SetActive(false);
        
        if ( Application.internetReachability == NetworkReachability.NotReachable || ChatServer.Instance.CurrentState != ChatServer.State.Online )
        {
            NoInternet.SetActive(true);
            _startedOffline = true;
        }
        else
        {
            NoInternet.SetActive(false);
            LoadingWheel.SetActive(true);
            _startedOffline = false;
            StartCoroutine(SyncFriendsWithServer());
        }
    }

    private void Update()
    {
        if ( _startedOffline && Application.internetReachability != NetworkReachability.NotReachable && ChatServer.Instance.CurrentState == ChatServer.State.Online )
        {
            NoInternet.SetActive(false);
            LoadingWheel.SetActive(true);
            _startedOffline = false;
            StartCoroutine(SyncFriendsWithServer());
        }
    }
    
    public override void Close() {
        if ( friends != null )
        {
            // Panels are unhooked here because each one subscribes to ChatServer's status event in
            // its Init.
            foreach (BattleFriendPanel panel in friends)
            {
                panel.Kill();
                panel.OnBattleFriend -= OnBattleFriend;
            }
        }
        gameObject.SetActive(false);
    }

    private IEnumerator SyncFriendsWithServer()
    {
        yield return DataManager.Instance.UpdateFriendList();
        LoadingWheel.SetActive(false);
        BuildFriendsList();
    }

    private void BuildFriendsList()
    {
        // Panels from any earlier build are killed and destroyed before rebuilding.
        ClearFriendsList();

        friends = new List<BattleFriendPanel>();

        float panelWidth = 88;
        float panelSpacing = 5;
        int panelCount = 0;
        List<Friend> friendList = PlayerSaveDataManager.Instance.Friends;
        for (int i = 0; i < friendList.Count; ++i)
        {
            if (friendList[i].State == FriendState.IncomingRequest)
            {
                // Incoming friend requests are left out of the list.
                continue;
            }
            GameObject panelGameObj = Instantiate(FriendPanelPrefab);
            BattleFriendPanel panel = panelGameObj.GetComponent<BattleFriendPanel>();

            panelGameObj.transform.SetParent(FriendsContainer);
            panelGameObj.transform.localScale = new Vector3(0.5f, 0.5f, 0);
            // Panels stack downward 88 units apart below a 5-unit top gap; the third panel (count
            // 2) sits at y = -5 - 176 = -181.
            panelGameObj.transform.localPosition = new Vector3(0, -panelSpacing + panelCount * -panelWidth, 0);
            panel.Init(friendList[i]);
            panel.OnBattleFriend += OnBattleFriend;
            // The container height follows the lowest panel so the list can scroll to it; for that
            // third panel it is 181 + 175 + 5 = 361.
            FriendsContainer.sizeDelta = new Vector2(0, -panelGameObj.transform.localPosition.y + 175 + panelSpacing);

            friends.Add(panel);
            panelCount++;
        }

        // The no-friends notice also shows when every entry was an incoming request.
        if (friends.Count == 0)
        {
            NoFriends.SetActive(true);
        }
        else
        {
            NoFriends.SetActive(false);
        }
    }

    private void ClearFriendsList()
    {
        if (friends == null)
        {
            return;
        }
        foreach (BattleFriendPanel panel in friends)
        {
            // Kill unhooks the panel from ChatServer before its object is destroyed.
            panel.Kill();
            Destroy(panel.gameObject);
        }
        friends.Clear();
    }

    /// <summary>
    /// The random match button: blade select, then the lounge joins or creates a random room.
    /// </summary>
    public void OnRandomMatch()
    {
        BattleMenuModel.Instance.Mode = BattleMenuModel.BattleMode.MULTIPLAYER_RANDOM;
        GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.SELECT_BLADE, -1);
    }

    private void OnBattleFriend(Friend friend)
    {
        // The friend's username is kept in the model for the states after blade selection.
        BattleMenuModel.Instance.FriendUsername = friend.UserName;
        BattleMenuModel.Instance.Mode = BattleMenuModel.BattleMode.MULTIPLAYER_HOST;
        GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.SELECT_BLADE, -1);
    }
}
