/*
 * Story actions for camera and scene control. Each class keeps its parameters in public fields,
 * and its OnStart passes them to CameraManager or BattleStoryManager. The instant actions call
 * SetComplete right after that call. The timed ones (move, face, path, rotate, scene effect)
 * instead pass SetComplete as a callback, so they stay unfinished until the manager invokes it.
 * PlaySceneCamera is the exception: it retries its request from OnUpdate until the manager accepts
 * it.
 */
using System;
using UnityEngine;
using Debuger;
using Ghost.Utils;
using LuaInterface;
using uTools;

namespace Assets.Scripts.Game.Story.Action
{
    /**
     * 摄像机移动动作
     **/
    public class CameraZoomAction : StoryAction
    {
        /// <summary>
        /// Both values go unchanged to CameraManager.TaskCameraMove, and the action completes in
        /// the same call without waiting for that move to end.
        /// </summary>
        public int _size;
        public int _time;

        public override void OnStart(StoryPlayer sp)
        {
            CameraManager.Instance.TaskCameraMove(_size, _time);
            SetComplete();
        }
    }

    public class CameraReset : StoryAction
    {
        public override void OnStart(StoryPlayer sp)
        {
            CameraManager.Instance.ResetCamera(false);
            // Completes at once; the reset is not awaited.
            SetComplete();
        }
    }

    // 震动动作
    public class CameraShake : StoryAction
    {
        public float rate;
        public float time;

        public override void OnStart(StoryPlayer sp)
        {
            // rate and time go straight to the shake, and the action ends without waiting for the
            // shake to finish.
            BattleStoryManager.GetInstance().CameraShake(rate, time);
            SetComplete();
        }
    }

    public class CameraMove : StoryAction
    {
        public Vector2 target;
        public float moveTime = 0.0f;
        public uTools.EaseType easyType = uTools.EaseType.linear;

        public override void OnStart(StoryPlayer sp)
        {
            // SetComplete is the finish callback, so IsEnd stays false until BattleStoryManager
            // calls it after the move.
            BattleStoryManager.GetInstance().MoveCamera(target, SetComplete, moveTime, easyType);
        }
    }

    // 移动镜头
    public class CameraMoveToUnit : StoryAction
    {
        public uint unitId;
        public float moveTime = 0.0f;
        public uTools.EaseType easyType = uTools.EaseType.linear;

        public override void OnStart(StoryPlayer sp)
        {
            // The camera target comes from the unit with unitId, and completion again waits for
            // the callback.
            BattleStoryManager.GetInstance().MoveFromActor(unitId, SetComplete, moveTime, easyType);
        }
    }

    // 镜头对准角色
    public class CameraFaceToUnit : StoryAction
    {
        public uint unitId;
        public float distance;
        public Vector3 offset;
        public Vector3 enlurAngle;
        public float moveTime = 0.0f;
        public uTools.EaseType easyType = uTools.EaseType.linear;

        public override void OnStart(StoryPlayer sp)
        {
            // distance, offset and enlurAngle are passed through unchanged, together with the
            // easing and time used by the other move actions.
            BattleStoryManager.GetInstance().CameraFaceToUnit(unitId, distance, offset, enlurAngle, SetComplete, moveTime, easyType);
        }
    }

    // 镜头寻览角色
    public class CameraPath2Unit : StoryAction
    {
        public uint unitId;
        public string unitPart;
        public Vector3 offset;
      
        public float speed;

        public Vector2 cameraView;

        public bool findPath;
      
        public override void OnStart(StoryPlayer sp)
        {
            // speed and findPath go to the manager together with the unit part name and the camera
            // view; the action ends when the manager calls SetComplete.
            BattleStoryManager.GetInstance().CameraPath2Unit(unitId, unitPart, offset, SetComplete, speed, cameraView, findPath);
        }
    }

    // 镜头旋转到角度
    public class CameraRotateAround : StoryAction
    {
        public float angle;
        public float speed;
        public override void OnStart(StoryPlayer sp)
        {
            // Rotation ends through the SetComplete callback, not in this method.
            BattleStoryManager.GetInstance().CameraRotateAround(
                 angle,
                 speed,
                 SetComplete);
        }
    }

    public class PlaySceneEffect : StoryAction
    {
        public string key;
        public float duration;
        public override void OnStart(StoryPlayer sp)
        {
            // The effect found by key plays for duration, and completion waits for the callback.
            BattleStoryManager.GetInstance().PlaySceneEffect(key, duration, SetComplete);
        }
    }

    public class SaveSceneEffect : StoryAction
    {
        public string key;

        public override void OnStart(StoryPlayer sp)
        {
            // The key is stored in the user's story list first, so it is recorded even when no
            // battle is running.
            DataMgr.Instance.UserData.SaveStoryList(key);
            if (TianyuBattle.Instance != null)
            {
                TianyuBattle.Instance.MoveStoryGameObject(key);
            }
            // Completes whether or not a battle instance existed.
            SetComplete();
        }
    }

    public class PlaySceneCamera : StoryAction
    {
        public string key;
        public float duration;
        /// <summary>
        /// True once the manager has accepted the request, so OnUpdate stops asking again.
        /// </summary>
        private bool isPlay = false;

        public override void OnStart(StoryPlayer sp)
        {
            // Reset only clears _isEnded, so a reused instance must clear isPlay here or it would
            // never request the camera.
            isPlay = false;
        }

        public override void OnUpdate(StoryPlayer sp)
        {
            if (!isPlay)
            {
                // Tried on each update until it returns true; the action then ends only through
                // the SetComplete callback.
                bool succ = BattleStoryManager.GetInstance().PlaySceneCamera(key, duration, SetComplete);
                if (succ)
                {
                    isPlay = true;
                }
            }
        }
    }

    public class ResetSceneCamera : StoryAction
    {
        public string key;
        public float duration;

        public override void OnStart(StoryPlayer sp)
        {
            BattleStoryManager.GetInstance().ResetSceneCamera();
            SetComplete();
        }
    }
    
    public class CameraLockUnit : StoryAction
    {
        public uint objectId;

        public override void OnStart(StoryPlayer sp)
        {
            // Locks the camera on objectId and completes at once.
            BattleStoryManager.GetInstance().CameraLockUnit(objectId);
            SetComplete();
        }
    }

}
