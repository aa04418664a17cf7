/*
 * Builds two HUD sprites from effect sprite metas and toggles them. The constructor creates each
 * sprite only when its meta loads, centres its anchors and pivot, scales it to 0.6, adds it to the
 * HUD layer and hides it. SetTipHeight moves both sprites vertically. Show and ShowGen set their
 * visibility, and both keep the sprite hidden while the user's isWeddingSeek flag is set. Dispose
 * removes both sprites from their parent.
 */
using CommonUnity3D.UGUI;
using UnityEngine;
using UnityEngine.UI;
using CommonUI.Cell.Game;

public class SeekTip
{
    private CPJSprite mNode;
    private CPJSprite mNodeGen;


    public SeekTip()
    {
        Init();
    }

    void Init()
    {
        CSpriteMeta meta = GameUtil.CreateCSpriteMeta("effect", "/effect/effect_zidongxunlu/", "zidongxunlu");
        CSpriteMeta metaGen = GameUtil.CreateCSpriteMeta("effect", "/effect/effect_gensuiduizhang/", "gensuiduizhang");

        if (meta != null)
        {
            mNode = new CPJSprite(meta);
            mNode.Transform.anchorMax = new Vector2(0.5f, 0.5f);
            mNode.Transform.anchorMin = new Vector2(0.5f, 0.5f);
            mNode.Transform.pivot = new Vector2(0.5f, 0.5f);
            mNode.Scale = new Vector2(0.6f, 0.6f);

            NewUGuiManger.Instance.GetHUDLayer().AddChild(mNode);

            // X is read after AddChild so the 10-unit shift applies to the position taken in the
            // HUD layer.
            mNode.X = mNode.X + 10;
            mNode.Visible = false;
        }

        if (metaGen != null)
        {
            mNodeGen = new CPJSprite(metaGen);
            mNodeGen.Transform.anchorMax = new Vector2(0.5f, 0.5f);
            mNodeGen.Transform.anchorMin = new Vector2(0.5f, 0.5f);
            mNodeGen.Transform.pivot = new Vector2(0.5f, 0.5f);
            mNodeGen.Scale = new Vector2(0.6f, 0.6f);

            NewUGuiManger.Instance.GetHUDLayer().AddChild(mNodeGen);

            mNodeGen.X = mNode.X + 10;
            mNodeGen.Visible = false;
        }
    }

    public void SetTipHeight(float height)
    {
        if (mNode != null)
        {
            Vector2 pos = NewUGuiManger.Instance.GetHUDLayer().Size2D;
            // Y is half the HUD height minus 80 per height unit: with a layer 720 high and height
            // 2, Y = 360 - 160 = 200.
            mNode.Y = pos.y / 2f - height * 80.0f;
        }

        if (mNodeGen != null)
        {
            Vector2 pos = NewUGuiManger.Instance.GetHUDLayer().Size2D;
            mNodeGen.Y = pos.y / 2f - height * 80.0f;
        }
    }



    public void Show(bool isShow)
    {
        // The wedding flag wins over isShow, so Show(true) still hides the tip while it is set.
        if (DataMgr.Instance.UserData.isWeddingSeek)
        {
            mNode.Visible = false;
        }
        else
        {
            mNode.Visible = isShow;
        }
    }

    public void ShowGen(bool isShow)
    {
        if (DataMgr.Instance.UserData.isWeddingSeek)
        {
            mNodeGen.Visible = false;
            return;
        }
        else
        {
            // The second sprite also stays hidden while the first scene entry is in progress.
            if (!TianyuBattle.Instance.isDoFirstEntryScene())
            {
                mNodeGen.Visible = isShow;
            }
            else
            {
                mNodeGen.Visible = false;
            }    
        }

        // Showing this tip stops the current seek; the wedding branch returns earlier, so no stop
        // happens there.
        if(isShow)
        {
            TianyuBattle.Instance.StopSeek(true, true);
        }
    }

    public void Dispose()
    {
        mNode.RemoveFromParent(true);
        mNodeGen.RemoveFromParent(true);
    }
}
