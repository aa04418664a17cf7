// Stand-in for the maker's zone client library, Unity side (CommonAIClient.Unity.Battle): the
// model-loading part of BattleFactory and RenderUnit, on the model loader (GameObjectAdapter); see
// README.
using UnityEngine;

namespace CommonAIClient.Unity.Battle
{
    public partial class BattleFactory
    {
        private readonly GameObjectAdapter mGameObjectAdapter = new GameObjectAdapter();

        public GameObjectAdapter GameObjectAdapter
        {
            get { return mGameObjectAdapter; }
        }
    }

    public partial class RenderUnit
    {
        /// <summary>Shows a loaded instance as this cell's model.</summary>
        public void SetModel(AssetObjectExt aoe)
        {
            GameObject model = aoe != null ? aoe.gameObject : null;
            AssetObject mark = model != null ? model.GetComponent<AssetObject>() : null;
            SetModel(model, mark != null ? mark.bundleName : null);
        }

        /// <summary>
        /// Loads the asset of the bundle and shows it once it is in (at once when async is false);
        /// a cell disposed meanwhile gives the instance back.
        /// </summary>
        public void SetModel(string assetBundleName, string assetName, bool async)
        {
            BattleFactory.Instance.GameObjectAdapter.Load(assetBundleName, assetName, delegate (bool succ, AssetObjectExt aoe)
            {
                if (IsDisposed)
                {
                    BattleFactory.Instance.GameObjectAdapter.Unload(ref aoe);
                    return;
                }
                if (succ)
                {
                    SetModel(aoe);
                }
            }, async, async);
        }
    }
}
