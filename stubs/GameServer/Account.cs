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
		/// <summary>Layout JSON; null until the game saves one.</summary>
		public string layout;
		public string deployOff = string.Empty;
		public string deployDef = string.Empty;
		public string upgInfo = string.Empty;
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
