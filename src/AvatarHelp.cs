using System.Collections.Generic;
using CommonAIClient.Unity.Battle;
using TianyuCommon.Plugins;

/// <summary>
/// Turns a unit's avatar parts into what is loaded: the body (clothes) model with its colour,
/// and the other parts hung on the body's attach point of their kind.
/// </summary>
public static class AvatarHelp
{
    /// <summary>The attach point of the head part (loaded together with the body).</summary>
    public const string HEAD_DUMMY = "head_buff";

    /// <summary>The attach point each kind of part hangs on.</summary>
    public static string GetDummy(TianyuAvatarInfo.TianyuAvatar part)
    {
        switch (part)
        {
            case TianyuAvatarInfo.TianyuAvatar.Head:
                return HEAD_DUMMY;
            case TianyuAvatarInfo.TianyuAvatar.Face:
                return "face_buff";
            case TianyuAvatarInfo.TianyuAvatar.Weapon:
                return "rhand_buff";
            default:
                return "body_buff";
        }
    }

    /// <summary>
    /// Puts the new parts over the current ones (one part of each kind; a new part replaces the
    /// current part of its kind), and the result becomes the current list.
    /// </summary>
    public static void InitPartList(ref List<TianyuAvatarInfo> current, ref List<TianyuAvatarInfo> newParts)
    {
        List<TianyuAvatarInfo> merged = current != null ? new List<TianyuAvatarInfo>(current) : new List<TianyuAvatarInfo>();
        if (newParts != null)
        {
            foreach (TianyuAvatarInfo part in newParts)
            {
                merged.RemoveAll(p => p.PartTag == part.PartTag);
                merged.Add(part);
            }
        }
        current = merged;
        newParts = merged;
    }

    /// <summary>
    /// The body file and colour (the clothes part; a part's DefaultName is its colour), and one
    /// load for each other part with a file.
    /// </summary>
    public static void InitParts(List<TianyuAvatarInfo> parts, ref string bodyFile, ref string bodyColor, ref List<AttachLoadInfo> loads)
    {
        if (loads == null)
        {
            loads = new List<AttachLoadInfo>();
        }
        if (parts == null)
        {
            return;
        }
        foreach (TianyuAvatarInfo part in parts)
        {
            if (string.IsNullOrEmpty(part.FileName))
            {
                continue;
            }
            if (part.PartTag == TianyuAvatarInfo.TianyuAvatar.Clothes)
            {
                bodyFile = part.FileName;
                bodyColor = part.DefaultName;
            }
            else
            {
                AttachLoadInfo info = new AttachLoadInfo();
                info.fileName = part.FileName;
                info.fileColor = part.DefaultName;
                info.dummy = GetDummy(part.PartTag);
                loads.Add(info);
            }
        }
    }

    /// <summary>Takes the head part out of the loads (it is loaded with the body), or null.</summary>
    public static void PopHeadAvatar(List<AttachLoadInfo> loads, out AttachLoadInfo head)
    {
        head = loads.Find(l => l.dummy == HEAD_DUMMY);
        if (head != null)
        {
            loads.Remove(head);
        }
    }
}
