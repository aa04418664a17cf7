/*
 * Tracks badge counts in two levels: each main tag owns a cell that maps child tags to counts.
 * UpdateUITag creates the cell if needed, stores the child count and raises onRedPointUpdate with
 * the main tag and the sum of its children's counts. CleanRedPoint zeroes one child, has the main
 * menu refresh through HudManager and raises the same event. The getters read counts without
 * creating cells and return 0 for unknown tags.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIRedPointManager
{
    public class RedPointCell
    {
        public int UITag { get; set; }
        //红点状态，达到某一值就显示，是否显示设置，最好这里先做个查找
        //变化的state 在外部 hud manager 控制
        private Dictionary<int, int> mChildMap = new Dictionary<int, int>();

        public void UpdateChild(int childTag, int num)
        {
            if (mChildMap.ContainsKey(childTag))
            {
                mChildMap[childTag] = num;
            }
            else
            {
                mChildMap.Add(childTag, num);
            }
        }

        public void CleanChildTag(int childTag)
        {
            if (!mChildMap.ContainsKey(childTag))
            {
                return;
            }

            // The key stays with a count of 0, so it still appears in GetAllChild and adds nothing
            // to the sum.
            mChildMap[childTag] = 0;  
        }

        public int GetChild(int childTag)
        {
            if (mChildMap.ContainsKey(childTag))
            {
                return mChildMap[childTag];
            }

            return 0;
        }

        /// <summary>
        /// Returns the count of whichever child the dictionary enumerates first, or 0 when there is
        /// none; it only identifies a single value when the cell has exactly one child.
        /// </summary>
        public int GetOnlyChild()
        {
            if (mChildMap.Values.Count != 0)
            {
                foreach (var key in mChildMap.Keys)
                {
                    return mChildMap[key];
                }
            }

            return 0;
        }

        public List<int> GetAllChild()
        {
            var result = new List<int>();

            foreach (var key in mChildMap.Keys)
            {
                result.Add(key);
            }

            return result;
        }

        public int GetAllChildTag()
        {
            // Adds up all child counts, e.g. children holding 2 and 3 give 5. This total is what
            // the update event carries.
            var result = 0;
            foreach (var value in mChildMap.Values)
            {
                result += value;
            }

            return result;
        }

        //最后回收
        public void Clear()
        {
            if (mChildMap != null)
            {
                // Leaves the map null, so this cell must not be used after Clear; the manager's
                // Clear runs this on every cell.
                mChildMap.Clear();
                mChildMap = null;
            }
        }
    }

    public delegate void OnRedPointEvent(int UITag, int num);

    private Dictionary<int, RedPointCell> mRedPointMap = new Dictionary<int, RedPointCell>();

    //监听事件参数为UITag
    public OnRedPointEvent onRedPointUpdate;

    public int GetRedPoint(int mainTag, int childTag)
    {
        if (!mRedPointMap.ContainsKey(mainTag))
        {
            return 0;
        }

        return mRedPointMap[mainTag].GetChild(childTag);
    }

    public int GetOnlyRedPoint(int mainTag)
    {
        if (mRedPointMap.ContainsKey(mainTag))
        {
            return mRedPointMap[mainTag].GetOnlyChild();
        }

        return 0;
    }

    public string GetAllRedPoint(int mainTag)
    {
        string result = string.Empty;
        if (mRedPointMap.ContainsKey(mainTag))
        {
            var children = mRedPointMap[mainTag].GetAllChild();
            foreach (var item in children)
            {
                // Joins child tags, not counts, each followed by a comma: children 3 and 7 give
                // "3,7,". An unknown main tag gives an empty string.
                result = result + item + ",";
            }
        }

        return result;
    }

    //清楚一个红点的子红点
    public void CleanRedPoint(int mainTag, int childTag)
    {
        if (!mRedPointMap.ContainsKey(mainTag))
        {
            return;
        }

        mRedPointMap[mainTag].CleanChildTag(childTag);

        // Reached only when the main tag exists. The main menu is asked to hide this tag's badge
        // and recheck the top and left badges before listeners get the new sum.
        HudManager.Instance.MainMenuInfo.HideRedPoint(mainTag);

        HudManager.Instance.MainMenuInfo.CheckTopAndLeftPoint();

        Invoke(mainTag);
    }

    //更新红点
    public void UpdateUITag(int mainTag, int childTag, int num)
    {
        RedPointCell cellData = GetOrAddCell(mainTag);
        if (cellData != null)
        {
            cellData.UpdateChild(childTag, num);
        }

        // GetOrAddCell guarantees the cell exists, so Invoke can index the map directly.
        Invoke(mainTag);
    }

    //调用监听
    private void Invoke(int mainTag)
    {
        if (onRedPointUpdate != null)
        {
            // Indexes the map directly, so mainTag must already be present; both callers ensure
            // this first.
            onRedPointUpdate(mainTag, mRedPointMap[mainTag].GetAllChildTag());
        }
    }

    //返回指定的跟红点
    private RedPointCell GetOrAddCell(int tag)
    {
        //如果父红点不存在
        RedPointCell cell;
        if (!mRedPointMap.ContainsKey(tag))
        {
            cell = new RedPointCell();
            mRedPointMap.Add(tag, cell);
        }
       
        return mRedPointMap[tag];
    }

    public void Clear()
    {
        if (mRedPointMap != null)
        {
            //清除红点tag
            foreach (var item in mRedPointMap)
            {
                item.Value.Clear();
            }

            mRedPointMap.Clear();
        }
    }
}
