/// <summary>Render layers of the hero models the game loads itself.</summary>
public static class HeroMask
{
    /// <summary>Weapons hung on a loaded model; the same layer as the models (GateMgr.LoadEffect).</summary>
    public const int EQUIP = TianyuCommon.Scene.TianyuRenderLayer.LAYER_3D_ACTOR_OTHER_PLAYER;
}
