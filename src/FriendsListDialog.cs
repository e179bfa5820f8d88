using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The friends list: the player's friends and the friend requests waiting on the player's answer,
/// refreshed from the server on entry, with the add friend panel and the allow friend requests
/// toggle. Shown from the battle league; the title hides it.
/// </summary>
public class FriendsListDialog : DialogController
{
    public AddFriendPanel AddFriendPanel;
    public AllowFriendRequestsToggle AllowFriendRequestsToggle;
    public Text FriendsText;
    public Text RequestsText;

    private List<Friend> mRequests = new List<Friend>();

    public override void Enter()
    {
        base.Enter();

        AddFriendPanel.Init();
        AddFriendPanel.gameObject.SetActive(false);
        AddFriendPanel.OnAddFriendPanelClose += OnAddFriendPanelClose;
        AllowFriendRequestsToggle.Init();
        StartCoroutine(Refresh());

        Entered();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);

        AddFriendPanel.OnAddFriendPanelClose -= OnAddFriendPanelClose;
        AllowFriendRequestsToggle.Save();

        Exited();
    }

    protected override void OnBack()
    {
        DialogManager.Instance.Hide("FriendsListDialog");
    }

    /// <summary>
    /// The add friend button.
    /// </summary>
    public void OnAddFriend()
    {
        AddFriendPanel.Open();
    }

    /// <summary>
    /// The accept button of a request, by its line in RequestsText.
    /// </summary>
    public void OnAcceptRequest(int index)
    {
        StartCoroutine(Accept(mRequests[index]));
    }

    private IEnumerator Accept(Friend friend)
    {
        DataManager.FriendRequest request = DataManager.Instance.RequestFriend(friend.UserName, friend.Nickname, true);
        yield return request.Run();
        if (request.FriendFound)
        {
            AnalyticsManager.Instance.RecordFriendRequestAccepted();
        }
        yield return Refresh();
    }

    private void OnAddFriendPanelClose()
    {
        StartCoroutine(Refresh());
    }

    private IEnumerator Refresh()
    {
        yield return DataManager.Instance.UpdateFriendList();

        List<Friend> friends = PlayerSaveDataManager.Instance.Friends;
        mRequests = friends.Where(f => f.State == FriendState.IncomingRequest).ToList();
        FriendsText.text = string.Join("\n", friends.Where(f => f.State != FriendState.IncomingRequest).Select(f => f.GetReadableName()).ToArray());
        RequestsText.text = string.Join("\n", mRequests.Select(f => f.GetReadableName()).ToArray());
    }
}
