// Stand-in for Google Play Games PlayGamesPlatform: the Play Games social platform. Activate makes it
// Social.Active; it signs in the same stand-in local user as Unity's default platform.
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform
	{
		readonly ILocalUser mLocalUser;

		PlayGamesPlatform(ILocalUser localUser)
		{
			mLocalUser = localUser;
		}

		public ILocalUser localUser { get { return mLocalUser; } }

		/// <summary>Makes Play Games the active platform (once: the active one is kept) and returns it.</summary>
		public static PlayGamesPlatform Activate()
		{
			PlayGamesPlatform active = Social.Active as PlayGamesPlatform;
			if (active != null) return active;
			active = new PlayGamesPlatform(Social.Active.localUser);
			Social.Active = active;
			return active;
		}
	}
}
