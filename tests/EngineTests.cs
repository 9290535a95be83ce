/*
 * Checks engine-side pieces of the game in this process: a chained Animator2D tween, ButtonExt's
 * press and release bounce, RSettings' remote-over-default lookups with list indexing, the
 * Purchaser's initialize, buy and subscription flow against StoreCatalog, and the native bridge
 * classes. Each test moves time on through Session.Wait or Session.Frame and then asserts on the
 * objects' state. The purchase test hooks Purchaser's static events and unhooks them in a finally
 * block, so its handlers cannot fire during later tests in the same process.
 */
using System;
using ELBELIA;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using Xunit;

/// <summary>The first commit's engine-side code on the stand-ins: tweens, remote settings, store, native bridges.</summary>
public class EngineTests : GameTest
{
    [Fact]
    public void AnimationThreadRunsEachStepToItsTargetOverFrames()
    {
        GameObject go = new GameObject("Tweened", typeof(SpriteRenderer), typeof(Animator2D));
        bool performed = false;
        // Summed, the steps take 1.3 s (0.5 for the move, then 3 × 0.2, then the 0.2 delay). The
        // 0.25 s and 2 s waits below add up to 2.25 s, which leaves every step time to finish
        // before the final checks.
        go.GetComponent<Animator2D>().StartAnimation()
            .MoveTo(new Vector2(2f, 1f), 0.5f, Easing.easeOut)
            .ScaleTo(2f, 0.2f)
            .FadeTo(0.5f, 0.2f)
            .RotateTo(90f, 0.2f)
            .Delay(0.2f)
            .PerformAction(() => performed = true)
            .Deactivate();
        // This is half of the move's 0.5 s. The precision argument of 1 compares the eased float
        // to one decimal place.
        Session.Wait(0.25f);
        // Eased out: three quarters of the way at half the time.
        Assert.Equal(1.5f, go.transform.localPosition.x, 1);
        Session.Wait(2f);
        // Exact vector equality means the move has to land exactly on its target when it ends, not
        // merely close to it.
        Assert.Equal(new Vector3(2f, 1f, 0f), go.transform.localPosition);
        Assert.Equal(2f, go.transform.localScale.x, 3);
        Assert.Equal(0.5f, go.GetComponent<SpriteRenderer>().color.a, 3);
        Assert.Equal(90f, go.transform.localEulerAngles.z, 3);
        Assert.True(performed);
        // Deactivate is the last link in the chain, so the object is inactive only once the action
        // above has run.
        Assert.False(go.activeSelf);

        // The object is reactivated so a new chain can run on it. After Destroy, Unity's
        // overloaded == makes the destroyed object compare equal to null.
        go.SetActive(true);
        go.GetComponent<Animator2D>().StartAnimation().Destroy(0.1f);
        Session.Wait(0.5f);
        Assert.True(go == null);
    }

    [Fact]
    public void PressedButtonShrinksAndBouncesBackOnRelease()
    {
        // Waiting 3 s gets past the splash, so the menu and its BtnPlay exist.
        Launch("wait 3");
        GameObject button = Find("BtnPlay");
        Transform content = button.transform.GetChild(0);
        // The handlers are called directly with null event data, so this passes only while they
        // don't dereference it.
        button.GetComponent<ButtonExt>().OnPointerDown(null);
        Session.Wait(0.3f);
        // The shrink applies to the button's first child, not to the button's own transform.
        Assert.Equal(0.95f, content.localScale.x, 3);
        button.GetComponent<ButtonExt>().OnPointerUp(null);
        // The largest scale is tracked over 30 frames after release. The bounce overshoots to
        // about 1.05 and then settles at exactly 1.
        float largest = 0f;
        for (int i = 0; i < 30; i++) {
            Session.Frame();
            largest = Mathf.Max(largest, content.localScale.x);
        }
        Assert.Equal(1.05f, largest, 2);
        Assert.Equal(1f, content.localScale.x, 3);
    }

    [Fact]
    public void RemoteValuesWinOverDefaultsAndListsReadByIndex()
    {
        // The defaults are of mixed kinds: an int, a space-separated list, the strings "yes" and
        // "true", and a bool.
        RSettings.SetDefault("test.count", 3);
        RSettings.SetDefault("test.list", "1 2 3");
        RSettings.SetDefault("test.yes", "yes");
        RSettings.SetDefault("test.true", "true");
        RSettings.SetDefault("test.off", true);
        // The remote values override test.count and test.off and add test.floats, which has no
        // default.
        Remote("{\"test.count\": 5, \"test.floats\": \"0.5 1.5\", \"test.off\": 0}");
        Assert.Equal(5, RSettings.GetInt("test.count"));
        // An index reads one item of the list "1 2 3", so index 1 gives 2. Index 9 is past the end
        // and gives the last item, 3. Index -1 gives the first item. When the third argument is
        // false, an out-of-range index gives 0 or the empty string instead.
        Assert.Equal(2, RSettings.GetInt("test.list", 1));
        Assert.Equal(3, RSettings.GetInt("test.list", 9));
        Assert.Equal(0, RSettings.GetInt("test.list", 9, false));
        Assert.Equal(1.5f, RSettings.GetFloat("test.floats", 1));
        Assert.Equal("1", RSettings.GetString("test.list", -1));
        Assert.Equal(string.Empty, RSettings.GetString("test.list", 3, false));
        // Both "yes" and "true" read as true. The remote 0 turns the default true of test.off into
        // false.
        Assert.True(RSettings.GetBool("test.yes"));
        Assert.True(RSettings.GetBool("test.true"));
        Assert.False(RSettings.GetBool("test.off"));
    }

    /// <summary>
    /// Only the Android id and the product type are filled in.
    /// </summary>
    static Purchaser.ProductInfo Info(string id, ProductType type)
    {
        return new Purchaser.ProductInfo { productIdAndroid = id, productType = type };
    }

    [Fact]
    public void PurchaserSellsOnlyWhatIsPaidAndReadsSubscriptionReceipts()
    {
        StoreCatalog.Add("gems", 0.99m, "USD");
        StoreCatalog.Add("sub", 4.99m, "USD");
        DateTime now = DateTime.UtcNow;
        // This receipt began a day ago and ends in two days, so the subscription is live when the
        // store initializes and produces the "subscription sub" event.
        StoreCatalog.SetReceipt("sub", new GooglePlayReceipt("sub", "GPA.1", now.AddDays(-1), now.AddDays(2)).ToUnityReceipt());
        // Each callback appends a tag to this string, so the order in which the events fired can
        // be asserted as one string.
        string events = "";
        Action initialized = () => events += "initialized ";
        Action<Product> bought = p => events += "bought " + p.definition.id + " ";
        Action<Product> failed = p => events += "failed " + p.definition.id + " ";
        Action<SubscriptionInfo> subscription = info => events += "subscription " + (info == null ? "none" : info.getProductId()) + " ";
        Purchaser.OnPurchaserInitialized += initialized;
        Purchaser.OnProductPurchased += bought;
        Purchaser.OnProductPurchaseFailed += failed;
        Purchaser.OnSubscriptionUpdated += subscription;
        try {
            Purchaser purchaser = new GameObject("Purchaser").AddComponent<Purchaser>();
            purchaser.Initialize(new[] { Info("gems", ProductType.Consumable), Info("sub", ProductType.Subscription) });
            Session.Wait(0.5f);
            Assert.True(purchaser.IsInitialized());
            Assert.Equal(0.99f, purchaser.ProductCostValue("gems"));
            Assert.Equal("USD", purchaser.ProductCurrency("gems"));
            // Initialization reports itself first and then the subscription. The consumable gems
            // product adds no event here.
            Assert.Equal("initialized subscription sub ", events);

            // Without PayNextPurchase, BuyProduct still returns true but the purchase ends in the
            // failed event. The paid second attempt ends in bought, which gives the "failed gems
            // bought gems" tail.
            Assert.True(purchaser.BuyProduct("gems"));
            Session.Wait(0.5f);
            StoreCatalog.PayNextPurchase();
            Assert.True(purchaser.BuyProduct("gems"));
            Session.Wait(0.5f);
            Assert.False(purchaser.RestorePurchases());
            Assert.EndsWith("failed gems bought gems ", events);

            // This receipt expired two days ago. A fresh Purchaser set up with only the
            // subscription reports null, which is logged as "subscription none".
            StoreCatalog.SetReceipt("sub", new GooglePlayReceipt("sub", "GPA.2", now.AddDays(-9), now.AddDays(-2)).ToUnityReceipt());
            new GameObject("Purchaser").AddComponent<Purchaser>().Initialize(new[] { Info("sub", ProductType.Subscription) });
            Session.Wait(0.5f);
            Assert.EndsWith("subscription none ", events);
        } finally {
            Purchaser.OnPurchaserInitialized -= initialized;
            Purchaser.OnProductPurchased -= bought;
            Purchaser.OnProductPurchaseFailed -= failed;
            Purchaser.OnSubscriptionUpdated -= subscription;
        }
    }

    [Fact]
    public void NativeBridgesAnswerThroughTheAndroidStandIns()
    {
        // The bridges answer with fixed expectations here. The safe rect is checked only by its
        // area, width × height = 1.
        Assert.Equal(2f, HMDeviceInfo.screenScaleFactor);
        Assert.True(HMNotifications.ResetAppIconBadge());
        Rect safe = HMScreenSafeArea.GetScreenSafeRect();
        Assert.Equal(1f, safe.width * safe.height);
        Assert.Null(HMSavesCatcher.GetSaves());
        Assert.False(HMNativeReviewRequest.RequestReview());
        // The Audience Network bridge instance is expected to be the Android implementation,
        // reporting 720 wide and 640 high.
        AudienceNetwork.Utility.IAdUtilityBridge bridge = AudienceNetwork.Utility.AdUtilityBridge.Instance;
        Assert.IsType<AudienceNetwork.Utility.AdUtilityBridgeAndroid>(bridge);
        Assert.Equal(720.0, bridge.deviceWidth());
        Assert.Equal(640.0, bridge.height());
    }
}
