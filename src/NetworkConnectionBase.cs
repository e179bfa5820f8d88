/*
 * Defines the base interface for multiplayer transports. Every operation is a virtual no-op or
 * returns false, zero or null, so subclasses override only what their transport supports.
 * Initialize stores the two callbacks used to report received data and a lost connection, and
 * allocates the message buffer.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

// Delegates for callbacks from network subsystems
public delegate void HandleRecievedMessageDelegate( byte[] data, int dataSize, bool reliable );
public delegate void HandleConnectionLostDelegate();

/// <summary>
/// Equality compares id, name and locality only; mData is ignored.
/// </summary>
public class NetworkGameDesc{
	public string	mName;
	public int		mId;
	public string	mData;
	public bool		mIsLocal;

    public static bool operator ==(NetworkGameDesc lhs, NetworkGameDesc rhs)
    {
        return (lhs.mId == rhs.mId) && (lhs.mName == rhs.mName) && (lhs.mIsLocal == rhs.mIsLocal);
    }

    public static bool operator !=(NetworkGameDesc lhs, NetworkGameDesc rhs)
    {
        return (lhs.mId != rhs.mId) || (lhs.mName != rhs.mName) || (lhs.mIsLocal != rhs.mIsLocal);
    }
};

public class NetworkConnectionBase {
  /// <summary>
  /// Size in bytes of the buffer allocated by Initialize.
  /// </summary>
  public const int kMaxMessageSize = 1024;

	protected HandleRecievedMessageDelegate	mHandleMessageDelegate;
	protected HandleConnectionLostDelegate	mHandleConnectionLostDelegate;
	protected bool							mIsServer = false;
	/// <summary>
	/// Null until Initialize runs.
	/// </summary>
	protected byte[]						mMessageBuffer;

	// Public interface

	public virtual void Initialize( HandleRecievedMessageDelegate handleMessageDelegate, HandleConnectionLostDelegate handleConnectionLostDelegate) {
		mHandleMessageDelegate = handleMessageDelegate;
		mHandleConnectionLostDelegate = handleConnectionLostDelegate;
		mMessageBuffer = new byte[kMaxMessageSize];
	}

	public virtual void StartServer() {}
	public virtual void StartClient() {}
	public virtual void Disconnect() {}
	public virtual void Update( float dTime ) {}
	public virtual void SendData( byte[] data, int dataSize, bool reliable ) {}
	public virtual void StartSearchingForServer() {}
	public virtual void StopSearchingForServer() {}
	public virtual void StartServerBroadcast( string broadcastData ) {}
	public virtual void StopServerBroadcast() {}
	/// <summary>
	/// Unless overridden, callers get null rather than an empty list.
	/// </summary>
	public virtual List<NetworkGameDesc> GetAvailableHosts() { return null; }
	public virtual bool IsClient() { return false; }
	public virtual bool IsMultiplayer() { return false; }
	public virtual bool IsConnectedTo( string ip, int port) { return false; }
	public virtual int GetNumberActiveConnections() { return 0; }
	public virtual void ConnectToServer( string ipAddress ) {}

	// Accessors
	public string GetIPAddress() { return NetworkManager.singleton.networkAddress; }
	public bool IsServer() { return mIsServer; }
	public string Status { get; protected set; }
}
