/*
 * A lazily created singleton that routes numbered messages to registered handlers kept in a singly
 * linked list. Outgoing messages are serialized into one shared buffer behind an 8-byte header:
 * message id, then target frame number. Received or locally sent messages whose target frame has
 * not arrived wait in a queue, and Update runs them once NetworkConnectionManager's frame number
 * catches up. Queue holders are recycled through a free list. On the server, reliable incoming
 * messages are checked by an optional validator, rewritten in place if it accepts them, and passed
 * back to NetworkConnectionManager.SendMessage before being queued. Initialize must run before
 * anything is sent.
 */
using UnityEngine;

public partial class NetworkMessageManager 
{
	/// <summary>
	/// One registered message id with its prototype instance, handler delegate and optional
	/// validator, linked into mHandlers through mNext.
	/// </summary>
	public class NetworkMessageHandler
	{
		private NetworkMessageBase.MessageHandlerDelegate mHandlerDelegate;
		private NetworkMessageBase.MessageValidationDelegate mValidateDelegate;
		private NetworkMessageBase mMessage;
		/// <summary>
		/// This stays -1 for handlers built with the empty constructor, which also have no
		/// delegates or prototype.
		/// </summary>
		public int mMessageId = -1;

		public NetworkMessageManager.NetworkMessageHandler mNext;

		public NetworkMessageHandler()
		{

		}

		public NetworkMessageHandler ( int messageId, NetworkMessageBase messageInstance, NetworkMessageBase.MessageHandlerDelegate handlerDelegate, NetworkMessageBase.MessageValidationDelegate validateDelegate )
		{
			mMessageId = messageId;
			mHandlerDelegate = handlerDelegate;
			mValidateDelegate = validateDelegate;
			mMessage = messageInstance;
		}

		/// <summary>
		/// Decodes a fresh instance from the payload. When a validator exists and returns true, it
		/// writes that instance back over the same bytes, so the buffer now holds the validated
		/// form. The instance is returned either way.
		/// </summary>
		public NetworkMessageBase ValidateMessage ( byte[] data, int offset )
		{
			int offsetCopy = offset;
			NetworkMessageBase msg = mMessage.CreateMessageInstance();
			// Reading through a copy leaves the caller's offset untouched, so the same payload can
			// be decoded again later.
			msg.ReadData( data, ref offsetCopy );

			if ( mValidateDelegate != null && mValidateDelegate(msg) == true )
			{
				// Rewinding to the original offset makes the write overwrite the received payload
				// in place. Any field the validator changed is therefore in the bytes that get
				// relayed afterwards.
				offsetCopy = offset;
				msg.WriteData( data, ref offsetCopy );
			}

			return msg;
		}

		public NetworkMessageBase CreateMessageInstance ( byte[] data, int offset )
		{
			int offsetCopy = offset;
			NetworkMessageBase msg = mMessage.CreateMessageInstance();
			msg.ReadData( data, ref offsetCopy );

			return msg;
		}

		/// <summary>
		/// Decodes into the registered prototype itself rather than a new instance. The delegate
		/// receives the same object on every call, and the next decode overwrites its fields.
		/// </summary>
		public void HandleMessage ( byte[] data, int offset )
		{
			int offsetCopy = offset;
			mMessage.ReadData( data, ref offsetCopy );

			mHandlerDelegate( mMessage );
		}


		/// <summary>
		/// This overload is for messages already decoded, such as queued holders and messages sent
		/// locally.
		/// </summary>
		public void HandleMessage ( NetworkMessageBase message )
		{
			mHandlerDelegate( message );
		}
	};

	/// <summary>
	/// A message waiting for its target frame. Holders are pooled through mUnusedMessages and
	/// reused, and mNext links them in either list.
	/// </summary>
	public class NetworkMessageHolder
	{
		public int mMessageId;
		public NetworkMessageBase mMessage;
		public int mFrameNum;
		public bool mReliable;

		public NetworkMessageManager.NetworkMessageHolder mNext;
	};

	private NetworkMessageManager.NetworkMessageHandler mHandlers = null;
	/// <summary>
	/// Pending messages in arrival order. Update removes each one once the connection frame number
	/// reaches its mFrameNum.
	/// </summary>
	private NetworkMessageManager.NetworkMessageHolder mWaitingMessages = null;
	/// <summary>
	/// Free list of holders returned by ReturnUnusedMessageHolder and taken again by
	/// GetUnusedMessageHolder.
	/// </summary>
	private NetworkMessageManager.NetworkMessageHolder mUnusedMessages = null;
	/// <summary>
	/// One buffer reused by every CreateMessageData call. It stays null until Initialize allocates
	/// it at kMaxMessageSize.
	/// </summary>
	private byte[] mMessageBuffer;

	private static NetworkMessageManager s_Instance = null;

	/// <summary>
	/// Creates the manager on first access. Initialize must still be called separately before
	/// sending.
	/// </summary>
	public static NetworkMessageManager Instance
	{
		get 
		{
			if ( s_Instance == null )
			{
				s_Instance = new NetworkMessageManager();
			}

			return NetworkMessageManager.s_Instance;
		}
	}

	public void Initialize ()
	{
		mMessageBuffer = new byte[NetworkConnectionManager.kMaxMessageSize];
	}

	public void Update ( float dTime )
	{
		// With no active connections the queue is not drained at all, and pending messages keep
		// waiting.
		if ( NetworkConnectionManager.Instance.GetNumberActiveConnections () > 0 )
		{
			int frameNum = NetworkConnectionManager.Instance.FrameNumber();

			NetworkMessageManager.NetworkMessageHolder prev = mWaitingMessages;
			NetworkMessageManager.NetworkMessageHolder next = mWaitingMessages;
			while ( next != null )
			{
				// A message is due when its frame is at or before the current one. A holder for
				// frame 120 is skipped while the frame number is 118 or 119 and runs at 120 or
				// later.
				if ( next.mFrameNum <= frameNum )
				{
					//handle the message
					NetworkMessageManager.NetworkMessageHandler handler = GetHandler ( next.mMessageId );
					// A message whose id has no handler, for example after
					// UnregisterMessageHandler, is still removed from the queue, just without
					// being handled.
					if ( handler != null )
					{
						handler.HandleMessage( next.mMessage );
					}

					//remove the message
					if ( next == prev ) //first one in list
					{
						mWaitingMessages = next.mNext;
						ReturnUnusedMessageHolder ( next );
						prev = next = mWaitingMessages;
					}
					else
					{
						// Unlinks the handled holder from its predecessor. prev stays put because
						// the new next has not been checked yet.
						prev.mNext = next.mNext;
						ReturnUnusedMessageHolder ( next );
						next = prev.mNext;
					}
				}
				else
				{
					prev = next;
					next = next.mNext;
				}
			}
		}
	}

	/// <summary>
	/// Drops every pending message without handling it and returns the holders to the free list.
	/// </summary>
	public void ClearMessages ()
	{
		while ( mWaitingMessages != null )
		{
			NetworkMessageManager.NetworkMessageHolder msg = mWaitingMessages;
			mWaitingMessages = mWaitingMessages.mNext;
			ReturnUnusedMessageHolder( msg );
		}
	}

	/// <summary>
	/// Targets the current frame plus the ping estimate. With frame 200 and 6 ping frames the
	/// message is due at 206. With no connections the frame stays 0, and the overload below then
	/// handles the message at once.
	/// </summary>
	public void SendMessage ( int messageId, NetworkMessageBase message, bool reliable )
	{
		int frameNum = 0;
		if ( NetworkConnectionManager.Instance.GetNumberActiveConnections () > 0 )
		{
			frameNum = NetworkConnectionManager.Instance.FrameNumber() + GetPingFrameNum ();
		}

		SendMessage ( messageId, message, reliable, frameNum );
	}

	public void SendMessage ( int messageId, NetworkMessageBase message, bool reliable, int frameNum )
	{
		if ( NetworkConnectionManager.Instance.GetNumberActiveConnections () > 0 )
		{
			int size = 0;
			// The returned buffer is the shared mMessageBuffer and size is its valid length. When
			// the message is too large the result is null and nothing is sent, but the local
			// handling below still runs.
			byte[] buffer = CreateMessageData ( message, messageId, frameNum, ref size );
			if ( buffer != null )
			{
				NetworkConnectionManager.Instance.SendMessage ( buffer, size, reliable );
			}

			//handle inline if reliable
			if ( reliable == true && NetworkConnectionManager.Instance.IsServer() == true )
			{
				// A future frame queues the caller's own message object rather than a copy, so
				// changes made to it before the frame arrives are what the handler sees.
				if ( frameNum > NetworkConnectionManager.Instance.FrameNumber() )
				{
					NetworkMessageManager.NetworkMessageHolder newMessage = GetUnusedMessageHolder();
					newMessage.mMessage = message;
					newMessage.mReliable = reliable;
					newMessage.mMessageId = messageId;
					newMessage.mFrameNum = frameNum;
					AddMessageHolderToWaitingQueue( newMessage );
				}
				else
				{
					NetworkMessageManager.NetworkMessageHandler handler = mHandlers;
					while ( handler != null )
					{
						if ( handler.mMessageId == messageId )
						{
							break;
						}
						handler = handler.mNext;
					}

					if ( handler != null )
					{
						handler.HandleMessage( message );
					}
				}
			}
		}
        else
        {
			// With no connections nothing is serialized or queued, and the target frame is
			// ignored: the handler runs immediately.
			NetworkMessageManager.NetworkMessageHandler handler = mHandlers;
			while ( handler != null )
			{
				if ( handler.mMessageId == messageId )
				{
					break;
				}
				handler = handler.mNext;
			}
			
			if ( handler != null )
			{
				handler.HandleMessage( message );
			}
        }
	}


	/// <summary>
	/// Entry point for raw packets. It checks the header, finds the handler, and confirms the
	/// decoded message fits in dataSize. It then relays (server, reliable), runs the message now,
	/// or queues it by its frame number.
	/// </summary>
	public void HandleRecievedMessage ( byte[] data, int dataSize, bool reliable )
	{
		// Anything shorter than the 8-byte header, or claiming more bytes than the array holds, is
		// logged and dropped.
		if ( data == null || dataSize < 8 || dataSize > data.Length )
		{
			Debug.LogError ( "Invalid Message size: " + dataSize );
			return;
		}

		int offset = 0;
		int msgId = NetworkMessageBase.ReadInt ( data, ref offset );
		int frameNum = NetworkMessageBase.ReadInt ( data, ref offset );

		// A packet whose id has no registered handler falls through and is silently ignored.
		NetworkMessageManager.NetworkMessageHandler handler = mHandlers;
		while ( handler != null )
		{
			if ( handler.mMessageId == msgId )
			{
				break;
			}
			handler = handler.mNext;
		}
		
		if ( handler != null )
		{
			if ( reliable == true && NetworkConnectionManager.Instance.IsServer() == true )
			{
				NetworkMessageBase msg = handler.CreateMessageInstance( data, offset );
				// The size check comes after decoding because GetDataSize depends on decoded
				// content such as string lengths.
				if ( !FitsInData ( msg, offset, dataSize ) )
				{
					return;
				}

				// Decodes a second time through ValidateMessage, which may rewrite data in place.
				// The send below therefore forwards the validated bytes, so this call must stay
				// ahead of it.
				msg = handler.ValidateMessage( data, offset );
				// The received packet, header included, is handed back to
				// NetworkConnectionManager.SendMessage with the same reliability flag.
				NetworkConnectionManager.Instance.SendMessage( data, dataSize, reliable );

				NetworkMessageManager.NetworkMessageHolder newMessage = GetUnusedMessageHolder();
				newMessage.mMessage = msg;
				newMessage.mReliable = reliable;
				newMessage.mMessageId = msgId;
				newMessage.mFrameNum = frameNum;
				// The server queues even already-due messages. Update then runs them on its next
				// pass while connections exist.
				AddMessageHolderToWaitingQueue( newMessage );
			}
			else
			{
				NetworkMessageBase msg = handler.CreateMessageInstance ( data, offset );
				if ( !FitsInData ( msg, offset, dataSize ) )
				{
					return;
				}

				// On clients, or for unreliable packets, a message that is already due runs
				// immediately and later ones wait in the queue.
				if ( frameNum <= NetworkConnectionManager.Instance.FrameNumber() )
				{
					handler.HandleMessage( msg );
				}
				else
				{
					NetworkMessageManager.NetworkMessageHolder newMessage = GetUnusedMessageHolder();
					newMessage.mMessage = msg;
					newMessage.mReliable = reliable;
					newMessage.mMessageId = msgId;
					newMessage.mFrameNum = frameNum;
					AddMessageHolderToWaitingQueue( newMessage );
				}
			}
		}
	}

	/// <summary>
	/// Duplicate ids are rejected with an error, so each id maps to one handler. The new handler
	/// goes at the head of the list. messageInstance serves as the prototype for decoding and as
	/// the decode target of HandleMessage(byte[], int).
	/// </summary>
	public void RegisterMessageHandler ( int messageId, NetworkMessageBase messageInstance, NetworkMessageBase.MessageHandlerDelegate handlerDelegate, NetworkMessageBase.MessageValidationDelegate validateDelegate = null )
	{
		NetworkMessageManager.NetworkMessageHandler found = mHandlers;
		while ( found != null )
		{
			if ( found.mMessageId == messageId )
			{
				Debug.LogError ( "Attempted to add already present Network Message Handler" );
				return;
			}
			found = found.mNext;
		}

		NetworkMessageManager.NetworkMessageHandler newHandler = new NetworkMessageManager.NetworkMessageHandler( messageId, messageInstance, handlerDelegate, validateDelegate );
		newHandler.mNext = mHandlers;
		mHandlers = newHandler;
	}

	/// <summary>
	/// Removes the first handler with this id and does nothing if none matches. Messages already
	/// queued for it are later dropped by Update.
	/// </summary>
	public void UnregisterMessageHandler ( int messageId )
	{
		NetworkMessageManager.NetworkMessageHandler prev = mHandlers;
		NetworkMessageManager.NetworkMessageHandler handler = mHandlers;
		while ( handler != null )
		{
			if ( handler.mMessageId == messageId )
			{
				if ( handler == prev ) // first one in list
				{
					mHandlers = handler.mNext;
				}
				else
				{
					prev.mNext = handler.mNext;
				}
				return;
			}
			prev = handler;
			handler = handler.mNext;
		}
	}

	/// <summary>
	/// The payload starting after the header must end within dataSize. With offset 8 and a 12-byte
	/// message, dataSize must be at least 20.
	/// </summary>
	private bool FitsInData ( NetworkMessageBase msg, int offset, int dataSize )
	{
		if ( offset + msg.GetDataSize () > dataSize )
		{
			Debug.LogError ( "Invalid Message size: " + dataSize );
			return false;
		}
		return true;
	}

	private NetworkMessageHandler GetHandler ( int messageId )
	{
		NetworkMessageManager.NetworkMessageHandler handler = mHandlers;

		while ( handler != null )
		{
			if ( handler.mMessageId == messageId )
			{
				return handler;
			}
			handler = handler.mNext;
		}

		return null;
	}

	/// <summary>
	/// A recycled holder keeps its old id, frame and flag until the caller overwrites them. Its
	/// mNext is reset when it is added to the waiting queue.
	/// </summary>
	private NetworkMessageHolder GetUnusedMessageHolder ()
	{
		if ( mUnusedMessages != null )
		{
			NetworkMessageManager.NetworkMessageHolder holder = mUnusedMessages;
			mUnusedMessages = mUnusedMessages.mNext;
			return holder;
		}
		return new NetworkMessageManager.NetworkMessageHolder ();
	}

	private void ReturnUnusedMessageHolder ( NetworkMessageManager.NetworkMessageHolder holder )
	{
		// Clearing the message stops a pooled holder from keeping the last message object alive.
		holder.mMessage = null;
		holder.mNext = mUnusedMessages;
		mUnusedMessages = holder;
	}

	/// <summary>
	/// Appends at the tail by walking the whole list, so messages due on the same frame run in
	/// arrival order.
	/// </summary>
	private void AddMessageHolderToWaitingQueue ( NetworkMessageManager.NetworkMessageHolder holder )
	{
		// A pooled holder still points into the free list, so the link must be cleared before the
		// holder becomes the tail.
		holder.mNext = null;

		if ( mWaitingMessages == null )
		{
			mWaitingMessages = holder;
		}
		else
		{
			NetworkMessageManager.NetworkMessageHolder waiting = mWaitingMessages;
			while ( waiting.mNext != null )
			{
				waiting = waiting.mNext;
			}

			waiting.mNext = holder;
		}
	}

	/// <summary>
	/// Converts the average ping into fixed-update frames and adds one. An average ping of 0.1
	/// against a fixed delta of 0.02 gives 1 + 5 = 6 frames.
	/// </summary>
	private int GetPingFrameNum ()
	{
		return 1 + (int)( NetworkConnectionManager.Instance.GetAveragePing () / TimingManager.Instance.GetFixedUpdateDeltaTime () );
	}

	public byte[] CreateMessageData ( NetworkMessageBase message, int messageId, int frameNum, ref int size )
	{
		// The header is two ints, hence 8. A SwitchBladeMessage, for example, gives 8 + 4 = 12
		// bytes.
		size = 8 + message.GetDataSize ();

		if ( size > NetworkConnectionManager.kMaxMessageSize )
		{
			Debug.LogError ( "Invalid Message size: " + size );
			return null;
		}

		int offset = 0;
		// This writes into the shared buffer, so a later call overwrites these bytes. The caller
		// must send them before serializing again.
		NetworkMessageBase.WriteInt ( messageId, mMessageBuffer, ref offset );
		NetworkMessageBase.WriteInt ( frameNum, mMessageBuffer, ref offset );
		message.WriteData ( mMessageBuffer, ref offset );

		return mMessageBuffer;
	}
}
