/*
 * Turns the low-health red screen overlay on or off by activating its GameObject.
 */
using UnityEngine;

/// <summary>
/// 血量红屏控制
/// </summary>
public class BattleHongPing : MonoBehaviour
{	
	public void Show(bool show)
	{
		this.gameObject.SetActive(show);
        return;
	}	
}
