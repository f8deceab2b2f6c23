// Stand-in for the SmartFoxServer 2X client's events (Sfs2X.Core): an event type and its params,
// a string-keyed table that gives null for a key the event does not carry.
using System.Collections;

namespace Sfs2X.Core
{
	public delegate void EventListenerDelegate(BaseEvent evt);

	public class BaseEvent
	{
		public BaseEvent(string type, IDictionary args)
		{
			Type = type;
			Params = args;
		}

		public string Type { get; protected set; }
		public IDictionary Params { get; set; }
	}

	public class SFSEvent : BaseEvent
	{
		public static readonly string CONNECTION = "connection";
		public static readonly string CONNECTION_LOST = "connectionLost";
		public static readonly string CONNECTION_RESUME = "connectionResume";
		public static readonly string LOGIN = "login";
		public static readonly string LOGIN_ERROR = "loginError";
		public static readonly string LOGOUT = "logout";
		public static readonly string EXTENSION_RESPONSE = "extensionResponse";
		public static readonly string ADMIN_MESSAGE = "adminMessage";

		public SFSEvent(string type, IDictionary args) : base(type, args) { }
	}
}
