/*
 * Connects the shared OB2Social flow to Unity's default Social API, with no platform activation
 * step. Authentication and friend loading are asynchronous. The private callbacks copy the local
 * user or friend list into UserInfo objects, store them in mMyUser or mFriends, and raise the base
 * class's events.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class OB2SocialIOS : OB2Social
{
    public OB2SocialIOS()
    {
    }

    public override void Init()
    {
        Debug.Log("SOCIAL IOS INIT");
    }

    protected override void OnAuthenticate()
    {
        Social.localUser.Authenticate(OnSocialAuthenticate);
    }

    protected override void OnFriendsLoad()
    {
        // Each call issues a new request; nothing is checked first.
        Social.localUser.LoadFriends(OnSocialFriendsLoaded);
    }

    private void OnSocialAuthenticate(bool success)
    {
        if (success)
        {
            ILocalUser user = Social.localUser;
            Debug.Log("Successfully authenticated. Social Id: " + user.id);

            mMyUser = new UserInfo(
                user.id,
                user.userName,
                user.image
            );
        }

        // Raised whether or not authentication worked; the message is always empty here.
        if (mOnAuthenticated != null) mOnAuthenticated(success, string.Empty);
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
            // Replaces the list only on success; otherwise the previous mFriends stays.
            mFriends = retList.ToArray();
        }
        else
        {
            Debug.Log("Load Friend failed.");
        }

        if (mOnFriendsLoaded != null) mOnFriendsLoaded(success);
    }
}
