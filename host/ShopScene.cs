using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Host.Ui;

namespace Host
{
    /// <summary>
    /// The shop part of the menu scene: the store screen (ShopUI, ShopGoodsInfo with its titles, stat bars, sight
    /// dropdown, attachment toggles and buttons), its background, and the showroom with the goods (AllGoodsLoader).
    /// </summary>
    public static class ShopScene
    {
        /// <summary>Stat rows as ShopGoodsInfo names its fields, with each bar's range.</summary>
        static readonly (string Name, float Max)[] Stats =
        {
            ("Caliber", 20f), ("Accuracy", 100f), ("Distance", 1000f), ("FireRate", 1200f),
            ("ReloadTime", 10f), ("Ammunition", 500f), ("Loudnes", 200f), ("Weight", 15f),
        };

        /// <summary>Scopes sold on their own (no prefab or data row holds them): SKU, name and the weight each adds (Weapon.CalculateExtraParameters).</summary>
        static readonly (IAPid Sku, string Name, float Weight)[] Scopes =
        {
            (IAPid.scope_cp70301, "CP70301 red dot", 0.158f), (IAPid.scope_pdp2st, "PDP2ST sight", 0.155f), (IAPid.scope_acog, "ACOG scope", 0.51f),
        };

        /// <summary>The sight icons (made once per process, as assets are): none, iron, optical, then one per scope.</summary>
        static Sprite[] s_Icons;

        public static void Build(GameObject store, GameObject background, GameObject showroom)
        {
            Add<Image>(background);
            // ShopUI stays active while the store is hidden: leaving the shop finds it after StoreUI is switched off.
            var ui = store.transform.parent.gameObject.AddComponent<ShopUI>();
            ui.OfflineMode = Label("OfflineMode", store.transform, "<OfflineMode>").gameObject;
            BuildInfo(store);
            SignalButton("Prev", store.transform, "<Prev>", Signal.S_Prev);
            SignalButton("Next", store.transform, "<Next>", Signal.S_Next);
            SignalButton("Exit", store.transform, "<Exit>", Signal.S_Exit);
            BuildGoods(showroom);
        }

        /// <summary>ShopGoodsInfo and every object it fills in.</summary>
        static void BuildInfo(GameObject store)
        {
            var info = store.AddComponent<ShopGoodsInfo>();
            info.Title = Label("Title", store.transform, "");
            info.AlreadyHave = Label("AlreadyHave", store.transform, "<AlreadyHave>").gameObject;
            info.ClassSlot = Panel("ClassSlot", store.transform);
            info.Class = Label("Class", info.ClassSlot.transform, "");
            info.Slot = Label("Slot", info.ClassSlot.transform, "");

            // Each value text sits on its bar, inside its row: ShopGoodsInfo hides the row (text.parent.parent).
            var stats = Panel("Stats", store.transform);
            foreach (var (name, max) in Stats)
            {
                var row = Panel(name, stats.transform);
                Label("Name", row.transform, "<" + name + ">");
                var bar = Slider("Bar", row.transform, 0f, max, 0f);
                typeof(ShopGoodsInfo).GetField(name).SetValue(info, Label("Value", bar.transform, ""));
                typeof(ShopGoodsInfo).GetField(name + "Slider").SetValue(info, bar);
            }

            // Sights and attachments: each toggle's parent row is shown when the weapon has that attachment.
            var extras = Panel("Extras", store.transform);
            var sight = Panel("Sight", extras.transform);
            // A new dropdown holds Unity's three sample options; ShopGoodsInfo ignores them until it lists the sights.
            info.SightsDropdown = Add<Dropdown>(Panel("Dropdown", sight.transform));
            info.SightsDropdown.options = new[] { "Option A", "Option B", "Option C" }.Select(o => new Dropdown.OptionData(o, null)).ToList();
            info.BuySight = SignalButton("BuySight", sight.transform, "<BuySight>", Signal.S_BuyScope).gameObject;
            s_Icons = s_Icons ?? new[] { "SightNone", "SightIron", "SightOptical" }.Concat(Scopes.Select(e => e.Name)).Select(n => new Sprite { name = n }).ToArray();
            info.DefaultBlack = s_Icons[0];
            info.DefaultIron = s_Icons[1];
            info.DefaultOptical = s_Icons[2];
            info.Silencer = Attachment(extras, "Silencer", Signal.S_BuySilencer, out info.BuySilencer);
            info.Laser = Attachment(extras, "Laser", Signal.S_BuyLaser, out info.BuyLaser);
            info.Grenade = Attachment(extras, "Grenade", Signal.S_BuyGrenade, out info.BuyGrenade);

            var buy = SignalButton("Buy", store.transform, "<Buy>", Signal.S_BuyThisItem);
            info.BuyButton = buy.gameObject;
            info.PriceValue = Label("Price", buy.transform, "");
            var equip = SignalButton("Equip", store.transform, null, Signal.S_EquipThisItem);
            info.EquipButton = equip.gameObject;
            info.EquipButtonComponent = equip;
            info.EquipTextComponent = Label("Text", equip.transform, "");
            info.BackButton = SignalButton("Back", store.transform, "<BackToItem>", Signal.S_BackToPrevItem).gameObject;
        }

        static Toggle Attachment(GameObject extras, string name, Signal buySignal, out GameObject buy)
        {
            var row = Panel(name, extras.transform);
            var toggle = Toggle("Toggle", row.transform, false);
            Label("Text", toggle.transform, "<" + name + ">");
            buy = SignalButton("Buy", row.transform, "<Buy>", buySignal).gameObject;
            return toggle;
        }

        /// <summary>
        /// The showroom's goods: an instance of each weapon and attachment prefab under Resources "Weapons" (the prefabs
        /// the levels load; default light and heavy weapon first, attachments after the weapons), then a model for each scope.
        /// </summary>
        static void BuildGoods(GameObject showroom)
        {
            var loader = showroom.AddComponent<AllGoodsLoader>();
            var prefabs = Resources.LoadAll<GameObject>("Weapons").Select(p => p.GetComponent<Weapon>()).Where(w => w != null && IsGood(w.GoogleIAPKey))
                .GroupBy(w => w.GoogleIAPKey).Select(g => g.First()).OrderBy(w => w.GoogleIAPKey.ToString().StartsWith("attachment_")).ThenBy(w => w.GoogleIAPKey);
            foreach (var prefab in prefabs)
            {
                var weapon = UnityEngine.Object.Instantiate(prefab);
                weapon.name = prefab.name;
                weapon.transform.SetParent(showroom.transform, false);
                loader.Goods.Add(new AllGoodsLoader.ShopItem { SKU = prefab.GoogleIAPKey.ToString(), Root3D = weapon.gameObject, weapon = weapon, Icon2D = weapon.WeaponShopIcon });
            }
            for (int i = 0; i < Scopes.Length; i++)
            {
                var (sku, name, weight) = Scopes[i];
                var model = Node(name, showroom.transform);
                var scope = model.AddComponent<WeaponAttachment>();
                scope.GoogleIAPKey = sku;
                scope.WeaponName = name;
                scope.Weight = weight;
                scope.ReloadTime = 0f;
                scope.ShotSound = new AudioClip[0];
                loader.Goods.Add(new AllGoodsLoader.ShopItem { SKU = sku.ToString(), Root3D = model, weapon = scope, Icon2D = s_Icons[3 + i] });
            }
        }

        static bool IsGood(IAPid key)
        {
            string name = key.ToString();
            return key == IAPid.defaultLightWeapon || key == IAPid.defaultHeavyWeapon || name.StartsWith("weapon_", StringComparison.Ordinal) || name.StartsWith("attachment_", StringComparison.Ordinal);
        }

        internal static readonly string[] Texts =
        {
            "<OfflineMode>", "Offline: the store cannot be reached.", "<AlreadyHave>", "Owned", "<Buy>", "Buy",
            "<Equip>", "Equip", "<Armed>", "Armed", "<Prev>", "Previous", "<Next>", "Next", "<BackToItem>", "Back to the weapon",
            "<BuySight>", "Buy a sight", "<Silencer>", "Silencer", "<Laser>", "Laser pointer", "<Grenade>", "Grenade launcher",
            "<None>", "None", "<Optical>", "Optical", "<IronShight>", "Iron sight",
            "<Caliber>", "Caliber", "<Accuracy>", "Accuracy", "<Distance>", "Range", "<FireRate>", "Rate of fire",
            "<ReloadTime>", "Reload time", "<Ammunition>", "Ammunition", "<Loudnes>", "Loudness", "<Weight>", "Weight",
            "<Light>", "Light weapon", "<Heavy>", "Heavy weapon",
            "<Attachment>", "Attachment", "<AssaultRifle>", "Assault rifle", "<Shotgun>", "Shotgun", "<Mashinegun>", "Machine gun",
            "<SMG>", "Submachine gun", "<Pistol>", "Pistol", "<SniperRifle>", "Sniper rifle", "<Melee>", "Melee", "<Projectile>", "Projectile",
        };
    }
}
