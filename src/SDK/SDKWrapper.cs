/*
 * Offers one game-wide entry point to the platform SDK by forwarding calls to an SDKInterface.
 * Init must run first: it creates the Android implementation, routes SDKCallback login and logout
 * to the public handlers, and enables the Bugly exception handler before initialising the SDK.
 * Most calls go straight to sdk and throw NullReferenceException before Init. IsSupportExit,
 * IsSupportBack, GetSDKParams and SessionOpen check for null and fall back to false, an empty
 * string or no action.
 */
using System;


namespace SDK
{
    public class SDKWrapper
    {
        private static SDKWrapper _instance;
        /// <summary>
        /// Set by callers. It is read each time the SDK reports a login, so a handler assigned
        /// after Init still receives it.
        /// </summary>
        public SDKAuthSucHandler OnAuthSuccess;
        public SDKLogoutHandler OnSDKLogout;
        private SDKInterface sdk;
        /// <summary>
        /// Created on first access without locking, so it is meant for use from one thread.
        /// </summary>
        public static SDKWrapper Instance
        {
            get
            {
                if (null == _instance)
                {
                    _instance = new SDKWrapper();
                }
                return _instance;
            }
        }
        public void Init()
        {
            sdk = new SDKInterfaceAndroid();
            // 绑定sdk回调函数
            SDKCallback.Instance.OnAuthSuccess = (result) =>
            {
                if (this.OnAuthSuccess != null)
                    OnAuthSuccess(result);
            };
            SDKCallback.Instance.OnLogout = () =>
            {
                if (this.OnSDKLogout != null)
                    OnSDKLogout();
            };

            if (null != sdk)
            {
                // The exception handler is enabled before InitSDK, so errors raised during SDK
                // start-up are caught too.
                BuglyAgent.EnableExceptionHandler();
                sdk.InitSDK();
            }
        }

        public void UpdateVersion(int updateType, String updateUrl)
        {
            // Not null-checked, so calling it before Init throws.
            sdk.UpdateVersion(updateType, updateUrl);
        }

        public int GetChannelID()
        {
            return sdk.GetChannelID();
        }

        public int GetChildChannelID()
        {
            return sdk.GetChildChannelId();
        }

        public int GetAppID()
        {
            return sdk.GetAppID();
        }

        public int GetYhtVersion()
        {
            return sdk.GetYhtVersion();
        }

        public int GetPlatform()
        {
            return sdk.GetPlatform();
        }

        public int GetDefualtShareUrl()
        {
            return sdk.GetDefualtShareUrl();
        }

        public bool IsSupportExit()
        {
            // Returns false before Init instead of throwing.
            if (null != sdk)
                return sdk.IsSupportExit();
            return false;
        }
        public bool IsSupportBack()
        {
            if (null != sdk)
                return sdk.IsSupportBack();
            return false;
        }
        public String GetSDKParams(string key)
        {
            // Returns an empty string before Init.
            if (null != sdk)
                return sdk.GetSDKParams(key);
            return string.Empty;
        }

        public void ShowSystemPopup(string message, string title, String cancelText, String confirmText)
        {
            // Like the other unguarded calls below, this needs Init to have run.
            sdk.ShowSystemPopup(message, title, cancelText, confirmText);
        }
        public bool IsSupportLogout()
        {
            return sdk.IsSupportLogout();
        }
        public bool IsSupportUserCenter()
        {
            return sdk.IsSupportUserCenter();
        }
        public void Login()
        {
            sdk.Login();
        }
        public void Logout()
        {
            sdk.Logout();
        }

        public void Pay(SDKPayParams data)
        {
            // The payment data is handed straight to the platform SDK.
            sdk.Pay(data);

        }

        /// <summary>
        /// Shares the new.
        /// </summary>
        /// <param name="title">分享标题</param>
        /// <param name="conten">分享内容</param>
        /// <param name="url">分享连接</param>
        public void ShareNew(string title, string conten, string url)
        {
            sdk.ShareNew(title, conten, url);
        }
        public void SDKExit()
        {
            sdk.SDKExit();
        }
        public void ShowUserCenter()
        {
            sdk.ShowUserCenter();
        }
        public void SubmitGameData(SDKExtraGameData data)
        {
            sdk.SubmitGameData(data);
        }

        public void SwitchAccount()
        {
            sdk.SwitchAccount();
        }
        public void SessionOpen()
        {
            // Does nothing before Init.
            if (null != sdk)
                sdk.SessionOpen();
        }

        public void SetBrightness(int value)
        {
            sdk.SetBrightness(value);
        }
        public string GetApnsID()
        {
            return sdk.GetApnsID();
        }
        public string GetDeviceStr()
        {
            return sdk.GetDeviceStr();
        }
        public void FinishTrasanctionId(string tid)
        {
            sdk.FinishTrasanctionId(tid);
        }
    }
}
