/*
 * Drives the built scene with host command lines to check the game data DataManager keeps:
 * settings switches, gem spending, shop packs, continuing for gems, and the subscriber's daily
 * reward and bonus bullets. Several tests quit and launch again in the same data folder to show
 * values survive a restart. Quit empties the store, so a live subscription has to be put back with
 * Subscribe before relaunching. Small helpers read UI state by object name, and StoreProcessing
 * records DataManager.OnStoreProcessing around the lines it runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Game data through the example's scene: the settings popup, gems, purchases and the subscriber's
/// daily reward, all kept in PlayerPrefs across restarts.
/// </summary>
public class GameDataTests : GameTest
{
    const string SubscriptionId = "com.example.game.subscription";

    static DataManager dm => DataManager.Instance;

    /// <summary>
    /// Counts whole days since DateTime's zero point. Storing Today - 2 in dm.rewardDay marks the
    /// reward as last paid two days ago.
    /// </summary>
    static int Today => (int)(DateTime.Today.Ticks / TimeSpan.TicksPerDay);

    /// <summary>
    /// Takes the first Text among the children, inactive ones included, so a label is found even
    /// while it is hidden.
    /// </summary>
    static string Text(string name) => Find(name).GetComponentsInChildren<Text>(true)[0].text;

    static string Icon(string name) => Find(name).GetComponent<Image>().sprite.name;

    /// <summary>
    /// Popups are instantiated, so they are named with "(Clone)". GameObject.Find only sees active
    /// objects, so a hidden popup counts as closed.
    /// </summary>
    static bool Open(string popup) => GameObject.Find(popup + "(Clone)") != null;

    // The store holds a paid subscription running until next week (Quit clears the store).
    static void Subscribe()
    {
        DateTime now = DateTime.UtcNow;
        // The receipt began yesterday and runs six more days, so it is live at any launch within
        // the test.
        StoreCatalog.SetReceipt(SubscriptionId, new GooglePlayReceipt(SubscriptionId, "GPA.1", now.AddDays(-1), now.AddDays(6)).ToUnityReceipt());
    }

    // Records DataManager.OnStoreProcessing while the lines run.
    List<bool> StoreProcessing(params string[] lines)
    {
        // Run is inside try so the handler is removed even if a line throws; otherwise it would
        // keep recording in later tests.
        List<bool> states = new List<bool>();
        Action<bool> record = states.Add;
        DataManager.OnStoreProcessing += record;
        try {
            Run(lines);
        } finally {
            DataManager.OnStoreProcessing -= record;
        }
        return states;
    }

    [Fact]
    public void SettingsSwitchesAndTheirIconsStaySwitchedAfterARestart()
    {
        // The half-second wait lets the settings popup open before its icons are read.
        Launch("wait 3", "click BtnSettings", "wait 0.5");
        Assert.Equal("SoundOn", Icon("IconSound"));
        Assert.Equal("NOTIFICATIONS ON", Text("LblBtnNotif"));
        Run("click BtnSound", "click BtnMusic", "click BtnVibro", "click BtnNotif");
        Assert.Equal("SoundOff", Icon("IconSound"));
        Assert.Equal("MusicOff", Icon("IconMusic"));
        Assert.Equal("VibroOff", Icon("IconVibro"));
        Assert.Equal("NOTIFICATIONS OFF", Text("LblBtnNotif"));
        // When notifications are off, the button's content fades to half alpha.
        Assert.Equal(0.5f, Find("BtnNotifContent").GetComponent<Image>().color.a, 3);

        Quit();
        Launch("wait 3", "click BtnSettings", "wait 0.5");
        // All four flags read false after the restart, which shows the switches were saved and not
        // just shown.
        Assert.False(dm.soundOn || dm.musicOn || dm.vibroOn || dm.notificationsOn);
        Assert.Equal("SoundOff", Icon("IconSound"));
        Assert.Equal("MusicOff", Icon("IconMusic"));
        Assert.Equal("VibroOff", Icon("IconVibro"));
        Assert.Equal("NOTIFICATIONS OFF", Text("LblBtnNotif"));
        Run("click BtnSound", "click BtnNotif");
        Assert.Equal("SoundOn", Icon("IconSound"));
        Assert.Equal("NOTIFICATIONS ON", Text("LblBtnNotif"));
        Assert.True(dm.soundOn && dm.notificationsOn);
    }

    [Fact]
    public void SettingsLinksOpenRestoreAndLeaderboardAnswerAndBackCloses()
    {
        // Terms and Rate Us each log an OpenURL call with their page.
        Launch("wait 3", "click BtnSettings", "wait 0.5", "click BtnTerms", "click BtnRateUs", "click BtnLeaderboard");
        Assert.Contains("OpenURL: https://www.studio.example/tmp/privacy_and_terms/terms.html", log);
        Assert.Contains("OpenURL: https://play.google.com/store/apps/details?id=com.example.game", log);
        // The stand-in player is never signed in: sign-in is asked and fails, so no board shows.
        Assert.DoesNotContain("Social: ShowLeaderboardUI", log);
        // Restore is hidden on Android; pressed anyway, the loading screen comes and goes at once.
        Assert.False(Find("BtnRestore").activeInHierarchy);
        // The restore button is hidden, so its handler is called directly. It raises
        // OnStoreProcessing true and then false, leaving the loading screen off.
        PopupSettingsController popup = UnityEngine.Object.FindObjectOfType<PopupSettingsController>();
        List<bool> states = new List<bool>();
        Action<bool> record = states.Add;
        DataManager.OnStoreProcessing += record;
        popup.btnRestorePressed();
        DataManager.OnStoreProcessing -= record;
        Assert.Equal(new[] { true, false }, states);
        Assert.False(Find("LoadingScreen").activeSelf);

        // Escape closes the popup, and the close log names the clone.
        Run("key escape", "wait 0.5");
        Assert.False(Open("PopupSettings"));
        Assert.Contains("PopupWillClose: PopupSettings(Clone)", log);
    }

    [Fact]
    public void ContinueForGemsOpensTheShopWhenShortAndABoughtPackCoversIt()
    {
        // Level index 3 is the fourth level. The remote values leave one ball, and a continue
        // gives 4 bonus bullets for 50 gems. The downward throw spends the only ball, so the
        // continue popup opens.
        PlayerPrefs.SetInt("dm.currentLevel", 3);
        Remote("{\"dm.Bullets\": \"0 1 0 0\", \"dm.BonusBullets\": \"0 4 4 4\", \"dm.BonusBulletsCost\": \"0 50 50 50\"}");
        Launch("wait 3", "click BtnPlay", "wait 2", "down 360 240", "move 360 480", "wait 0.3", "up", "wait 1.5");
        Assert.True(Open("PopupContinue"));
        // Only one of the two gem buttons is active, depending on the popup's layout, so the
        // visible one is used.
        string forGems = Find("BtnForGems").activeInHierarchy ? "BtnForGems" : "BtnForGemsBig";

        // The 40 starting gems don't cover the 50 cost. Gems stay at 40, and the shop replaces the
        // continue popup.
        Run("click " + forGems, "wait 0.5");
        Assert.Equal(40, dm.gemsCount);
        Assert.True(Open("PopupShop"));
        Assert.False(Open("PopupContinue"));

        StoreCatalog.PayNextPurchase();
        Run("click BtnBuy0", "wait 0.5");
        // Pack 0 is 100 gems, so 40 + 100 = 140, and the shop label follows.
        Assert.Equal(140, dm.gemsCount);
        Assert.Equal("140", Text("BtnShop"));

        Run("click BtnClose", "wait 0.5");
        Assert.True(Open("PopupContinue"));
        Run("click " + forGems, "wait 1");
        // Continuing costs 50 gems: 140 − 50 = 90. The popup closes, and the three weapon counts
        // add up to the 4 bonus bullets.
        Assert.Equal(90, dm.gemsCount);
        Assert.Equal("90", Text("BtnShop"));
        Assert.False(Open("PopupContinue"));
        int[] counts = { int.Parse(Text("LblBall")), int.Parse(Text("LblShuriken")), int.Parse(Text("LblBomb")) };
        Assert.Equal(4, counts[0] + counts[1] + counts[2]);
    }

    [Fact]
    public void SubscriberGetsTheDaysGemsOnceADayAndBonusBulletsInPlay()
    {
        Subscribe();
        PlayerPrefs.SetInt("dm.rewardDay", Today - 2);
        PlayerPrefs.SetInt("dm.currentLevel", 3);
        // The subscriber is paid 25 gems per day. Two unpaid days give the 50 shown, and 40 + 50 =
        // 90 after closing the popup.
        Remote("{\"dm.SubscriptionGems\": 25}");
        Launch("wait 3");
        Assert.True(Open("PopupReward"));
        Assert.Equal("50 gems", Text("LblRewardValue"));
        Run("click BtnClose", "wait 2");
        Assert.Equal(90, dm.gemsCount);
        Assert.Equal("90", Text("BtnShop"));

        // In play, the subscriber's bonus bullets are added on top of the remote defaults.
        Run("click BtnPlay", "wait 2");
        // Remote defaults "0 5 3 2" plus the subscriber's "10 3 2 1".
        Assert.Equal(new[] { "10", "8", "5", "3" }, new[] { Text("LblPistol"), Text("LblBall"), Text("LblShuriken"), Text("LblBomb") });

        // Launching again the same day pays nothing more: no reward popup, and the label stays at
        // 90.
        Quit();
        Subscribe();
        Launch("wait 3");
        Assert.True(dm.subscriptionActive);
        Assert.False(Open("PopupReward"));
        Assert.Equal("90", Text("BtnShop"));
    }

    [Fact]
    public void LapsedSubscriberGetsNeitherRewardNorBonusBullets()
    {
        // The saved flag says subscribed, but the store holds no receipt. Launching clears the
        // flag, pays no days, leaves gems at the starting 40, and gives only the default bullets.
        PlayerPrefs.SetInt("dm.subscriptionActive", 1);
        PlayerPrefs.SetInt("dm.rewardDay", Today - 2);
        PlayerPrefs.SetInt("dm.currentLevel", 3);
        Launch("wait 3");
        Assert.False(dm.subscriptionActive);
        Assert.Equal(0, dm.rewardedDays);
        Assert.DoesNotContain("ShowPopup: PopupReward", log);
        Assert.Equal("40", Text("BtnShop"));
        Run("click BtnPlay", "wait 2");
        Assert.Equal(new[] { "0", "5", "3", "2" }, new[] { Text("LblPistol"), Text("LblBall"), Text("LblShuriken"), Text("LblBomb") });
    }

    [Fact]
    public void GemsRefuseOnlyAnUncoveredSpendAndSurviveARestart()
    {
        // Starting gems are set to 12.
        Remote("{\"dm.StartGems\": 12}");
        Launch("wait 3");
        // A spend larger than the balance is refused and changes nothing. Spending exactly the
        // balance is allowed and reaches 0.
        Assert.False(dm.IncreaseGemsCountBy(-13, true));
        Assert.Equal(12, dm.gemsCount);
        Assert.True(dm.IncreaseGemsCountBy(-12));
        Assert.Equal(0, dm.gemsCount);
        // The call without the second argument left the shop label at 12. The call passing true,
        // below, updates it to 7.
        Assert.Equal("12", Text("BtnShop"));
        Assert.True(dm.IncreaseGemsCountBy(7, true));
        Assert.Equal("7", Text("BtnShop"));

        Quit();
        Launch("wait 3");
        // The balance of 7 is read back after the restart.
        Assert.Equal(7, dm.gemsCount);
        Assert.Equal("7", Text("BtnShop"));
    }

    [Fact]
    public void APurchaseGivesItsPacksGemsOnlyWhenPaidWithTheLoadingScreenUpMeanwhile()
    {
        Launch("wait 3", "click BtnShop", "wait 0.5");
        // When unpaid, the loading screen is still up at 0.1 s. Across both windows,
        // OnStoreProcessing goes true and then false, and no gems are given.
        List<bool> states = StoreProcessing("click BtnBuy1", "wait 0.1");
        Assert.True(Find("LoadingScreen").activeSelf);
        states.AddRange(StoreProcessing("wait 0.5"));
        Assert.Equal(new[] { true, false }, states);
        Assert.Equal(40, dm.gemsCount);
        Assert.False(dm.popupAdsDisabled);

        StoreCatalog.PayNextPurchase();
        states = StoreProcessing("click BtnBuy1", "wait 0.5");
        Assert.Equal(new[] { true, false }, states);
        Assert.False(Find("LoadingScreen").activeSelf);
        // Pack 1 pays 300 gems (40 + 300 = 340) and also turns off popup ads, but it is not a
        // subscription.
        Assert.Equal(340, dm.gemsCount);
        Assert.Equal("340", Text("BtnShop"));
        Assert.True(dm.popupAdsDisabled);
        Assert.False(dm.subscriptionActive);
    }

    [Fact]
    public void BuyingTheSubscriptionClosesItsOfferAndPaysTheFirstDay()
    {
        Launch("wait 3", "click BtnShop", "wait 0.5", "click BtnSubscription", "wait 0.5");
        Assert.True(Open("PopupSubscription"));
        StoreCatalog.PayNextPurchase();
        // The 1.5 s wait covers the store answer, the offer closing and the reward popup opening.
        List<bool> states = StoreProcessing("click BtnSubscribe", "wait 1.5");
        Assert.Equal(new[] { true, false }, states);
        Assert.True(dm.subscriptionActive);
        Assert.False(Open("PopupSubscription"));
        Assert.True(Open("PopupReward"));
        // With no remote value set, the first day pays 30 gems: 40 + 30 = 70.
        Assert.Equal("30 gems", Text("LblRewardValue"));
        Assert.Equal(70, dm.gemsCount);

        Quit();
        // Subscribe is called again because Quit emptied the store. The same-day relaunch shows no
        // reward.
        Subscribe();
        Launch("wait 3");
        Assert.True(dm.subscriptionActive);
        Assert.False(Open("PopupReward"));
    }
}
