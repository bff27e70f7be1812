using UnityEngine;
using static Host.Ui;

namespace Host
{
    /// <summary>The shop part of the menu scene: ShopUI and its offline notice.</summary>
    public static class ShopScene
    {
        public static void Build(GameObject store, GameObject background, GameObject showroom)
        {
            var ui = store.AddComponent<ShopUI>();
            ui.OfflineMode = Label("OfflineMode", store.transform, "<OfflineMode>").gameObject;
        }

        internal static readonly string[] Texts = { "<OfflineMode>", "Offline: the store cannot be reached." };
    }
}
