// Stand-in for the SmartFoxServer 2X C# client's SmartFox class: the connection to the game server.
// Connect reaches the game server stand-in in this process (stubs/GameServer; no socket, no address
// is dialled); requests go to it and its answers, like every event, wait in a queue until
// ProcessEvents dispatches them in order, as the real client does.
using System.Collections;
using System.Collections.Generic;
using Sfs2X.Core;
using Sfs2X.Requests;

namespace Sfs2X
{
	public class SmartFox
	{
		readonly Dictionary<string, EventListenerDelegate> mListeners = new Dictionary<string, EventListenerDelegate>();
		readonly Queue<BaseEvent> mEvents = new Queue<BaseEvent>();
		bool mConnected;
		/// <summary>The user name this client logged in with; null before login.</summary>
		internal string mUserName;

		public void AddEventListener(string eventType, EventListenerDelegate listener)
		{
			EventListenerDelegate cur;
			mListeners.TryGetValue(eventType, out cur);
			mListeners[eventType] = cur + listener;
		}

		public void RemoveAllEventListeners()
		{
			mListeners.Clear();
		}

		/// <summary>Host and port only name the server; the stand-in in this process answers.</summary>
		public void Connect(string host, int port)
		{
			if (mConnected) return;
			mConnected = true;
			GameServer.Server.Join(this);
			Dispatch(SFSEvent.CONNECTION, "success", true);
		}

		/// <summary>Closes the connection; CONNECTION_LOST follows with the reason in "errorMessage".</summary>
		public void Disconnect()
		{
			Close("manual");
		}

		internal void Close(string reason)
		{
			if (!mConnected) return;
			mConnected = false;
			GameServer.Server.Leave(this);
			mUserName = null;
			Dispatch(SFSEvent.CONNECTION_LOST, "errorMessage", reason);
		}

		public void Send(IRequest request)
		{
			if (mConnected) ((BaseRequest)request).Execute(this);
		}

		/// <summary>Fires the events queued before this call, in order, to their listeners.</summary>
		public void ProcessEvents()
		{
			for (int n = mEvents.Count; n > 0; n--)
			{
				BaseEvent evt = mEvents.Dequeue();
				EventListenerDelegate listener;
				if (mListeners.TryGetValue(evt.Type, out listener)) listener(evt);
			}
		}

		/// <summary>Queues an event of the type with its params given as key, value pairs.</summary>
		internal void Dispatch(string type, params object[] keyValues)
		{
			Hashtable args = new Hashtable();
			for (int i = 0; i < keyValues.Length; i += 2) args[keyValues[i]] = keyValues[i + 1];
			mEvents.Enqueue(new SFSEvent(type, args));
		}
	}
}

// The client's utility and logging namespaces, which the game names but does not use.
namespace Sfs2X.Util { internal static class Placeholder { } }
namespace Sfs2X.Logging { internal static class Placeholder { } }
