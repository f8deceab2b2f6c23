/*
 * Connects the shared OB2Social flow to Google Play Games through Unity's Social API. Init
 * activates the Play Games platform, and this must happen before authentication. OnAuthenticate
 * and OnFriendsLoad start asynchronous requests. Their results arrive in the two private
 * callbacks, which fill mMyUser or mFriends and then raise the base class's events.
 */
using UnityEngine;
using GooglePlayGames;
using UnityEngine.SocialPlatforms;

public class OB2SocialAndroid : OB2Social
{
    public OB2SocialAndroid()
    {
    }

    public override void Init()
    {
        Debug.Log("SOCIAL ANDROID INIT");
        PlayGamesPlatform.Activate();
    }

    protected override void OnAuthenticate()
    {
        Social.localUser.Authenticate(OnSocialAuthenticate);
    }

    protected override void OnFriendsLoad()
    {
        // Skips the request whenever the base class's FriendLoadedEval() reports true.
        if (FriendLoadedEval()) return;
        Social.localUser.LoadFriends(OnSocialFriendsLoaded);
    }

    private void OnSocialAuthenticate(bool success)
    {
        if (success)
        {
            ILocalUser user = Social.localUser;
            Debug.Log("Successfully authenticated. Social Id: " + user.id);

            // Set only on success; a failed attempt leaves any earlier mMyUser in place.
            mMyUser = new UserInfo(
                user.id,
                user.userName,
                user.image
            );
        }

        string str = success ?
            "Google Play Authentication Successful." :
            "Google Play Authentication Failed.";

        // Raised on success and on failure alike, each with a readable status message.
        if (mOnAuthenticated != null) mOnAuthenticated(success, str);
    }

    private void OnSocialFriendsLoaded(bool success)
    {
        if (success)
        {
            var friendsList = Social.localUser.friends;
            var retList = new System.Collections.Generic.List<UserInfo>();

            foreach (var friend in friendsList)
            {
                retList.Add(
                    new UserInfo(
                        friend.id,
                        friend.userName,
                        friend.image
                    )
                );
            }
            // On failure mFriends keeps its previous array.
            mFriends = retList.ToArray();
        }
        else
        {
            Debug.Log("Load Friend failed.");
        }

        if (mOnFriendsLoaded != null) mOnFriendsLoaded(success);
    }
}
