// Stand-in for the maker's Swift library (Swift.LayerManager): the render layer numbers the UI preview
// models are put on; see README.
namespace Swift
{
    public static class LayerManager
    {
        public static class LayerType
        {
            /// <summary>The player's own models (Unity layer 8, PublicConst.LayerSetting.Player).</summary>
            public const int Hero = 8;
        }
    }
}
