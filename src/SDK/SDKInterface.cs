using UnityEngine;

#region 结构定义
namespace SDK
{
    /// <summary>
    /// No access modifier, so this contract is internal to its assembly; each platform supplies its
    /// own implementation.
    /// </summary>
    interface SDKInterface
    {
        //升级游戏版本
        void UpdateVersion(int updateType, string updateUrl);

        //初始化SDK（由内网提供）
        void InitSDK();

        //获得渠道ID
        int GetChannelID();

        //获得子渠道ID
        int GetChildChannelId();

        //获得appID(由内网提供）
        int GetAppID();

        //当前游戏版本
        int GetYhtVersion();

        //获取平台类型（android，ios）
        int GetPlatform();

        //获取默认分享url
        int GetDefualtShareUrl();

        //登陆（此方法为第一次调用）
        void Login();

        //切换账号
        void SwitchAccount();

        //执行退出操作
        void Logout();

        //显示渠道用户中心，如果无用户中心则不调用方法
        void ShowUserCenter();

        //游戏进度数据提交，由渠道提供
        void SubmitGameData(SDKExtraGameData data);

        //退出游戏
        void SDKExit();

        //////////////////////////////////////
        // 以下isSupportXX是查询SDK是否支持某接口
        // SDK不支持的,游戏要做兼容
        //////////////////////////////////////
        bool IsSupportExit();
        bool IsSupportBack();
        bool IsSupportLogout();
        bool IsSupportUserCenter();

        /// <summary>
        /// 获得SDK参数
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        string GetSDKParams(string key);

        /// <summary>
        /// 显示系统弹出框
        /// </summary>
        /// <param name="message"></param>
        /// <param name="title"></param>
        /// <param name="cancelText"></param>
        /// <param name="confirmText"></param>
        void ShowSystemPopup(string message, string title, string cancelText, string confirmText);

        void ShareNew(string title, string conten, string url);

        /// <summary>
        /// Returns nothing; the payment outcome is not reported through this call.
        /// </summary>
        void Pay(SDKPayParams data);

        void SessionOpen();

        /// <summary>
        /// 完成消息凭证
        /// </summary>
        /// <param name="tid"></param>
        void FinishTrasanctionId(string tid);

        //调整亮度
        void SetBrightness(int value);

        /// <summary>
        /// APNSid
        /// </summary>
        /// <returns></returns>
        string GetApnsID();

        /// <summary>
        /// Neither record call returns a result or recorded data through this interface.
        /// </summary>
        void StartRecord();

        void StopRecord();

        /// <summary>
        /// 获取IMEI
        /// </summary>
        /// <returns></returns>
        string GetIMEI();

        /// <summary>
        /// 获取IDFA
        /// </summary>
        /// <returns></returns>
        string GetIDFA();

        /// <summary>
        /// 获取IDFV
        /// </summary>
        /// <returns></returns>
        string GetIDFV();

        /// <summary>
        /// 获取ADID
        /// </summary>
        /// <returns></returns>
        string GetADID();

        /// <summary>
        /// Returned as a plain string, like the other device-id getters above.
        /// </summary>
        string GetDeviceStr();
    }


    #endregion
}
