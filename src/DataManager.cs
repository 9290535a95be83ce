/*
 * Keeps the player's progress, settings, gem balance and subscription flags as PlayerPrefs keys
 * starting with "dm.", read and written on every property access with no cached copy. Tuning
 * numbers come from RSettings; their defaults are registered in Awake, before the getters need
 * them, and list-valued settings are read by index. A store action raises OnStoreProcessing(true)
 * and hands the request to the Purchaser. The Purchaser's events then turn a consumable into gems
 * and a subscription into subscriptionActive plus a delayed reward. The purchase, restore, failure
 * and restore-finished handlers all end with OnStoreProcessing(false).
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using ELBELIA;

/// <summary>
/// The game's saved state (read and written straight through PlayerPrefs), its remote tuning
/// values, and the store: purchases turn into gems and subscription state.
/// </summary>
public class DataManager : HMSingleton<DataManager>
{
    /// <summary>
    /// Colours for the UI, chosen per level; ButtonBulletsController paints its active background
    /// with buttonsColor.
    /// </summary>
    [Serializable]
    public class ColorScheme
    {
        public Color buttonsColor;
        public Color subColor;
    }

    /// <summary>
    /// The order matters: "dm.ProductGems" is read by the position of a product in this array, and
    /// SubscriptionProductId picks the first entry whose type is Subscription.
    /// </summary>
    [SerializeField]
    private Purchaser.ProductInfo[] _products = null;
    [SerializeField]
    private ColorScheme[] _colorSchemes = null;

    public static event Action<bool> OnNotificationChanged;
    public static event Action<bool> OnStoreProcessing;

    // RSettings.SetDefault throws on a second registration of a key, so defaults are registered
    // once per process, not once per DataManager.
    static bool _defaultsRegistered = false;

    static void RegisterDefaults()
    {
        if (_defaultsRegistered)
            return;
        _defaultsRegistered = true;

        RSettings.SetDefault("dm.StartGems", 40);
        RSettings.SetDefault("dm.SubscriptionDelay", 3);
        RSettings.SetDefault("dm.SubscriptionGems", 30);
        RSettings.SetDefault("dm.SkipLevelCost", 30);
        RSettings.SetDefault("dm.FailsToSkipLevel", 3);
        RSettings.SetDefault("dm.FreeGemsBaitAfter", 4);
        RSettings.SetDefault("dm.FreeGemsDelay", 5);
        RSettings.SetDefault("dm.FreeGemsCount", 20);
        RSettings.SetDefault("dm.PassLevelsReward", 10);
        RSettings.SetDefault("dm.TryGunCost", 25);
        RSettings.SetDefault("dm.RateUsAfter", 5);
        RSettings.SetDefault("dm.RateUsUrlA", "https://play.google.com/store/apps/details?id=com.example.game");
        // Weapon slots: 0 pistol, 1 ball, 2 shuriken, 3 bomb.
        RSettings.SetDefault("dm.Bullets", "0 5 3 2");
        RSettings.SetDefault("dm.BonusBullets", "10 3 2 1");
        RSettings.SetDefault("dm.BonusBulletsCost", "20 10 15 20");
        // Indexed like _products; the subscription's entry is not used.
        RSettings.SetDefault("dm.ProductGems", "100 300 1000");
    }

    static bool GetBool(string key, bool defaultValue)
    {
        // Stored as 1 or 0; any other stored integer reads as false.
        return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) == 1;
    }

    static void SetBool(string key, bool value)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
    }

    private void Awake()
    {
        RegisterDefaults();
        // Reads the stored count and writes it back plus one, so each Awake counts one run.
        runsCount++;
        if (notificationsOn)
            HMNotifications.ResetAppIconBadge();
    }

    private void Start()
    {
        // OnEnable runs before Start, so the Purchaser's events are already subscribed when it is
        // initialised with the serialized products.
        HMSingleton<Purchaser>.Instance.Initialize(_products);
    }

    private void OnEnable()
    {
        Purchaser.OnProductPurchased += OnProductPurchased;
        Purchaser.OnProductRestored += OnProductRestored;
        Purchaser.OnProductPurchaseFailed += OnProductPurchaseFailed;
        Purchaser.OnSubscriptionUpdated += OnSubscriptionUpdated;
        Purchaser.OnRestoringFinished += OnRestoringFinished;
    }

    private void OnDisable()
    {
        Purchaser.OnProductPurchased -= OnProductPurchased;
        Purchaser.OnProductRestored -= OnProductRestored;
        Purchaser.OnProductPurchaseFailed -= OnProductPurchaseFailed;
        Purchaser.OnSubscriptionUpdated -= OnSubscriptionUpdated;
        Purchaser.OnRestoringFinished -= OnRestoringFinished;
    }

    public int currentLevel {
        get { return PlayerPrefs.GetInt("dm.currentLevel", 0); }
        set { PlayerPrefs.SetInt("dm.currentLevel", value); }
    }

    public int currentScore {
        get { return PlayerPrefs.GetInt("dm.currentScore", 0); }
        set { PlayerPrefs.SetInt("dm.currentScore", value); }
    }

    public int activeLevel {
        get { return PlayerPrefs.GetInt("dm.activeLevel", 0); }
        set { PlayerPrefs.SetInt("dm.activeLevel", value); }
    }

    public int playsCount {
        get { return PlayerPrefs.GetInt("dm.playsCount", 0); }
        set { PlayerPrefs.SetInt("dm.playsCount", value); }
    }

    public int runsCount {
        get { return PlayerPrefs.GetInt("dm.runsCount", 0); }
        set { PlayerPrefs.SetInt("dm.runsCount", value); }
    }

    public int triesBeforeSkip {
        get { return PlayerPrefs.GetInt("dm.triesBeforeSkip", 0); }
        set { PlayerPrefs.SetInt("dm.triesBeforeSkip", value); }
    }

    public int gemsCount {
        // Until the first write, the balance is the remote "dm.StartGems", so a new player starts
        // with 40 under the registered defaults.
        get { return PlayerPrefs.GetInt("dm.gemsCount", RSettings.GetInt("dm.StartGems")); }
    }

    /// <summary>
    /// A spend (negative value) larger than the gems held is refused and changes nothing.
    /// </summary>
    public bool IncreaseGemsCountBy(int value, bool updateGemsLabel = false)
    {
        // With 10 gems, a value of -15 is refused, while -10 is accepted and leaves 0. A value of
        // 0 or any positive value always passes.
        if (value < 0 && -value > gemsCount)
            return false;
        PlayerPrefs.SetInt("dm.gemsCount", gemsCount + value);
        Log.Green("DataManager: gemsCount: " + gemsCount);
        // A label update needs a BtnShopController in the scene.
        if (updateGemsLabel)
            FindObjectOfType<BtnShopController>().UpdateGemsValue(gemsCount);
        return true;
    }

    public bool GemCollected(string gemId)
    {
        return GetBool("dm.gem." + gemId, false);
    }

    public void SetGemCollected(string gemId)
    {
        SetBool("dm.gem." + gemId, true);
    }

    public int Bullets(int i)
    {
        // Reads slot i of the weapon list; with the defaults, Bullets(1), the ball, gives 5.
        return RSettings.GetInt("dm.Bullets", i);
    }

    public int BonusBullets(int i)
    {
        return RSettings.GetInt("dm.BonusBullets", i);
    }

    public int BonusBulletsCost(int i)
    {
        return RSettings.GetInt("dm.BonusBulletsCost", i);
    }

    // The continue popup offers pistols only when remote settings give the pistol a bonus.
    public bool bonusPistolsAvailable {
        get { return BonusBullets(0) > 0; }
    }

    public ColorScheme activeColorScheme {
        // The stored index is not range-checked here; UpdateActiveColorScheme keeps it in range
        // with a modulo.
        get { return _colorSchemes[PlayerPrefs.GetInt("dm.colorScheme", 0)]; }
    }

    public void UpdateActiveColorScheme()
    {
        // Uses currentLevel as it is now, so set the level first. With 3 schemes, level 7 picks
        // scheme 1.
        PlayerPrefs.SetInt("dm.colorScheme", currentLevel % _colorSchemes.Length);
    }

    public bool soundOn {
        get { return GetBool("dm.soundOn", true); }
        set { SetBool("dm.soundOn", value); }
    }

    public bool musicOn {
        get { return GetBool("dm.musicOn", true); }
        set { SetBool("dm.musicOn", value); }
    }

    public bool vibroOn {
        get { return GetBool("dm.vibroOn", true); }
        set { SetBool("dm.vibroOn", value); }
    }

    public bool notificationsOn {
        get { return GetBool("dm.notificationsOn", true); }
        set {
            SetBool("dm.notificationsOn", value);
            if (OnNotificationChanged != null)
                OnNotificationChanged(value);
        }
    }

    /// <summary>
    /// True once the score reaches the remote-set level, until it is set false or rate-us is
    /// activated.
    /// </summary>
    public bool suggestRateUs {
        // All three conditions must hold. Setting it false hides the prompt for good, and a score
        // below "dm.RateUsAfter" (5 by default) keeps it hidden.
        get { return GetBool("dm.suggestRateUs", true) && !rateUsActivated && currentScore >= RSettings.GetInt("dm.RateUsAfter"); }
        set { SetBool("dm.suggestRateUs", value); }
    }

    public bool rateUsActivated {
        get { return GetBool("dm.rateUsActivated", false); }
        set { SetBool("dm.rateUsActivated", value); }
    }

    public bool subscriptionActive {
        get { return GetBool("dm.subscriptionActive", false); }
        private set { SetBool("dm.subscriptionActive", value); }
    }

    static int today {
        // Whole days counted on the local calendar, so the value changes at local midnight.
        get { return (int)(DateTime.Today.Ticks / TimeSpan.TicksPerDay); }
    }

    /// <summary>
    /// Whole days since the last collected reward, for a subscriber only; a subscriber who never
    /// collected one is owed one day.
    /// </summary>
    public int rewardedDays {
        // If the last reward day is 100 and today is 103, this gives 3. With no stored day, the
        // fallback today - 1 gives 1. A non-subscriber always gets 0.
        get { return subscriptionActive ? today - PlayerPrefs.GetInt("dm.rewardDay", today - 1) : 0; }
    }

    public void CollectReward(int days)
    {
        // With the default "dm.SubscriptionGems" of 30, collecting 3 days adds 90 gems.
        IncreaseGemsCountBy(days * RSettings.GetInt("dm.SubscriptionGems"));
        // Stamps today, so rewardedDays reads 0 until the next calendar day.
        PlayerPrefs.SetInt("dm.rewardDay", today);
    }

    // Interstitials stop for a subscriber and for anyone who has ever bought something.
    public bool popupAdsDisabled {
        get { return subscriptionActive || GetBool("dm.purchaseMade", false); }
    }

    public bool adFullscreenVisible {
        get { return HMSingleton<AdsManager>.Instance.adFullscreenVisible; }
    }

    // The shop popup lists these products by index.
    public Purchaser.ProductInfo[] products {
        get { return _products; }
    }

    public string SubscriptionProductId {
        get { return Array.Find(_products, p => p.productType == ProductType.Subscription).productId; }
    }

    void StoreProcessing(bool value)
    {
        if (OnStoreProcessing != null)
            OnStoreProcessing(value);
    }

    /// <summary>
    /// The loading screen shows until the Purchaser answers through its events.
    /// </summary>
    public void BuyProduct(string productId)
    {
        StoreProcessing(true);
        // A false return clears the processing flag here instead of waiting for a Purchaser event.
        if (!HMSingleton<Purchaser>.Instance.BuyProduct(productId))
            StoreProcessing(false);
    }

    public void RestoreProducts()
    {
        StoreProcessing(true);
        if (!HMSingleton<Purchaser>.Instance.RestorePurchases())
            StoreProcessing(false);
    }

    void ActivateSubscription()
    {
        // Kept in PlayerPrefs, so the flag survives restarts until OnSubscriptionUpdated reports
        // no subscription.
        subscriptionActive = true;
        // The subscriber's daily reward falls due once the subscription is confirmed. It waits
        // until a subscription popup closing on the purchase is gone: a popup opened over it
        // would hide it before it hears of the purchase.
        Invoke("ProcessReward", 0.5f);
    }

    void ProcessReward()
    {
        GameController.Instance.ProcessRewardGems();
    }

    void OnProductPurchased(Product product)
    {
        string productId = product.definition.id;
        Log.Green("DataManager: purchased " + productId);
        // Set before the product type is checked, so a subscription purchase also turns on
        // popupAdsDisabled.
        SetBool("dm.purchaseMade", true);
        Purchaser purchaser = HMSingleton<Purchaser>.Instance;
        HMSingleton<AdsManager>.Instance.TrackPurchase(productId, purchaser.ProductCostValue(productId), purchaser.ProductCurrency(productId));
        if (product.definition.type == ProductType.Consumable)
            IncreaseGemsCountBy(RSettings.GetInt("dm.ProductGems", Array.FindIndex(_products, p => p.productId == productId)), true);
        else if (product.definition.type == ProductType.Subscription)
            ActivateSubscription();
        StoreProcessing(false);
    }

    void OnProductRestored(Product product)
    {
        Log.Green("DataManager: restored " + product.definition.id);
        // A restore re-activates only a subscription and schedules its reward. Consumables give
        // nothing on restore.
        if (product.definition.type == ProductType.Subscription)
            ActivateSubscription();
        StoreProcessing(false);
    }

    void OnProductPurchaseFailed(Product product)
    {
        Log.Green("DataManager: purchase failed " + product.definition.id);
        StoreProcessing(false);
    }

    void OnRestoringFinished()
    {
        StoreProcessing(false);
    }

    void OnSubscriptionUpdated(SubscriptionInfo info)
    {
        // A null info clears the subscription without any reward; a non-null one re-activates it
        // and schedules ProcessReward again.
        if (info != null)
            ActivateSubscription();
        else
            subscriptionActive = false;
    }

    public void ShowLeaderboardView()
    {
        if (Social.localUser.authenticated) {
            Social.ShowLeaderboardUI();
        } else {
            // Signs the user in first and shows the leaderboard only if that succeeds; on failure
            // nothing is shown.
            Social.localUser.Authenticate(success => {
                if (success)
                    Social.ShowLeaderboardUI();
            });
        }
    }
}
