// Stand-in for the game's SmartFoxServer 2X zone "OBF2" and its extension: it runs in this process,
// started by the Sfs2X client stand-in on its first Connect, and answers the login and every
// extension command from accounts kept in memory (cleared by Engine.Reset). Starting VP and
// reputation, the scan cost and the reward formulas come from ServerConfig.json beside it. The
// request and answer keys are listed in the README ("Game server stand-in"). Tests drive it through
// its public static members: seed and read accounts, set maintenance or the build version, drop a
// connection, send an admin message.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using UnityEngine;

namespace GameServer
{
	public static class Server
	{
		public const string ZONE = "OBF2";

		public static readonly int startVp, startRp, scanCost;
		/// <summary>The RewardExpression JSON sent in MGIG.</summary>
		public static readonly string rewardCfg;

		/// <summary>What the login reports: "0" live, "1" maintenance.</summary>
		public static string serverStatus = "0";
		/// <summary>The build version the login reports; empty is accepted by any client.</summary>
		public static string buildVersion = string.Empty;

		static readonly Dictionary<string, Account> sAccounts = new Dictionary<string, Account>();
		static readonly List<SmartFox> sClients = new List<SmartFox>();
		static readonly System.Random sRandom = new System.Random();
		static int sNextAccId = 1;

		static Server()
		{
			JObject cfg = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "GameServer", "ServerConfig.json")));
			startVp = (int)cfg["startVp"];
			startRp = (int)cfg["startRp"];
			scanCost = (int)cfg["scanCost"];
			rewardCfg = cfg["rewardCfg"].ToString(Formatting.None);
			Engine.sOnReset += Reset;
		}

		static void Reset()
		{
			ConnectionDrop();
			sAccounts.Clear();
			sNextAccId = 1;
			serverStatus = "0";
			buildVersion = string.Empty;
		}

		// ---- test hooks ----

		/// <summary>Creates an account for the sign-in id; set other fields on the account returned.</summary>
		public static Account Seed(string signInId, string name, int exp = 0, int rep = 0, int vp = 0, string layout = null)
		{
			Account acc = new Account { signInId = signInId, accId = sNextAccId++, name = name, exp = exp, rep = rep, vp = vp, layout = layout };
			sAccounts[signInId] = acc;
			return acc;
		}

		/// <summary>The account of the sign-in id, or null.</summary>
		public static Account Find(string signInId)
		{
			Account acc;
			sAccounts.TryGetValue(signInId, out acc);
			return acc;
		}

		/// <summary>Every account, for the host to keep between starts.</summary>
		public static List<Account> Accounts()
		{
			return new List<Account>(sAccounts.Values);
		}

		/// <summary>Puts back the accounts that the host kept, offline; new ids follow theirs.</summary>
		public static void Restore(IEnumerable<Account> accounts)
		{
			foreach (Account acc in accounts)
			{
				acc.online = false;
				sAccounts[acc.signInId] = acc;
				sNextAccId = Math.Max(sNextAccId, acc.accId + 1);
			}
		}

		/// <summary>Drops the connections logged in as the sign-in id (all connections for null):
		/// their clients get CONNECTION_LOST.</summary>
		public static void ConnectionDrop(string signInId = null)
		{
			foreach (SmartFox c in sClients.ToArray()) if (signInId == null || c.mUserName == signInId) c.Close("unknown");
		}

		/// <summary>Sends "1;text;seconds" to every logged-in client: the logout countdown.</summary>
		public static void AdminMessageSend(string text, int seconds)
		{
			foreach (SmartFox c in sClients) if (c.mUserName != null) c.Dispatch(SFSEvent.ADMIN_MESSAGE, "message", "1;" + text + ";" + seconds);
		}

		// ---- the client's side of the connection ----

		internal static void Join(SmartFox client)
		{
			sClients.Add(client);
		}

		internal static void Leave(SmartFox client)
		{
			sClients.Remove(client);
			Account acc = client.mUserName == null ? null : Find(client.mUserName);
			if (acc != null) acc.online = sClients.Exists(c => c.mUserName == acc.signInId);
		}

		internal static void Login(SmartFox client, string userName, string password, string zone)
		{
			if (zone != ZONE)
			{
				client.Dispatch(SFSEvent.LOGIN_ERROR, "errorMessage", "Zone " + zone + " does not exist");
				return;
			}
			Account acc = Find(userName);
			SFSObject data = new SFSObject();
			data.PutUtfString("serverStatus", serverStatus);
			data.PutUtfString("buildVersion", buildVersion);
			data.PutInt("accId", acc == null ? -1 : acc.accId);
			if (acc != null)
			{
				data.PutUtfString("playerName", acc.name);
				data.PutInt("exp", acc.exp);
				data.PutInt("rep", acc.rep);
			}
			if (serverStatus == "0")
			{
				client.mUserName = userName;
				if (acc != null) acc.online = true;
			}
			client.Dispatch(SFSEvent.LOGIN, "user", new SFSUser(userName), "data", data);
		}

		internal static void Extension(SmartFox client, string cmd, ISFSObject prm)
		{
			if (client.mUserName == null || cmd == "KAB") return;
			Account me = Find(client.mUserName);
			if (me == null && cmd != "MACC") return;
			Account other = prm.ContainsKey("accId") ? ByAccId(prm.GetInt("accId")) : null;
			SFSObject res = new SFSObject();
			switch (cmd)
			{
				case "MACC":
					me = Find(prm.GetUtfString("signInId")) ?? Seed(prm.GetUtfString("signInId"), prm.GetUtfString("name"), 0, startRp, startVp);
					me.online = true;
					res.PutInt("accId", me.accId);
					res.PutInt("rp", me.rep);
					res.PutInt("vp", me.vp);
					break;
				case "MGIG":
					if (me.layout != null) res.PutUtfString("layout", me.layout);
					res.PutUtfString("deployOff", me.deployOff);
					res.PutUtfString("deployDef", me.deployDef);
					res.PutUtfString("upgInfo", me.upgInfo);
					res.PutInt("vp", me.vp);
					res.PutUtfString("date", me.date);
					if (me.opponents == null) me.opponents = OpponentsPick(me, 4);
					res.PutSFSArray("players", Players(me.opponents.ConvertAll(ByAccId), true));
					res.PutUtfString("rewardCfg", rewardCfg);
					res.PutInt("scanCost", scanCost);
					break;
				case "MDLG": res.PutUtfStringArray("logs", me.logs.ToArray()); break;
				case "MDLC": me.logs.Clear(); break;
				case "MLS": me.layout = prm.GetUtfString("json"); break;
				case "MUIS": me.upgInfo = prm.GetUtfString("json"); break;
				case "MDISO": me.deployOff = prm.GetUtfString("json"); break;
				case "MDISF": me.deployDef = prm.GetUtfString("json"); break;
				case "MVPS": me.vp = prm.GetInt("vp"); break;
				case "MREPS": me.rep = prm.GetInt("rp"); break;
				case "MEXPS": me.exp = prm.GetInt("xp"); break;
				case "MVPCDS": me.date = prm.GetUtfString("date"); break;
				case "MSR": me.shielded = false; break;
				case "OG":
					me.opponents = OpponentsPick(me, prm.GetInt("numOpp"));
					res.PutSFSArray("players", Players(me.opponents.ConvertAll(ByAccId), true));
					break;
				case "OGD":
					res.PutSFSArray("players", Players(new List<int>(prm.GetIntArray("accIds")).ConvertAll(ByAccId), true));
					break;
				case "OIO": res.PutBool("online", other != null && other.online); break;
				case "OLIG":
					if (other != null && other.layout != null) res.PutUtfString("layout", other.layout);
					res.PutUtfString("upgInfo", other == null ? null : other.upgInfo);
					break;
				case "OVRPU":
					if (other == null) break;
					other.vp = Mathf.Clamp(other.vp + prm.GetInt("vp"), 0, prm.GetInt("vpCap"));
					other.rep = Math.Max(0, other.rep + prm.GetInt("rp"));
					other.exp = Math.Max(0, other.exp + prm.GetInt("xp"));
					break;
				case "ODLU":
					if (other == null) break;
					other.logs.Add(prm.GetUtfString("json"));
					other.shielded = true;
					break;
				case "LBG":
					List<Account> all = new List<Account>(sAccounts.Values);
					all.Sort((a, b) => b.rep.CompareTo(a.rep));
					res.PutSFSArray("players", Players(all, false));
					break;
				case "MFLG":
					List<Account> friends = new List<Account>();
					foreach (string id in prm.GetUtfStringArray("socialIds"))
					{
						Account f = Find(id);
						if (f != null && !friends.Contains(f)) friends.Add(f);
					}
					res.PutSFSArray("players", Players(friends, false));
					res.PutUtfStringArray("socialIds", friends.ConvertAll(f => f.signInId).ToArray());
					break;
				default: return;
			}
			client.Dispatch(SFSEvent.EXTENSION_RESPONSE, "cmd", cmd, "params", res);
		}

		static Account ByAccId(int accId)
		{
			foreach (Account acc in sAccounts.Values) if (acc.accId == accId) return acc;
			return null;
		}

		/// <summary>Up to count other accounts, neither online nor shielded, in random order.</summary>
		static List<int> OpponentsPick(Account me, int count)
		{
			List<int> res = new List<int>();
			foreach (Account acc in sAccounts.Values) if (acc != me && !acc.online && !acc.shielded) res.Insert(sRandom.Next(res.Count + 1), acc.accId);
			return res.GetRange(0, Math.Min(count, res.Count));
		}

		/// <summary>PlayerInfo objects {accId, name, exp, rep}, with vp for PlayerGameInfo; unknown accounts are left out.</summary>
		static SFSArray Players(List<Account> accounts, bool withVp)
		{
			SFSArray res = new SFSArray();
			foreach (Account acc in accounts)
			{
				if (acc == null) continue;
				SFSObject p = new SFSObject();
				p.PutInt("accId", acc.accId);
				p.PutUtfString("name", acc.name);
				p.PutInt("exp", acc.exp);
				p.PutInt("rep", acc.rep);
				if (withVp) p.PutInt("vp", acc.vp);
				res.AddSFSObject(p);
			}
			return res;
		}
	}
}
