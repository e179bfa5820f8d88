/// <summary>
/// Receives PUN's callbacks on the "PunCallbackHandler" object and passes each one to the delegate
/// its owner set. A delegate left unset is skipped.
/// </summary>
public class NetworkPhotonCallbackHandler : Photon.PunBehaviour
{
    public delegate void PhotonCallbackDelegate();
    /// <summary>
    /// Unlike the other callbacks, this one passes on PUN's DisconnectCause so the owner can tell
    /// failures apart.
    /// </summary>
    public delegate void ConnectionFailedDelegate(DisconnectCause cause);

    /// <summary>
    /// Each callback has a single public delegate, so assigning one replaces whatever handler was
    /// set before.
    /// </summary>
    public PhotonCallbackDelegate mJoinedLobbyDelegate;
    public PhotonCallbackDelegate mRoomCreatedDelegate;
    public PhotonCallbackDelegate mDisconnectedDelegate;
    public PhotonCallbackDelegate mPhotonRandomJoinFailed;
    public PhotonCallbackDelegate mJoinedRoom;
    public PhotonCallbackDelegate mJoinFailed;
    public ConnectionFailedDelegate mConnectionFailed;

    public override void OnJoinedLobby()
    {
        Call(mJoinedLobbyDelegate);
    }

    public override void OnCreatedRoom()
    {
        Call(mRoomCreatedDelegate);
    }

    public override void OnJoinedRoom()
    {
        Call(mJoinedRoom);
    }

    /// <summary>
    /// PUN's code and message are dropped here: the owner is told only that the random join failed.
    /// </summary>
    public override void OnPhotonRandomJoinFailed(object[] codeAndMsg)
    {
        Call(mPhotonRandomJoinFailed);
    }

    public override void OnPhotonJoinRoomFailed(object[] codeAndMsg)
    {
        Call(mJoinFailed);
    }

    public override void OnDisconnectedFromPhoton()
    {
        Call(mDisconnectedDelegate);
    }

    public override void OnConnectionFail(DisconnectCause cause)
    {
        // This needs its own null check because Call accepts only the parameterless delegate type.
        if (mConnectionFailed != null)
        {
            mConnectionFailed(cause);
        }
    }

    /// <summary>
    /// A null delegate is skipped, so an owner that has not set a handler gets nothing and no
    /// error.
    /// </summary>
    private void Call(PhotonCallbackDelegate callback)
    {
        if (callback != null)
        {
            callback();
        }
    }
}
