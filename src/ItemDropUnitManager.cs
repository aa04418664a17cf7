using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The items dropped in an offline battle: each lies where it fell for the scene's drop duration
/// (money and items have their own), then flies to its owner once the owner is within the
/// adsorption distance, and tells its tip when it reaches the owner.
/// </summary>
public class ItemDropUnitManager
{
    private class Drop
    {
        public DropUnitItem Item;
        public GameObject Object;
        public Vector3 Position;
        public float Time;
        public bool Flying;
    }

    private const float FLY_SPEED = 10f;
    private const float PICK_DISTANCE = 0.5f;

    private static ItemDropUnitManager gInstance;

    public static ItemDropUnitManager Instance
    {
        get
        {
            if (gInstance == null)
            {
                gInstance = new ItemDropUnitManager();
            }
            return gInstance;
        }
    }

    /// <summary>Seconds an item (money) lies before it can fly to its owner.</summary>
    public float SceneItemDropDuration = 1f;
    public float SceneMoneyDropDuration = 1f;
    /// <summary>How near the owner must be for an item (money) to fly to it.</summary>
    public float SceneItemAdsorptionDistance = 5f;
    public float SceneMoneyAdsorptionDistance = 5f;

    private readonly List<Drop> mDrops = new List<Drop>();
    private bool mVisible = true;

    public int Count
    {
        get { return mDrops.Count; }
    }

    public void DropItems(List<DropUnitItem> items)
    {
        foreach (DropUnitItem item in items)
        {
            Drop drop = new Drop();
            drop.Item = item;
            drop.Position = item.Position + new Vector3(Random.Range(-item.BodySize, item.BodySize), 0, Random.Range(-item.BodySize, item.BodySize));
            mDrops.Add(drop);
            ResourceManager.ResourceMgr.Instance.RequestUnitInstance(item.item.FileName, delegate (string url, GameObject obj, object data)
            {
                if (obj == null)
                {
                    return;
                }
                if (!mDrops.Contains(drop))
                {
                    ResourceManager.ResourceMgr.Instance.CollectUnitInstance(obj);
                    return;
                }
                drop.Object = obj;
                obj.transform.position = drop.Position;
                obj.SetActive(mVisible);
            }, null);
        }
    }

    /// <summary>Moves the drops on by delta milliseconds.</summary>
    public void CheckDropItem(int delta)
    {
        TianyuBattle battle = TianyuBattle.Instance;
        for (int i = mDrops.Count - 1; i >= 0; i--)
        {
            Drop drop = mDrops[i];
            drop.Time += delta / 1000f;
            TianyuAICell owner = battle != null ? battle.GetBattleObject(drop.Item.ownerID) : null;
            if (owner == null)
            {
                continue;
            }
            Vector3 target = owner.Position + Vector3.up;
            if (!drop.Flying)
            {
                float duration = drop.Item.IsMoney ? SceneMoneyDropDuration : SceneItemDropDuration;
                float distance = drop.Item.IsMoney ? SceneMoneyAdsorptionDistance : SceneItemAdsorptionDistance;
                drop.Flying = drop.Time >= duration && Vector3.Distance(drop.Position, owner.Position) <= distance;
                continue;
            }
            Vector3 offset = target - drop.Position;
            float step = FLY_SPEED * delta / 1000f;
            if (offset.magnitude <= Mathf.Max(step, PICK_DISTANCE))
            {
                Pick(drop);
                mDrops.RemoveAt(i);
            }
            else
            {
                drop.Position += offset.normalized * step;
                if (drop.Object != null)
                {
                    drop.Object.transform.position = drop.Position;
                }
            }
        }
    }

    private void Pick(Drop drop)
    {
        if (!string.IsNullOrEmpty(drop.Item.tip))
        {
            GameAlertManager.Instance.ShowNotify(drop.Item.tip);
        }
        Release(drop);
    }

    private void Release(Drop drop)
    {
        if (drop.Object != null)
        {
            ResourceManager.ResourceMgr.Instance.CollectUnitInstance(drop.Object);
            drop.Object = null;
        }
    }

    /// <summary>Shows or hides the drops (a story hides them); they keep their time.</summary>
    public void DropItemVisible(bool visible)
    {
        mVisible = visible;
        foreach (Drop drop in mDrops)
        {
            if (drop.Object != null)
            {
                drop.Object.SetActive(visible);
            }
        }
    }

    public void Clear()
    {
        foreach (Drop drop in mDrops)
        {
            Release(drop);
        }
        mDrops.Clear();
    }
}
