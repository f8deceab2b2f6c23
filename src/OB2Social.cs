using System;
using UnityEngine;

/// <summary>
/// Social sign-in and friends, with one backend per platform: Google Play Games on Android, Game
/// Center on iPhone, and the web backend elsewhere.
/// </summary>
public abstract class OB2Social
{
    private static OB2Social mInstance;

    protected UserInfo mMyUser;
    protected UserInfo[] mFriends;
    protected Action<bool, string> mOnAuthenticated;
    protected Action<bool> mOnFriendsLoaded;

    public static OB2Social Instance
    {
        get
        {
            if (mInstance == null)
            {
                switch (Application.platform)
                {
                    case RuntimePlatform.Android:
                        mInstance = new OB2SocialAndroid();
                        break;
                    case RuntimePlatform.IPhonePlayer:
                        mInstance = new OB2SocialIOS();
                        break;
                    default:
                        mInstance = new OB2SocialWeb();
                        break;
                }
            }
            return mInstance;
        }
    }

    public UserInfo myInfo
    {
        get { return mMyUser; }
    }

    public UserInfo[] friends
    {
        get { return mFriends; }
    }

    public abstract void Init();

    /// <summary>
    /// Signs in; onDone gets whether it worked and a status text.
    /// </summary>
    public void Authenticate(Action<bool, string> onDone)
    {
        mOnAuthenticated = onDone;
        OnAuthenticate();
    }

    /// <summary>
    /// Loads the friends list; onDone gets whether it worked.
    /// </summary>
    public void FriendsLoad(Action<bool> onDone)
    {
        mOnFriendsLoaded = onDone;
        OnFriendsLoad();
    }

    /// <summary>
    /// True when the friends are already loaded; the callback then gets its answer at once.
    /// </summary>
    protected bool FriendLoadedEval()
    {
        if (mFriends == null) return false;
        if (mOnFriendsLoaded != null) mOnFriendsLoaded(true);
        return true;
    }

    protected abstract void OnAuthenticate();
    protected abstract void OnFriendsLoad();
}
