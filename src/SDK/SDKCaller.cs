/*
 * Declares the SDK callback delegates for successful login and for logout.
 */
using UnityEngine;
using Assets.Scripts.Game;

//后继所有SDK逻辑将会通过此进行回调
namespace SDK
{
    public delegate void SDKAuthSucHandler(SDKLoginResult result);
    public delegate void SDKLogoutHandler();
}
