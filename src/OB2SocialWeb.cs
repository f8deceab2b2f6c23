/*
 * Supplies fixed social data without any platform call. Authentication always succeeds with the id
 * in mSignInId. Friend loading always returns the same five users. Both raise the base class's
 * event synchronously.
 */
using UnityEngine;

public class OB2SocialWeb : OB2Social
{
    public string mSignInId = "email3";

    public OB2SocialWeb()
    {
    }

    public override void Init()
    {
        Debug.Log("SOCIAL WEB INIT");
    }

    protected override void OnAuthenticate()
    {
        mMyUser = new UserInfo(mSignInId, "JohnDoe", null);
        if (mOnAuthenticated != null) mOnAuthenticated(true,
            "Web Authentication Successful.");
    }

    protected override void OnFriendsLoad()
    {
        Debug.Log("WEB FRIENDS LOAD");

        string[] friends = new string[]{
            "email1",
            "email5",
            "email2",
            "AAAA",
            "xxxx"
        };

        var retList = new System.Collections.Generic.List<UserInfo>();
        for (int ctr = 0; ctr < friends.Length; ++ctr)
        {
            // Names are built from the index, so the entry at index 2 gets "JohnDoeFriend2".
            retList.Add(new UserInfo(friends[ctr], "JohnDoeFriend" + ctr, null));
        }

        mFriends = retList.ToArray();

        if (mOnFriendsLoaded != null) mOnFriendsLoaded(true);
    }
}
