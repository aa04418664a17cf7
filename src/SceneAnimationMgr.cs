/*
 * Keeps a scene's Animation list, taken from its SceneAnimation component by InitObj, and plays
 * entries by index. An index at or past the end, or a call before InitObj, does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class SceneAnimation : MonoBehaviour 
{
	public List<Animation> Animations;
}

public class SceneAnimationMgr 
{
	List<Animation> mAnimations;
	
	#region 单例
	private static SceneAnimationMgr mInstance;
	public static SceneAnimationMgr Instance
	{
		get
		{
			if(mInstance == null)
			{
				mInstance = new SceneAnimationMgr();
			}	
			return mInstance;
		}
	}
	
	#endregion
	
	public void InitObj(GameObject obj)
	{
		SceneAnimation anim = obj.GetComponent<SceneAnimation>();
		if(anim != null)
		{
			mAnimations = anim.Animations;
		}
	}
	
	public void DoAnimation(int index)
	{
		if(mAnimations != null && index < mAnimations.Count)
		{
			mAnimations[index].Play(PlayMode.StopAll);			
		}
	}
	
	public void Clear()
	{
		if(mAnimations != null)
		{
			// This empties the component's own list too, because the manager holds that same list
			// object.
			mAnimations.Clear();
			mAnimations = null;
		}
	}
}
