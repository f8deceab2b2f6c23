// Stand-in for the game server's account record: what the server keeps per player, keyed by the
// sign-in id. JSON values are kept as the game sends them.
using System.Collections.Generic;

namespace GameServer
{
	public class Account
	{
		public string signInId;
		public int accId;
		public string name;
		/// <summary>Layout, deploy infos and upgrade progress JSON; null until the game saves them.</summary>
		public string layout;
		public string deployOff;
		public string deployDef;
		public string upgInfo;
		public int vp;
		public int rep;
		public int exp;
		/// <summary>The VP-collected date string; empty until the game sets it.</summary>
		public string date = string.Empty;
		public List<string> logs = new List<string>();
		public bool online;
		public bool shielded;
		/// <summary>The account ids of the last opponents found for this account; null before any.</summary>
		public List<int> opponents;
	}
}
