/*
 * Values are not in numeric order: GameUIShowFight, listed after 501, is 401 and so lies below
 * GameUINotice.
 */
using UnityEngine;
// UI深度,越小越在下边
public enum UIDepth
{
    GameUITalk              = 0,
    GameUINotice            = 448,
    GameUIMapUI             = 449,
    GameUIFloatingTipsU     = 501,
    GameUIShowFight          = 401,
	GameAwardPopup			= 422,
	GameUIItemTips			= 450,
    GameUILoadingUI         = 990,
	GameUIPopupBox			= 995,
	GameUILoading 			= 1000,
    GameUIMax               = 2000

}
