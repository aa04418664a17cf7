/*
 * Lazily created singleton. InitObj finds the scene's "HongPing" object once, after which the red
 * overlay is shown while health is low. Calls made before InitObj, or without that object, do
 * nothing.
 */
using UnityEngine;

/// <summary>
/// 血量红屏控制
/// </summary>
public class BattleHongPingMgr
{
	private BattleHongPing mHongPing;
	
	#region 单例
	private static BattleHongPingMgr mInstance;
	public static BattleHongPingMgr Instance
	{
		get
		{
			if(mInstance == null)
			{
				mInstance = new BattleHongPingMgr();
			}	
			return mInstance;
		}
	}
	
	#endregion
	
	public void InitObj()
	{
		GameObject obj = GameObject.Find("HongPing");
		if(obj != null)
		{
			mHongPing = obj.GetComponent<BattleHongPing>();
			mHongPing.Show(false);
		}
	}
	
	public void ShowHongPing(float hp)
	{
		if(mHongPing != null)
		{
			// Example: hp 5 shows the overlay, while 0 and anything from 10 up hide it.
			if(hp == 0)
			{
				mHongPing.Show(false);	
			}
			else
			{		
				mHongPing.Show(hp<10?true:false);
			}			
		}
		return;
	}
	
	public void Clear()
	{
		if(mHongPing != null)
		{
			mHongPing.Show(false);	
		}
	}
}
