using System.Collections.Generic;
using GameServer;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine;
using Xunit;

/// <summary>
/// The game server stand-in's own rules, through the SmartFox client stand-in as NetworkMgrSfs uses it.
/// </summary>
public class GameServerTests
{
	readonly List<BaseEvent> mEvents = new List<BaseEvent>();

	public GameServerTests()
	{
		Engine.Reset();
	}

	/// <summary>Connects and logs in as the sign-in id; returns the client and the login data.</summary>
	SmartFox Login(string signInId, out SFSObject data)
	{
		SmartFox sfs = new SmartFox();
		foreach (string type in new[] { SFSEvent.CONNECTION, SFSEvent.LOGIN, SFSEvent.EXTENSION_RESPONSE })
			sfs.AddEventListener(type, mEvents.Add);
		mEvents.Clear();
		sfs.Connect("game-server.example", 9933);
		Assert.Empty(mEvents);
		sfs.ProcessEvents();
		Assert.True((bool)mEvents[0].Params["success"]);
		sfs.Send(new LoginRequest(signInId, string.Empty, "OBF2"));
		sfs.ProcessEvents();
		data = (SFSObject)mEvents[1].Params["data"];
		return sfs;
	}

	SmartFox Login(string signInId)
	{
		SFSObject data;
		return Login(signInId, out data);
	}

	/// <summary>Sends the command and returns the params of its answer.</summary>
	SFSObject Ask(SmartFox sfs, string cmd, SFSObject prm = null)
	{
		mEvents.Clear();
		sfs.Send(new ExtensionRequest(cmd, prm ?? new SFSObject()));
		sfs.ProcessEvents();
		Assert.Equal(cmd, mEvents[0].Params["cmd"]);
		return (SFSObject)mEvents[0].Params["params"];
	}

	static List<string> Names(ISFSObject answer)
	{
		ISFSArray players = answer.GetSFSArray("players");
		List<string> res = new List<string>();
		for (int i = 0; i < players.Size(); i++) res.Add(players.GetSFSObject(i).GetUtfString("name"));
		return res;
	}

	[Fact]
	public void NewSignInIdHasNoAccountUntilMaccCreatesItWithTheStartingValues()
	{
		SFSObject data;
		SmartFox sfs = Login("new-id", out data);
		Assert.Equal("0", data.GetUtfString("serverStatus"));
		Assert.Equal(-1, data.GetInt("accId"));

		SFSObject prm = new SFSObject();
		prm.PutUtfString("signInId", "new-id");
		prm.PutUtfString("name", "Commander");
		SFSObject res = Ask(sfs, "MACC", prm);
		Assert.Equal(Server.startRp, res.GetInt("rp"));
		Assert.Equal(Server.startVp, res.GetInt("vp"));

		Login("new-id", out data);
		Assert.Equal(res.GetInt("accId"), data.GetInt("accId"));
		Assert.Equal("Commander", data.GetUtfString("playerName"));
		Assert.Equal(Server.startRp, data.GetInt("rep"));
		Assert.Equal(Server.rewardCfg, Ask(sfs, "MGIG").GetUtfString("rewardCfg"));
	}

	[Fact]
	public void OpponentsAreNeverSelfOnlineOrShielded()
	{
		Server.Seed("me", "Me");
		Server.Seed("free", "Free");
		Server.Seed("shy", "Shy").shielded = true;
		Server.Seed("busy", "Busy");
		SmartFox busy = Login("busy");
		SmartFox me = Login("me");
		SFSObject prm = new SFSObject();
		prm.PutInt("numOpp", 4);
		Assert.Equal(new[] { "Free" }, Names(Ask(me, "OG", prm)));

		busy.Disconnect();
		SmartFox shy = Login("shy");
		Ask(shy, "MSR");
		shy.Disconnect();
		List<string> names = Names(Ask(me, "OG", prm));
		names.Sort();
		Assert.Equal(new[] { "Busy", "Free", "Shy" }, names);
	}

	[Fact]
	public void OpponentUpdateClampsVpToTheCapAndFloorsAtZero()
	{
		Account opp = Server.Seed("opp", "Opp", 5, 5, 100);
		SmartFox me = Login(Server.Seed("me", "Me").signInId);
		SFSObject prm = new SFSObject();
		prm.PutInt("accId", opp.accId);
		prm.PutInt("vpCap", 500);
		foreach (int delta in new[] { 1000, -2000 })
		{
			prm.PutInt("vp", delta);
			prm.PutInt("rp", delta);
			prm.PutInt("xp", delta);
			Ask(me, "OVRPU", prm);
			Assert.Equal(delta > 0 ? 500 : 0, opp.vp);
		}
		Assert.Equal(0, opp.rep);
		Assert.Equal(0, opp.exp);
	}

	[Fact]
	public void LeaderboardSortsByReputation()
	{
		Server.Seed("a", "Low", 0, 5);
		Server.Seed("b", "High", 0, 50);
		Server.Seed("c", "Mid", 0, 20);
		Assert.Equal(new[] { "High", "Mid", "Low" }, Names(Ask(Login("a"), "LBG")));
	}

	[Fact]
	public void MaintenanceIsReportedAtLoginAndCommandsGoUnanswered()
	{
		Server.Seed("me", "Me");
		Server.serverStatus = "1";
		SFSObject data;
		SmartFox sfs = Login("me", out data);
		Assert.Equal("1", data.GetUtfString("serverStatus"));
		mEvents.Clear();
		sfs.Send(new ExtensionRequest("MGIG", new SFSObject()));
		sfs.ProcessEvents();
		Assert.Empty(mEvents);
	}
}
