// Stand-in for Unity's Social API: the social platform interfaces and a sign-in service with one
// local user ("local", "Player") and no friends; tests can change the user, the friends or make
// sign-in fail.
using System;

namespace UnityEngine.SocialPlatforms
{
	public enum UserState { Online, OnlineAndAway, OnlineAndBusy, Offline, Playing }

	public interface IUserProfile
	{
		string userName { get; }
		string id { get; }
		bool isFriend { get; }
		UserState state { get; }
		Texture2D image { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		void Authenticate(Action<bool> callback);
		void LoadFriends(Action<bool> callback);
		IUserProfile[] friends { get; }
		bool authenticated { get; }
		bool underage { get; }
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
	}

	public class UserProfileStandIn : IUserProfile
	{
		readonly string mId, mUserName;

		public UserProfileStandIn(string id, string userName)
		{
			mId = id;
			mUserName = userName;
		}

		public string userName { get { return mUserName; } }
		public string id { get { return mId; } }
		public bool isFriend { get { return true; } }
		public UserState state { get { return UserState.Online; } }
		public Texture2D image { get { return null; } }
	}

	/// <summary>The local user as Social's Set* methods configure it; callbacks run at once.</summary>
	public class LocalUserStandIn : ILocalUser
	{
		bool mAuthenticated;
		IUserProfile[] mFriends = new IUserProfile[0];

		public string userName { get { return Social.sUserName; } }
		public string id { get { return Social.sId; } }
		public bool isFriend { get { return false; } }
		public UserState state { get { return UserState.Online; } }
		public Texture2D image { get { return null; } }
		public IUserProfile[] friends { get { return (IUserProfile[])mFriends.Clone(); } }
		public bool authenticated { get { return mAuthenticated; } }
		public bool underage { get { return false; } }

		public void Authenticate(Action<bool> callback)
		{
			mAuthenticated = !Social.sAuthenticateFails;
			if (callback != null) callback(mAuthenticated);
		}

		/// <summary>Fails unless signed in.</summary>
		public void LoadFriends(Action<bool> callback)
		{
			if (mAuthenticated) mFriends = (IUserProfile[])Social.sFriends.Clone();
			if (callback != null) callback(mAuthenticated);
		}
	}

	sealed class PlatformStandIn : ISocialPlatform
	{
		readonly ILocalUser mLocalUser = new LocalUserStandIn();

		public ILocalUser localUser { get { return mLocalUser; } }
	}
}

namespace UnityEngine
{
	using UnityEngine.SocialPlatforms;

	public static class Social
	{
		internal static string sId, sUserName;
		internal static IUserProfile[] sFriends;
		internal static bool sAuthenticateFails;

		static Social()
		{
			Reset();
			Engine.sOnReset += Reset;
		}

		/// <summary>The platform in use; a plugin (Play Games) may replace it.</summary>
		public static ISocialPlatform Active { get; set; }

		public static ILocalUser localUser { get { return Active.localUser; } }

		// ---- for the tests ----

		public static void SetLocalUser(string id, string userName)
		{
			sId = id;
			sUserName = userName;
		}

		public static void SetFriends(params IUserProfile[] friends) { sFriends = friends ?? new IUserProfile[0]; }

		public static void SetAuthenticateFails(bool fails) { sAuthenticateFails = fails; }

		static void Reset()
		{
			sId = "local";
			sUserName = "Player";
			sFriends = new IUserProfile[0];
			sAuthenticateFails = false;
			Active = new PlatformStandIn();
		}
	}
}
