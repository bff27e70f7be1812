/*
 * Drives the shop screen through the host's Run commands ("click", "toggle", "dropdown") and reads
 * the results back from scene objects found by path, from the IShop behind Dispather and from the
 * player's saved weapon data. The static helpers re-query the scene on every access, so they
 * always reflect the last command. Most tests enter with EnterShop and then browse to an item with
 * Next/Prev or Open. Purchases succeed only through UnityPurchasing.CompleteTestPurchase, while
 * the Buy button's own request comes back declined. Most tests also check that nothing was written
 * to Errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using Sent = UnityEngine.Analytics.Analytics;

/// <summary>
/// The shop's jobs (browsing, buying, equipping, attachments and sights) on UnityShop and the Unity IAP stand-in,
/// played from the host's start.
/// </summary>
public class ShopTests : GameTest
{
    /// <summary>
    /// Prefix for every path passed to Text and StoreShown; those paths are relative to StoreUI.
    /// </summary>
    const string Store = "Canvas/StoreUI/";
    static ShopGoodsInfo Info { get { return Find("Canvas/StoreUI").GetComponent<ShopGoodsInfo>(); } }
    static List<AllGoodsLoader.ShopItem> Goods { get { return Find("Weapon").GetComponent<AllGoodsLoader>().Goods; } }
    /// <summary>
    /// Reads the panel's private "currentSKU" field through Ui.Get; it changes with Next/Prev and
    /// when an attachment or scope page opens.
    /// </summary>
    static string Current { get { return Ui.Get<string>(Info, "currentSKU"); } }
    /// <summary>
    /// Single throws when no goods root is active or when several are, so every read also asserts
    /// that exactly one 3D model is shown.
    /// </summary>
    static Weapon Shown3D { get { return Goods.Single(g => g.Root3D.activeSelf).weapon; } }
    static string Text(string path) { return Find(Store + path).GetComponent<Text>().text; }
    /// <summary>
    /// activeInHierarchy, so an object under a hidden parent counts as hidden even if it is active
    /// itself.
    /// </summary>
    static bool StoreShown(string path) { return Find(Store + path).activeInHierarchy; }
    static IShop Shop { get { return Dispather.GetInstance().Shop; } }

    void EnterShop()
    {
        Boot();
        // The 3 s wait comes before any check of Shop.Loaded or of the shown item.
        Run("click Canvas/MainUI/MenuButtons/Shop");
        Wait(3f);
    }

    /// <summary>Clicks Next until the shown item passes the test; returns its SKU.</summary>
    string Open(Func<Weapon, bool> pick)
    {
        // The current item is tested before any click, and the loop stops after Goods.Count
        // clicks, one full lap. If nothing matches, the Assert below fails instead of the loop
        // running on.
        for (int i = 0; i < Goods.Count && !pick(Shown3D); i++) Run("click " + Store + "Next");
        Assert.True(pick(Shown3D));
        return Current;
    }

    /// <summary>Starts a new game from the menu and returns the key of the player's heavy weapon once the level is up.</summary>
    string HeavyInLevel()
    {
        Run("click Canvas/MainUI/MenuButtons/NewGame");
        Wait(2f);
        // Slot 1 is the one the tests compare with the saved HeavyWeapon choice.
        return UnityEngine.Object.FindObjectOfType<Agent_Human>().WeaponSlots[1].SlotWeapon.GoogleIAPKey.ToString();
    }

    /// <summary>
    /// Only keys with the "weapon_" prefix count as for sale, so "defaultHeavyWeapon" is never
    /// picked.
    /// </summary>
    static bool ForSale(Weapon w) { return w.GoogleIAPKey.ToString().StartsWith("weapon_"); }

    [Fact]
    public void M28_TheShopOpensOnlineWithTheEquippedWeaponOrOfflineWithoutNetwork()
    {
        EnterShop();
        Assert.True(Shop.Loaded);
        // Online, the offline panel, the loader overlay and the main menu must all be hidden.
        Assert.False(StoreShown("OfflineMode") || Find("PlayServices/Loader/Overlay").activeSelf || Find("Canvas/MainUI").activeSelf);
        Assert.True(Find("Canvas/ShopBackground").activeSelf && Find("Weapon").activeSelf);
        Assert.Equal("defaultHeavyWeapon", Current);
        Assert.Equal(Shown3D.WeaponName, Text("Title"));
        Assert.True(StoreShown("AlreadyHave") && !StoreShown("Buy"));
        Assert.Equal("Armed", Text("Equip/Text"));
        Assert.Contains(Sent.Sent, e => e.Key == "Shop");
        Assert.Empty(Errors);

        // Second case: rebooting and setting Reachability to NotReachable before the click makes
        // the shop open offline, still on the equipped default.
        Boot();
        StandIn.Reachability = NetworkReachability.NotReachable;
        Run("click Canvas/MainUI/MenuButtons/Shop");
        Wait(3f);
        Assert.True(StoreShown("OfflineMode"));
        Assert.False(Shop.Loaded);
        Assert.Equal("defaultHeavyWeapon", Current);
    }

    [Fact]
    public void M29_NextAndPrevBrowseTheGoodsWithAnimatedBarsAndPrices()
    {
        EnterShop();
        var range = Find(Store + "Stats/Distance/Bar").GetComponent<Slider>();
        // The bar's value is captured before Next so the animation can be checked halfway.
        float from = range.value;
        Run("click " + Store + "Next");
        // The shop opens on Goods[1], the equipped item, so one Next lands on Goods[2].
        var item = Goods[2];
        Assert.Equal(item.SKU, Current);
        Assert.True(item.Root3D.activeSelf && !Goods[1].Root3D.activeSelf);
        Assert.Equal(item.weapon.WeaponName, Text("Title"));
        Assert.True(StoreShown("Buy") && !StoreShown("AlreadyHave") && !StoreShown("Equip"));
        Assert.Equal("$0.99", Text("Buy/Price"));
        float to = item.weapon.MaxRange;
        // Right after the click the bar lies between the old value and MaxRange without reaching
        // it. After 1 s it equals MaxRange, and the label is that value followed by "m".
        Assert.InRange(range.value, Math.Min(from, to), Math.Max(from, to));
        Assert.NotEqual(to, range.value);
        Wait(1f);
        Assert.Equal(to, range.value);
        Assert.Equal(to + "m", Text("Stats/Distance/Bar/Value"));
        Run("click " + Store + "Prev");
        Run("click " + Store + "Prev");
        Run("click " + Store + "Prev");
        // Three Prev clicks from index 2 go 1, 0, then wrap to the last item, and Next wraps from
        // the last item back to 0.
        Assert.Equal(Goods.Last().SKU, Current);
        Run("click " + Store + "Next");
        Assert.Equal(Goods[0].SKU, Current);
        Assert.Empty(Errors);
    }

    [Fact]
    public void M30_TheStoreDeclinesAPurchaseAndOnlyItsCompletedPurchaseGrantsTheItem()
    {
        EnterShop();
        string sku = Open(ForSale);
        Run("click " + Store + "Buy");
        // The Buy request is refused with reason PaymentDeclined, logged as a warning, and
        // ownership and the buttons stay unchanged.
        Assert.Contains(Log, l => l == "Warning: UnityShop purchase of " + sku + " declined: PaymentDeclined");
        Assert.False(Shop.CheckIAP(sku));
        Assert.True(StoreShown("Buy") && !StoreShown("AlreadyHave") && !StoreShown("Equip"));

        // Completing the purchase outside the button updates the already open panel: AlreadyHave
        // and Equip appear and Buy disappears.
        UnityPurchasing.CompleteTestPurchase(sku);
        Assert.Contains(Log, l => l == "UnityShop bought " + sku);
        Assert.True(Shop.CheckIAP(sku));
        Assert.True(StoreShown("AlreadyHave") && !StoreShown("Buy") && StoreShown("Equip"));
        Assert.Equal("Equip", Text("Equip/Text"));
        Assert.Empty(Errors);
    }

    [Fact]
    public void M31_AnAttachmentOrScopePageOpensAndBackReturnsToTheWeapon()
    {
        EnterShop();
        // Needs a weapon with a silencer and at least one sight not yet owned, so both extras
        // offer a buy button.
        string sku = Open(w => w.Attachments.Any(a => a.Type == Weapon.AttachmentType.Silencer) && w.Sights.Any(s => !Shop.CheckIAP("scope_" + s.Type)));
        Assert.False(StoreShown("Back"));
        // The attachment page replaces currentSKU with "attachment_silencer", and Back returns to
        // the weapon's SKU.
        Run("click " + Store + "Extras/Silencer/Buy");
        Assert.Equal("attachment_silencer", Current);
        Assert.True(StoreShown("Back") && StoreShown("Buy") && !StoreShown("ClassSlot"));
        Assert.Equal("Silencer", Text("Title"));
        Run("click " + Store + "Back");
        Assert.Equal(sku, Current);
        Assert.False(StoreShown("Back"));
        Run("click " + Store + "Extras/Sight/BuySight");
        Assert.StartsWith("scope_", Current);
        // Unlike the attachment page, the scope page keeps the weapon's name as its title.
        Assert.Equal(Shown3D.WeaponName, Text("Title"));
        Run("click " + Store + "Back");
        Assert.Equal(sku, Current);
        Assert.Empty(Errors);
    }

    [Fact]
    public void M32_OnlyAnOwnedWeaponIsEquippedAndTheLevelLoadsIt()
    {
        EnterShop();
        string sku = Open(w => ForSale(w) && w.Slot == Weapon._Slot.HeavyWeapon);
        Assert.False(StoreShown("Equip"));
        UnityPurchasing.CompleteTestPurchase(sku);
        Run("click " + Store + "Equip");
        // Equip saves the SKU as HeavyWeapon, then shows "Armed" and disables its own button.
        Assert.Equal(sku, PlayerBinaryDataManager.WeaponsData.HeavyWeapon);
        Assert.Equal("Armed", Text("Equip/Text"));
        Assert.False(Find(Store + "Equip").GetComponent<Button>().interactable);

        Run("click " + Store + "Exit");
        Assert.Equal(sku, HeavyInLevel());
        Assert.Empty(Errors);
        Assert.Contains(LogCsv(), l => l.Contains("ShopInfo Set " + sku + " as heavy weapon"));
        // After Restart the saved choice still names the SKU, yet the test expects the level to
        // arm defaultHeavyWeapon again.
        Restart();
        Assert.Equal(sku, PlayerBinaryDataManager.WeaponsData.HeavyWeapon);
        Assert.Equal("defaultHeavyWeapon", HeavyInLevel());
    }

    [Fact]
    public void M33_ASightAndTheBoughtAttachmentsAreSetPerWeapon()
    {
        EnterShop();
        string sku = Open(w => w.Attachments.Any(a => a.Type == Weapon.AttachmentType.Silencer) && w.Sights.Any(s => !Shop.CheckIAP("scope_" + s.Type)));
        var toggle = Find(Store + "Extras/Silencer/Toggle").GetComponent<Toggle>();
        Assert.False(toggle.interactable);
        // Run answers with text. A toggle that is not interactable is refused with "toggle not
        // interactable…" and neither the toggle nor the saved silencer flag changes.
        Assert.StartsWith("toggle not interactable", Run("toggle " + Store + "Extras/Silencer/Toggle on"));
        Assert.False(toggle.isOn || PlayerBinaryDataManager.WeaponsData.GetSilencer(sku));
        Assert.True(StoreShown("Extras/Silencer/Buy") && StoreShown("Extras/Sight/BuySight"));
        var dropdown = Find(Store + "Extras/Sight/Dropdown").GetComponent<Dropdown>();
        // The option count is taken before any purchase; buying one scope must add exactly one
        // entry.
        int listed = dropdown.options.Count;

        UnityPurchasing.CompleteTestPurchase("attachment_silencer");
        var scope = Shown3D.Sights.First(s => !Shop.CheckIAP("scope_" + s.Type)).Type;
        UnityPurchasing.CompleteTestPurchase("scope_" + scope);
        Assert.True(toggle.interactable && !StoreShown("Extras/Silencer/Buy"));
        Assert.Equal(listed + 1, dropdown.options.Count);
        float weight = Shown3D.Weight;
        Run("toggle " + Store + "Extras/Silencer/Toggle on");
        Assert.True(PlayerBinaryDataManager.WeaponsData.GetSilencer(sku));
        // The silencer adds 0.3 to the weight, compared to 3 decimal places.
        Assert.Equal(weight + 0.3f, Shown3D.Weight, 3);
        // The option index is looked up by text equal to the SightType's name, and GetSight then
        // stores the enum's int value.
        Run("dropdown " + Store + "Extras/Sight/Dropdown " + dropdown.options.FindIndex(o => o.text == scope.ToString()));
        Assert.Equal((int)scope, PlayerBinaryDataManager.WeaponsData.GetSight(sku));
        Assert.Empty(Errors);
    }

    [Fact]
    public void M31_M33_BuiltInSightsAreNotOfferedForSaleAndStayAsChosen()
    {
        EnterShop();
        // Picks a weapon with an iron sight and one unowned sight. It then adds a "none" sight in
        // front and an optical one at the end, and Reload rebuilds the panel from the changed
        // list.
        string sku = Open(w => w.Sights.Any(s => s.Type == Weapon.SightType.iron) && w.Sights.Any(s => !Shop.CheckIAP("scope_" + s.Type)));
        Shown3D.Sights.Insert(0, new Weapon.Sight { Type = Weapon.SightType.none });
        Shown3D.Sights.Add(new Weapon.Sight { Type = Weapon.SightType.optical });
        Info.Reload();
        // The scope buy page skips "none", iron and optical and opens scope_acog, so only that
        // sight is offered for sale. The dropdown lists the other three, acog not being owned.
        Run("click " + Store + "Extras/Sight/BuySight");
        Assert.Equal("scope_acog", Current);
        Run("click " + Store + "Back");
        var dropdown = Find(Store + "Extras/Sight/Dropdown").GetComponent<Dropdown>();
        Assert.Equal(new[] { "None", "Iron sight", "Optical" }, dropdown.options.Select(o => o.text));
        // Choosing optical and then iron shows that each choice sets the saved sight, the dropdown
        // value and the shown weapon's CurrentSight together, and that an earlier choice can be
        // undone.
        foreach (var (index, sight) in new[] { (2, Weapon.SightType.optical), (1, Weapon.SightType.iron) })
        {
            Run("dropdown " + Store + "Extras/Sight/Dropdown " + index);
            Assert.Equal(((int)sight, index, sight), (PlayerBinaryDataManager.WeaponsData.GetSight(sku), dropdown.value, Shown3D.CurrentSight.Type));
        }
        Assert.Empty(Errors);
    }

    [Fact]
    public void M34_LeavingTheShopShowsTheMenuAndReenteringActsOncePerPress()
    {
        EnterShop();
        Run("click " + Store + "Exit");
        Assert.True(Find("Canvas/MainUI").activeSelf);
        Assert.False(Find("Canvas/StoreUI").activeSelf || Find("Canvas/ShopBackground").activeSelf || Find("Weapon").activeSelf);
        // Leaving sends a "Main Menu" analytics event as the most recent one.
        Assert.Equal("Main Menu", Sent.Sent.Last().Key);
        Assert.Empty(Errors);
        Run("click Canvas/MainUI/MenuButtons/Shop");
        Wait(3f);
        Run("click " + Store + "Next");
        // Reentering starts again on the equipped item, so one Next lands on Goods[2] as on the
        // first visit.
        Assert.Equal(Goods[2].SKU, Current);
        Run("click " + Store + "Buy");
        // Exactly one "declined" line means one press triggers one purchase after reentering.
        Assert.Single(Log, l => l.Contains("declined"));
    }

    [Fact]
    public void FreeItemsAreOwnedAndAnySkuIsAnsweredBeforeAndAfterTheStoreLoads()
    {
        // The first pass runs before Init and the second after the first pass's Init, so `loaded`
        // matches Shop.Loaded on each pass.
        Boot();
        var shop = UnityShop.GetInstance();
        foreach (var loaded in new[] { false, true })
        {
            Assert.Equal(loaded, shop.Loaded);
            // Free items are owned and "scope_none", "scope_acog", a paid weapon and an unknown
            // SKU are not, whether or not the store has loaded.
            Assert.True(shop.CheckIAP("defaultHeavyWeapon") && shop.CheckIAP("defaultMedkit") && shop.CheckIAP("scope_iron") && shop.CheckIAP("scope_optical"));
            Assert.False(shop.CheckIAP("scope_none") || shop.CheckIAP("scope_acog") || shop.CheckIAP("weapon_sr_sr25") || shop.CheckIAP("no_such_item"));
            Assert.Equal("", shop.GetItemPrice("no_such_item"));
            // Buying an unknown SKU only logs "not on sale"; with one call per pass the warning
            // appears twice.
            shop.Purchase("no_such_item");
            shop.Init();
        }
        Assert.Equal("$0.99", shop.GetItemPrice("scope_acog"));
        Assert.Equal(2, Log.Count(l => l == "Warning: UnityShop no_such_item is not on sale"));
        Assert.Empty(Errors);
    }

    [Fact]
    public void EveryItemShowsAccuracyFromItsSpreadAndAmmoAsClipOverReserve()
    {
        EnterShop();
        for (int i = 0; i < Goods.Count; i++)
        {
            // Goods.Count clicks of Next visit every item once, ending where they started.
            Run("click " + Store + "Next");
            var w = Shown3D;
            int total = w.ClipSize * w.MaxClips;
            // Accuracy is (int)(90 / (Spread × 0.2 + 1) + 10), truncated. For example, Spread 5
            // gives 90 / 2 + 10 = 55, and Spread 0 gives 100.
            Assert.Equal(((int)(90f / (w.Spread * 0.2f + 1f) + 10f)).ToString(), Text("Stats/Accuracy/Bar/Value"));
            // The accuracy row is shown only when Spread is above zero.
            Assert.Equal(w.Spread > 0f, StoreShown("Stats/Accuracy"));
            // Ammo reads clip "/" ClipSize × MaxClips, with a total of 0 shown as "∞"; for example
            // 30 × 4 gives "30/120".
            Assert.Equal(w.ClipSize + "/" + (total == 0 ? "∞" : total.ToString()), Text("Stats/Ammunition/Bar/Value"));
        }
        Assert.Empty(Errors);
    }
}
