using UnityEngine;

/// <summary>
/// An item a dead unit drops in an offline battle: where it falls (Unity x, z and height y, spread
/// over the dead unit's body size), what it is, the tip told when it is picked up, and whose it
/// is (the unit it flies to).
/// </summary>
public class DropUnitItem
{
    public Vector3 Position;
    public float BodySize;
    public TianyuCommon.Message.DropItem item;
    public string tip;
    public uint ownerID;
    public pomelo.item.ItemDetailInfoNew goods;

    public DropUnitItem(float x, float z, float y, float bodySize, TianyuCommon.Message.DropItem item, string tip)
    {
        Position = new Vector3(x, y, z);
        BodySize = bodySize;
        this.item = item;
        this.tip = tip;
    }

    /// <summary>Gold is dropped with no quantity; AP, goods and the rest carry one.</summary>
    public bool IsMoney
    {
        get { return item.Qty == 0; }
    }
}
