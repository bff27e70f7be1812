/*
 * Drives the shop's item detail panel. LoadInfo takes a SKU, shows the matching 3D model from
 * AllGoodsLoader, loads the weapon's stats, fills the sight dropdown and attachment toggles from
 * saved player data, and sets the stat texts and slider targets. Update then animates the eight
 * stat sliders from their previous positions toward the new targets for about a second after each
 * load. Dispatcher signals and UI events (next, previous, buy, equip, jump to an attachment or
 * scope page and back) all end in another LoadInfo call. Reload repeats it for currentSKU, so
 * changes to saved data or purchases show at once.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class ShopGoodsInfo : MonoBehaviour
{
    #region variable

    #region debug info header
    const string LogPrefix = "ShopInfo ";
    #endregion

    #region some const
    /// <summary>
    /// These set the floor and steepness of the accuracy score in LoadInfo: a spread of zero maps
    /// to 100, and larger spreads approach MinValue.
    /// </summary>
    const float MinValue = 10;
    const float Scale = 0.2f;
    #endregion

    #region Common

    // weapon data cache
    private Weapon CurrentItem;
    /// <summary>
    /// SKU of the item on display; Reload, the purchase and equip handlers, and the attachment
    /// setters all act on it.
    /// </summary>
    private string currentSKU;
    private float AccuracyPercentage;

    [Header("Title")]
    public Text Title;
    public GameObject AlreadyHave;

    [Header("Class & Slot")]
    public GameObject ClassSlot;
    public Text Class;
    public Text Slot;

    [Header("Extra")]
    public Dropdown SightsDropdown;
    private int SightCache;
    public GameObject BuySight;
    public Sprite DefaultBlack;
    public Sprite DefaultIron;
    public Sprite DefaultOptical;
    /// <summary>
    /// Three parallel lists rebuilt by LoadScopes; index i of each describes dropdown option i, so
    /// SightsValues[dropdown value] is the SightType to save.
    /// </summary>
    private List<int> SightsValues = new List<int>();
    private List<string> SightsName = new List<string>();
    private List<Sprite> SightsSprites = new List<Sprite>();
    public Toggle Silencer;
    public GameObject BuySilencer;
    public Toggle Laser;
    public GameObject BuyLaser;
    public Toggle Grenade;
    public GameObject BuyGrenade;
    #endregion

    #region data bar

    [Header("Caliber")]
    public Text Caliber;
    public Slider CaliberSlider;
    /// <summary>
    /// Each stat keeps a target value and the slider position it starts from; Update lerps between
    /// the pair.
    /// </summary>
    private float CaliberSlidervalue;
    private float CaliberSlidervalue_old;

    [Header("Accuracy")]
    public Text Accuracy;
    public Slider AccuracySlider;
    private float AccuracySlidervalue;
    private float AccuracySlidervalue_old;

    [Header("Distance")]
    public Text Distance;
    public Slider DistanceSlider;
    private float DistanceSlidervalue;
    private float DistanceSlidervalue_old;

    [Header("FireRate")]
    public Text FireRate;
    public Slider FireRateSlider;
    private float FireRateSlidervalue;
    private float FireRateSlidervalue_old;

    [Header("ReloadTime")]
    public Text ReloadTime;
    public Slider ReloadTimeSlider;
    private float ReloadTimeSlidervalue;
    private float ReloadTimeSlidervalue_old;

    [Header("Ammunition")]
    public Text Ammunition;
    public Slider AmmunitionSlider;
    private float AmmunitionSlidervalue;
    private float AmmunitionSlidervalue_old;

    [Header("Loudnes")]
    public Text Loudnes;
    public Slider LoudnesSlider;
    private float LoudnesSlidervalue;
    private float LoudnesSlidervalue_old;

    [Header("Weight")]
    public Text Weight;
    public Slider WeightSlider;
    private float WeightSlidervalue;
    private float WeightSlidervalue_old;

    #endregion

    #region Action area
    private bool isPurchased;

    [Header("Equip")]
    public GameObject EquipButton;
    public Button EquipButtonComponent;
    public Text EquipTextComponent;

    [Header("Buy")]
    public GameObject BuyButton;
    public Text PriceValue;

    [Header("Fast Back Button")]
    public GameObject BackButton;
    /// <summary>
    /// The item shown before jumping to an attachment or scope page; BackToLastItem returns to it.
    /// </summary>
    private Weapon LastItem;
    #endregion

    #endregion

    // Use this for initialization
    IEnumerator Start()
    {
        // Next and Prev are hooked once here, while the buy, equip and navigation signals are
        // hooked in OnEnable.
        Singleton<Dispather>.GetInstance().Signal.AddListener(Signal.S_Next, Next);
        Singleton<Dispather>.GetInstance().Signal.AddListener(Signal.S_Prev, Prev);
        //init data bar
        Caliber.text = string.Empty;
        CaliberSlider.value = 0f;
        Accuracy.text = string.Empty;
        AccuracySlider.value = 0f;
        Distance.text = string.Empty;
        DistanceSlider.value = 0f;
        FireRate.text = string.Empty;
        FireRateSlider.value = 0f;
        ReloadTime.text = string.Empty;
        ReloadTimeSlider.value = 0f;
        Ammunition.text = string.Empty;
        AmmunitionSlider.value = 0f;
        Loudnes.text = string.Empty;
        LoudnesSlider.value = 0f;
        Weight.text = string.Empty;
        WeightSlider.value = 0f;
        // After any purchase the current page reloads, so ownership marks, buy buttons and toggle
        // states refresh.
        Singleton<Dispather>.GetInstance().Shop.Purchased += Reload;
        // add events to elements
        SightsDropdown.onValueChanged.AddListener(EquipScope);
        // The toggle handlers ignore the passed bool and read isOn from the toggle itself.
        Silencer.onValueChanged.AddListener((bool a) => { EquipSilencer(); });
        Laser.onValueChanged.AddListener((bool a) => { EquipLaser(); });
        Grenade.onValueChanged.AddListener((bool a) => { EquipGrenade(); });
        // The first page, the equipped heavy weapon, loads one frame after this setup.
        yield return null;
        LoadInfo(PlayerBinaryDataManager.WeaponsData.HeavyWeapon.ToString());
    }

    void OnEnable()
    {
        // These signals are hooked every time the panel is enabled.
        Singleton<Dispather>.GetInstance().Signal.AddListener(Signal.S_BuyThisItem, PurchaseThis);
        Singleton<Dispather>.GetInstance().Signal.AddListener(Signal.S_BuySilencer, GoToSilencer);
        Singleton<Dispather>.GetInstance().Signal.AddListener(Signal.S_BuyLaser, GoToLaser);
        Singleton<Dispather>.GetInstance().Signal.AddListener(Signal.S_BuyGrenade, GoToGrenade);
        Singleton<Dispather>.GetInstance().Signal.AddListener(Signal.S_BuyScope, GoToSight);
        Singleton<Dispather>.GetInstance().Signal.AddListener(Signal.S_EquipThisItem, EquipThis);
        Singleton<Dispather>.GetInstance().Signal.AddListener(Signal.S_BackToPrevItem, BackToLastItem);
    }

    public void Reload()
    {
        LoadInfo(currentSKU);
    }

    /// <summary>
    /// Rebuilds the whole panel for SKU. The weapon's CSV data, extras, derived parameters and slot
    /// are loaded before the sight list, toggles and stats read them. The Back button is hidden
    /// first, so the GoTo methods can show it afterward.
    /// </summary>
    public void LoadInfo(string SKU)
    {
        currentSKU = SKU;
        BackButton.SetActive(false);
        #region Show weapon model
        AllGoodsLoader goodsloader = FindObjectOfType<AllGoodsLoader>();
        // Goods is scanned after Refresh; the matching item's 3D root is shown and every other
        // root is hidden.
        goodsloader.Refresh(SKU);
        foreach (AllGoodsLoader.ShopItem item in goodsloader.Goods)
        {
            if (item.SKU == SKU)
            {
                CurrentItem = item.weapon;
                item.Root3D.SetActive(true);
            }
            else
            {
                item.Root3D.SetActive(false);
            }
        }
        if (CurrentItem == null)
        {
            return;
        }
        #endregion

        #region Load Data from CSV
        CurrentItem.LoadCSVData();
        CurrentItem.LoadExtra();
        CurrentItem.CalculateWeaponParameters();

        CurrentItem.SetSlot();
        #endregion

        #region Scopes
        // LoadScopes returns the weapon's total sight count, not the number of listed options;
        // with one sight or none, the dropdown stays locked on its first option.
        if (LoadScopes() <= 1)
        {
            SightsDropdown.interactable = false;
            SightsDropdown.value = 0;
            // A stored value below -1 is no SightType, so EquipScope saves the value of option 0;
            // with no options listed it returns without saving.
            if (PlayerBinaryDataManager.WeaponsData.GetSight(SKU) < -1)
            {
                EquipScope();
            }
        }
        else
        {
            SightsDropdown.interactable = true;

            // A stored value from -1 (optical) up is a SightType. The option is found by its value,
            // since built-in sights are listed under localized labels.
            if (PlayerBinaryDataManager.WeaponsData.GetSight(SKU) >= (int)Weapon.SightType.optical)
            {
                // Assigning the dropdown value raises onValueChanged when it changes, which
                // reaches EquipScope; there the saved value already matches, so nothing is
                // written.
                SightsDropdown.value = SightsValues.IndexOf(PlayerBinaryDataManager.WeaponsData.GetSight(SKU));
            }
            else
            {
                SightsDropdown.value = 0;
                if (PlayerBinaryDataManager.WeaponsData.GetSight(SKU) < -1)
                {
                    EquipScope();
                }
            }
        }
        // Each attachment row is shown only when the weapon lists an attachment of that type.
        Silencer.gameObject.transform.parent.gameObject.SetActive(CurrentItem.Attachments.Find(query =>
            query.Type == Weapon.AttachmentType.Silencer) != null);
        Laser.gameObject.transform.parent.gameObject.SetActive(CurrentItem.Attachments.Find(query =>
            query.Type == Weapon.AttachmentType.Laser) != null);
        Grenade.gameObject.transform.parent.gameObject.SetActive(CurrentItem.Attachments.Find(query =>
            query.Type == Weapon.AttachmentType.GrenadeLauncher) != null);
        // Assigning isOn raises onValueChanged when the value changes, so these lines can run the
        // Equip handlers, which find the saved value already equal and call Reload.
        Silencer.isOn = PlayerBinaryDataManager.WeaponsData.GetSilencer(SKU);
        Laser.isOn = PlayerBinaryDataManager.WeaponsData.GetLaser(SKU);
        Grenade.isOn = PlayerBinaryDataManager.WeaponsData.GetGrenadeLaucher(SKU);
        // A toggle is usable only once its attachment product is owned; otherwise the matching Buy
        // button is shown.
        Silencer.interactable = Singleton<Dispather>.GetInstance().Shop.CheckIAP(IAPid.attachment_silencer.ToString());
        Laser.interactable = Singleton<Dispather>.GetInstance().Shop.CheckIAP(IAPid.attachment_laser_pointer.ToString());
        Grenade.interactable = Singleton<Dispather>.GetInstance().Shop.CheckIAP(IAPid.attachment_grenade_launcher.ToString());
        BuySilencer.SetActive(!Silencer.interactable);
        BuyLaser.SetActive(!Laser.interactable);
        BuyGrenade.SetActive(!Grenade.interactable);
        #endregion

        #region Set data bar data
        // Caliber
        Caliber.transform.parent.parent.gameObject.SetActive(CurrentItem.Caliber > Mathf.Epsilon);
        Caliber.text = CurrentItem.Caliber.ToString("N");
        CaliberSlidervalue_old = CaliberSlider.value;
        CaliberSlidervalue = (float)CurrentItem.Caliber;

        // Accuracy
        Accuracy.transform.parent.parent.gameObject.SetActive(CurrentItem.Spread > Mathf.Epsilon);
        // value = 1 / (Spread × 0.2 + 1) × 90 + 10; for Spread 5 this is 1 / 2 × 90 + 10 = 55, and
        // Spread 0 would give 100.
        AccuracyPercentage = 1f / ((float)CurrentItem.Spread * Scale + 1f) * (100f - MinValue) + MinValue;
        Accuracy.text = ((int)AccuracyPercentage).ToString();
        AccuracySlidervalue_old = AccuracySlider.value;
        AccuracySlidervalue = AccuracyPercentage;

        // Distance
        Distance.transform.parent.parent.gameObject.SetActive(CurrentItem.MaxRange > Mathf.Epsilon);
        Distance.text = CurrentItem.MaxRange + "m";
        DistanceSlidervalue_old = DistanceSlider.value;
        DistanceSlidervalue = (float)CurrentItem.MaxRange;

        // FireRate
        FireRate.transform.parent.parent.gameObject.SetActive(CurrentItem.FireRate > Mathf.Epsilon);
        FireRate.text = CurrentItem.FireRate.ToString();
        FireRateSlidervalue_old = FireRateSlider.value;
        FireRateSlidervalue = (float)CurrentItem.FireRate;

        // ReloadTime
        ReloadTime.transform.parent.parent.gameObject.SetActive(CurrentItem.ReloadTime > Mathf.Epsilon);
        ReloadTime.text = CurrentItem.ReloadTime.ToString("N");
        ReloadTimeSlidervalue_old = ReloadTimeSlider.value;
        ReloadTimeSlidervalue = (float)CurrentItem.ReloadTime;

        // Ammo
        Ammunition.transform.parent.parent.gameObject.SetActive((int)CurrentItem.ClipSize > Mathf.Epsilon);
        // Shows clip size over total rounds, ClipSize × MaxClips: 30 and 4 give "30/120", while a
        // product of 0 shows "30/∞" and sends that slider toward 0.
        Ammunition.text = CurrentItem.ClipSize + "/" + ((int)CurrentItem.ClipSize * (int)CurrentItem.MaxClips < Mathf.Epsilon ? "∞" : ((int)CurrentItem.ClipSize * (int)CurrentItem.MaxClips).ToString());
        AmmunitionSlidervalue_old = AmmunitionSlider.value;
        AmmunitionSlidervalue = ((int)CurrentItem.ClipSize * (int)CurrentItem.MaxClips);

        // Loudnes
        Loudnes.transform.parent.parent.gameObject.SetActive(CurrentItem.Slot != Weapon._Slot.None);
        Loudnes.text = CurrentItem.Loudness.ToString("N");
        LoudnesSlidervalue_old = LoudnesSlider.value;
        LoudnesSlidervalue = (float)CurrentItem.Loudness;

        // Weight
        Weight.transform.parent.parent.gameObject.SetActive(CurrentItem.Weight > Mathf.Epsilon);
        Weight.text = CurrentItem.Weight.ToString("N");
        WeightSlidervalue_old = WeightSlider.value;
        WeightSlidervalue = (float)CurrentItem.Weight;
        #endregion

        #region Init Action Area
        // The two default weapons count as owned without a purchase check.
        isPurchased = SKU == IAPid.defaultLightWeapon.ToString() || SKU == IAPid.defaultHeavyWeapon.ToString() || Singleton<Dispather>.GetInstance().Shop.CheckIAP(SKU);
        Title.text = CurrentItem.WeaponName;
        AlreadyHave.SetActive(isPurchased);
        ClassSlot.SetActive(CurrentItem.WeaponClass != Weapon.WeaponClassType.Attachment);
        Class.text = Singleton<LocalizationManager>.GetInstance().Localize("<" + CurrentItem.WeaponClass.ToString() + ">");
        // Slot names are cut to their first five characters for the localization key, so
        // LightWeapon looks up "<Light>" and HeavyWeapon "<Heavy>".
        Slot.text = CurrentItem.Slot == Weapon._Slot.None ? string.Empty : Singleton<LocalizationManager>.GetInstance().Localize("<" + CurrentItem.Slot.ToString().Substring(0, 5) + ">");
        BuyButton.SetActive(!isPurchased);
        // Default weapons get no price lookup, so PriceValue keeps its previous text while
        // BuyButton is hidden.
        if (SKU != IAPid.defaultHeavyWeapon.ToString() && SKU != IAPid.defaultLightWeapon.ToString())
        {
            PriceValue.text = Singleton<Dispather>.GetInstance().Shop.GetItemPrice(SKU);
        }
        // Items whose SKU contains "scope" or "attachment" get no Equip button. A weapon already
        // in either slot gets a locked button labelled with the "<Armed>" key.
        EquipButton.SetActive(isPurchased && !SKU.Contains("scope") && !SKU.Contains("attachment"));
        EquipButtonComponent.interactable = PlayerBinaryDataManager.WeaponsData.LightWeapon != SKU && PlayerBinaryDataManager.WeaponsData.HeavyWeapon != SKU;
        EquipTextComponent.text = EquipButtonComponent.interactable ? Singleton<LocalizationManager>.GetInstance().Localize("<Equip>") : Singleton<LocalizationManager>.GetInstance().Localize("<Armed>");
        #endregion

        // Resetting the timer to 0 makes Update animate all sliders toward the new targets.
        timer = 0;
    }

    /// <summary>
    /// Rebuilds the sight lists and dropdown options from CurrentItem.Sights. The built-in types
    /// none, optical and iron are always listed, with their default sprites. Any other type is
    /// listed only when the product "scope_" plus its type is owned, and takes its sprite from that
    /// shop item's 2D icon, or DefaultBlack when no shop item exists.
    /// </summary>
    private int LoadScopes()
    {
        SightsName.Clear();
        SightsValues.Clear();
        SightsSprites.Clear();
        BuySight.SetActive(false);
        SightsDropdown.gameObject.SetActive(CurrentItem.Sights.Count > 0);
        // LoadInfo sets interactable again from the returned count.
        SightsDropdown.interactable = CurrentItem.Sights.Count > 1;
        if (CurrentItem.Sights.Count == 0)
        {
            return 0;
        }
        else
        {
            foreach (Weapon.Sight sight in CurrentItem.Sights)
            {
                if (sight.Type == Weapon.SightType.none)
                {
                    SightsName.Add(Singleton<LocalizationManager>.GetInstance().Localize("<None>"));
                    SightsValues.Add((int)sight.Type);
                    SightsSprites.Add(DefaultBlack);
                    continue;
                }
                if (sight.Type == Weapon.SightType.optical)
                {
                    SightsName.Add(Singleton<LocalizationManager>.GetInstance().Localize("<Optical>"));
                    SightsValues.Add((int)sight.Type);
                    SightsSprites.Add(DefaultOptical);
                    continue;
                }
                if (sight.Type == Weapon.SightType.iron)
                {
                    SightsName.Add(Singleton<LocalizationManager>.GetInstance().Localize("<IronShight>"));
                    SightsValues.Add((int)sight.Type);
                    SightsSprites.Add(DefaultIron);
                    continue;
                }
                // сравниваем покупку сайта с его типом, потому что одинаковых типов у разных сайтов быть не может
                if (Singleton<Dispather>.GetInstance().Shop.CheckIAP("scope_" + sight.Type.ToString()))
                {
                    SightsName.Add(sight.Type.ToString());
                    SightsValues.Add((int)sight.Type);
                    AllGoodsLoader.ShopItem shopItem = FindObjectOfType<AllGoodsLoader>().Goods.Find(query => query.SKU == "scope_" + sight.Type.ToString());
                    if (shopItem == null)
                    {
                        SightsSprites.Add(DefaultBlack);
                    }
                    else
                    {
                        if (shopItem.Icon2D is Sprite)
                        {
                            SightsSprites.Add(shopItem.Icon2D as Sprite);
                        }
                    }
                }
            }
        }
        // The Buy sight button appears when some sights were left out because they are not owned.
        BuySight.SetActive(CurrentItem.Sights.Count != SightsName.Count);

        List<Dropdown.OptionData> sightsOption = new List<Dropdown.OptionData>();
        for (int i = 0; i < SightsValues.Count; i++)
        {
            sightsOption.Add(new Dropdown.OptionData(SightsName[i], SightsSprites[i]));
        }
        SightsDropdown.options = sightsOption;
        return CurrentItem.Sights.Count;
    }

    public void PurchaseThis()
    {
        // The page refreshes later through the Purchased event hooked in Start.
        Singleton<Dispather>.GetInstance().Shop.Purchase(currentSKU);
    }

    public void GoToSilencer()
    {
        // LastItem must be saved before LoadInfo replaces CurrentItem.
        LastItem = CurrentItem;
        LoadInfo(IAPid.attachment_silencer.ToString());
        // The Back button is shown after LoadInfo, because LoadInfo hides it.
        BackButton.SetActive(true);
    }

    public void GoToLaser()
    {
        LastItem = CurrentItem;
        LoadInfo(IAPid.attachment_laser_pointer.ToString());
        BackButton.SetActive(true);
    }

    public void GoToGrenade()
    {
        LastItem = CurrentItem;
        LoadInfo(IAPid.attachment_grenade_launcher.ToString());
        BackButton.SetActive(true);
    }

    /// <summary>
    /// Opens the first sight of this weapon whose scope product is not bought. Built-in sights are
    /// not products and are passed over. Does nothing when every sight is owned.
    /// </summary>
    public void GoToSight()
    {
        foreach (Weapon.Sight sight in CurrentItem.Sights)
        {
            if (sight.Type != Weapon.SightType.none && sight.Type != Weapon.SightType.optical && sight.Type != Weapon.SightType.iron
                && !Singleton<Dispather>.GetInstance().Shop.CheckIAP("scope_" + sight.Type.ToString()))
            {
                LastItem = CurrentItem;
                LoadInfo("scope_" + sight.Type.ToString());
                BackButton.SetActive(true);
                return;
            }
        }
    }

    public void BackToLastItem()
    {
        if (LastItem != null)
        {
            // The saved item is reloaded with its GoogleIAPKey as the SKU; LastItem stays set, so
            // Back works again.
            LoadInfo(LastItem.GoogleIAPKey.ToString());
        }
    }

    /// <summary>
    /// Writes currentSKU into the light or heavy slot, chosen by the item's slot; an item with no
    /// slot is only logged. Reload then relabels the Equip button as armed.
    /// </summary>
    public void EquipThis()
    {
        Singleton<Dispather>.GetInstance().Logger.WriteLog(new object[] { LogPrefix, CurrentItem.Slot });
        if (CurrentItem.Slot == Weapon._Slot.LightWeapon)
        {
            Singleton<Dispather>.GetInstance().Logger.WriteLog(new object[] { LogPrefix, "Set ", currentSKU, " as light weapon" });
            PlayerBinaryDataManager.WeaponsData.LightWeapon = currentSKU;
        }
        if (CurrentItem.Slot == Weapon._Slot.HeavyWeapon)
        {
            Singleton<Dispather>.GetInstance().Logger.WriteLog(new object[] { LogPrefix, "Set ", currentSKU, " as heavy weapon" });
            PlayerBinaryDataManager.WeaponsData.HeavyWeapon = currentSKU;
        }
        Reload();
    }

    /// <summary>
    /// Saves the selected option's SightType for currentSKU and reloads, but only when it differs
    /// from the saved one, so a dropdown event raised inside LoadInfo ends without another reload.
    /// The value argument is ignored; the selection is read from the dropdown.
    /// </summary>
    private void EquipScope(int value = 0)
    {
        // Returns when the selected option's label contains "Option".
        if (SightsDropdown.value < SightsValues.Count && SightsDropdown.options[SightsDropdown.value].text.Contains("Option"))
        {
            return;
        }
        if (SightsDropdown.value >= SightsValues.Count)
        {
            return;
        }
        Weapon.SightType sightType = (Weapon.SightType)SightsValues[SightsDropdown.value];
        if (PlayerBinaryDataManager.WeaponsData.GetSight(currentSKU) != (int)sightType)
        {
            PlayerBinaryDataManager.WeaponsData.SetSight(currentSKU, (int)sightType);
            Reload();
        }
    }

    /// <summary>
    /// Saves the toggle state for currentSKU when it differs, then reloads; laser and grenade
    /// launcher follow the same pattern. Nothing happens while the toggle object itself is
    /// inactive.
    /// </summary>
    private void EquipSilencer()
    {
        if (!this.Silencer.gameObject.activeSelf)
        {
            return;
        }
        if (PlayerBinaryDataManager.WeaponsData.GetSilencer(currentSKU) != this.Silencer.isOn)
        {
            PlayerBinaryDataManager.WeaponsData.SetSilencer(currentSKU, this.Silencer.isOn);
        }
        Reload();
    }

    private void EquipLaser()
    {
        if (!this.Laser.gameObject.activeSelf)
        {
            return;
        }
        if (PlayerBinaryDataManager.WeaponsData.GetLaser(currentSKU) != this.Laser.isOn)
        {
            PlayerBinaryDataManager.WeaponsData.SetLaser(currentSKU, this.Laser.isOn);
        }
        Reload();
    }

    private void EquipGrenade()
    {
        if (!this.Grenade.gameObject.activeSelf)
        {
            return;
        }
        if (PlayerBinaryDataManager.WeaponsData.GetGrenadeLaucher(currentSKU) != this.Grenade.isOn)
        {
            PlayerBinaryDataManager.WeaponsData.SetGrenadeLaucher(currentSKU, this.Grenade.isOn);
        }
        Reload();
    }


    /// <summary>
    /// Stays at -1 until the first LoadInfo, so no animation runs before an item is loaded.
    /// </summary>
    float timer = -1;
    void Update()
    {
        // Runs while timer is between 0 and 0.99. Each frame adds deltaTime and sets every slider
        // to Lerp(old, target, timer), so the animation lasts about one second; Lerp clamps timer
        // at 1.
        if (timer < 0 || timer > .99f)
        {
            return;
        }
        timer += Time.deltaTime;
        CaliberSlider.value = Mathf.Lerp(CaliberSlidervalue_old, CaliberSlidervalue, timer);
        AccuracySlider.value = Mathf.Lerp(AccuracySlidervalue_old, AccuracySlidervalue, timer);
        DistanceSlider.value = Mathf.Lerp(DistanceSlidervalue_old, DistanceSlidervalue, timer);
        FireRateSlider.value = Mathf.Lerp(FireRateSlidervalue_old, FireRateSlidervalue, timer);
        ReloadTimeSlider.value = Mathf.Lerp(ReloadTimeSlidervalue_old, ReloadTimeSlidervalue, timer);
        AmmunitionSlider.value = Mathf.Lerp(AmmunitionSlidervalue_old, AmmunitionSlidervalue, timer);
        LoudnesSlider.value = Mathf.Lerp(LoudnesSlidervalue_old, LoudnesSlidervalue, timer);
        WeightSlider.value = Mathf.Lerp(WeightSlidervalue_old, WeightSlidervalue, timer);
    }

    /// <summary>
    /// Steps back through Goods, wrapping from the first item to the last: with 3 goods and the
    /// current SKU at index 0, id - 1 is -1, so index 2 loads. An unmatched SKU leaves id at -1,
    /// which also wraps to the last item.
    /// </summary>
    public void Prev()
    {
        AllGoodsLoader.ShopItem[] goods = FindObjectOfType<AllGoodsLoader>().Goods.ToArray();
        int id = -1;
        for (int i = 0; i < goods.Length; i++)
        {
            if (goods[i].SKU == currentSKU)
            {
                id = i;
                break;
            }
        }
        if (id - 1 < 0)
        {
            id = goods.Length - 1;
        }
        else
        {
            id--;
        }
        LoadInfo(goods[id].SKU);
    }

    /// <summary>
    /// Steps forward, wrapping from the last item to index 0; an unmatched SKU leaves id at -1, so
    /// id + 1 loads index 0.
    /// </summary>
    public void Next()
    {
        AllGoodsLoader.ShopItem[] goods = FindObjectOfType<AllGoodsLoader>().Goods.ToArray();
        int id = -1;
        for (int i = 0; i < goods.Length; i++)
        {
            if (goods[i].SKU == currentSKU)
            {
                id = i;
                break;
            }
        }
        if (id + 1 > goods.Length - 1)
        {
            id = 0;
        }
        else
        {
            id++;
        }
        LoadInfo(goods[id].SKU);
    }
}
