/*
 * Lazily creates one shared DataMgr and, through it, one instance each of several client-side data
 * holders. Each property builds its object on first read and returns that same object afterwards.
 */
using UnityEngine;

//使用准则：
//1.只能记录与后台交互，并保存在客户端的数据。同时不依赖关联其他Unity组件。
//2.否则请自行创建Logic类创建数据。

public class DataMgr{

    static DataMgr mInstance;

    public static DataMgr Instance
    {
        get
        {
            if (mInstance == null)
                mInstance = new DataMgr();
            return mInstance;
        }
    }

    AccountData mAccountData;
    public AccountData AccountData
    {
        get
        {
            if (mAccountData == null)
                mAccountData = new AccountData();
            return mAccountData;
        }
    }

    LoginData mLoginData;
    public LoginData LoginData
    {
        get
        {
            if (mLoginData == null)
                mLoginData = new LoginData();
            return mLoginData;
        }
    }

    /// <summary>
    /// The red point manager is checked through its field, so it is cleared only if something
    /// already created it. UserData is read through its property, which creates it on demand, so it
    /// is always cleared.
    /// </summary>
    public void Clear()
    {
        if (mUIReadPointManager != null)
        mUIReadPointManager.Clear();
        if (UserData != null)
            UserData.Clear();
    }

    UserDatas mUserData;
    public UserDatas UserData
    {
        get
        {
            if (mUserData == null)
                mUserData = new UserDatas();
            return mUserData;
        }
    }

    RegionManager mRegionManager;
    public RegionManager RegionManager
    {
        get
        {
            if(mRegionManager == null)
                mRegionManager = new RegionManager();
            return mRegionManager;
        }
    }

    ValkyrieData mValkyrieData;
    public ValkyrieData ValkyrieData
    {
        get 
        {
            if(mValkyrieData == null)
                mValkyrieData = new ValkyrieData();
            return mValkyrieData;
        }
    }

    UIRedPointManager mUIReadPointManager;
    public UIRedPointManager RedPointManager
    {
        get 
        {
            if(mUIReadPointManager == null)
                mUIReadPointManager = new UIRedPointManager();
             return mUIReadPointManager;
        }
    }
}
