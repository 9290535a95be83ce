/*
 * Plays the example scene through GameController and host input to check the launch sequence, the
 * tutorial, throws from the goo, weapons and their ammo, bullet physics, passing and losing,
 * bonuses, the HUD, the shop and the subscription offer. Play presets the level and the remote
 * values and then launches into play. Throw performs a drag from the goo's touch point. Helpers
 * read the current level, the weapon held in the goo and the bullets in flight by object name.
 * Most checks step time with Run waits or Session.Frame and then assert on labels, fill amounts,
 * active objects and DataManager's counters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ELBELIA;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Gameplay and popups through GameController in the example's scene: launch, play, pass, lose,
/// bonuses, the HUD, the shop and the subscription offer.
/// </summary>
public class GameplayTests : GameTest
{
    static int gems => DataManager.Instance.gemsCount;

    static string Text(string name) => Find(name).GetComponent<Text>().text;

    static bool Active(string name) => Find(name) != null && Find(name).activeInHierarchy;

    /// <summary>
    /// Gives the name of the goo's first child, or null when the goo holds nothing.
    /// </summary>
    static string Held() => Find("Goo").transform.childCount == 0 ? null : Find("Goo").transform.GetChild(0).name;

    /// <summary>
    /// The last child of GameLayer is taken to be the level currently shown.
    /// </summary>
    static string Level() => Find("GameLayer").transform.GetChild(Find("GameLayer").transform.childCount - 1).name;

    /// <summary>
    /// Gives the direction's angle from +x in degrees, from Atan2, within -180 to 180.
    /// </summary>
    static double Angle(BulletController b) => Math.Atan2(b.direction.y, b.direction.x) * 180 / Math.PI;

    /// <summary>
    /// Only bullets whose rigidbody is simulated are counted, so one still held in the goo is left
    /// out.
    /// </summary>
    static List<BulletController> Flying() =>
        UnityEngine.Object.FindObjectsOfType<BulletController>().Where(b => b.GetComponent<Rigidbody2D>().simulated).ToList();

    // A level from the start of play; level 4 (currentLevel 3) on is the first with real ammo.
    void Play(int currentLevel, string remote = null)
    {
        // With remote left null, Remote clears any values so the defaults apply. The 3 s wait
        // passes the splash, and the 2 s wait lets the level come in.
        PlayerPrefs.SetInt("dm.currentLevel", currentLevel);
        Remote(remote);
        Launch("wait 3", "click BtnPlay", "wait 2");
    }

    // Touch the goo, pull to the pixel, hold, let go: the bullet flies away from the pull.
    void Throw(int x, int y, float hold = 0.5f)
    {
        // Every throw starts at pixel 360,240 and releases after the hold.
        Run("down 360 240", "move " + x + " " + y, "wait " + hold, "up");
    }

    [Fact]
    public void LaunchShowsTheSplashThenTheLogoMenuWithItsButtonsAndTheMainMusic()
    {
        // At 1 s the splash is still up, and by 3 s it has given way to the logo menu.
        Launch("wait 1");
        Assert.True(Active("Splash"));
        Assert.False(Active("MenuLogo"));
        Run("wait 2");
        Assert.False(Active("Splash"));
        Assert.True(Active("MenuLogo"));
        Assert.Equal(new Vector2(-290, -80), ((RectTransform)Find("BtnSettings").transform).anchoredPosition);
        Assert.Equal(1f, Find("BtnPlay").transform.localScale.x, 3);
        Assert.Equal("PLAY", Text("LblBtnPlay"));
        // The logo menu shows the LampsLogo level object rather than a numbered level.
        Assert.Equal("LampsLogo(Clone)", Level());
        AudioSource music = HMSingleton<MusicController>.Instance.GetComponent<AudioSource>();
        Assert.Equal("_mainMusic", music.clip.name);
        Assert.True(music.isPlaying);
        // Destroyed while the app runs (as a scene load does a scene-placed one), it is made again.
        UnityEngine.Object.Destroy(music.gameObject);
        Run("wait 0.1");
        Assert.NotNull(HMSingleton<MusicController>.Instance);
    }

    [Fact]
    public void PlayStartsTheTutorialWhereADragNearTheGooPullsTheLineAndAReleaseThrows()
    {
        // The first play is the tutorial on the logo lamps, with a ball of infinite ammo.
        Launch("wait 3", "click BtnPlay", "wait 1");
        Assert.True(Active("MenuGame"));
        Assert.Equal("LampsLogo(Clone)", Level());
        Assert.Equal("BallHolder(Clone)", Held());
        Assert.Equal("∞", Text("LblBall"));
        // Dragging down to y 8 pulls the goo below -7.5 and draws the line. Release returns the
        // goo to -5 and removes the line. One lamp of three broke, so the fill is 0.333, and a new
        // ball is held.
        Run("down 360 240", "move 360 8", "wait 0.5");
        Assert.NotNull(GameObject.Find("GooLine(Clone)"));
        Assert.True(Find("Goo").transform.position.y < -7.5f);
        Run("up", "wait 2");
        Assert.Null(GameObject.Find("GooLine(Clone)"));
        Assert.Equal(-5f, Find("Goo").transform.position.y, 3);
        Assert.Equal(0.333f, Find("ProgressBarFill").GetComponent<Image>().fillAmount, 3);
        Assert.Equal("BallHolder(Clone)", Held());
        Assert.Equal("∞", Text("LblBall"));
    }

    [Fact]
    public void BreakingEveryLampPassesAndEveryTenthLevelPaysTheGemBar()
    {
        // The saved score of 9 becomes 10 on this pass, which fills the gem bar to 1 and brings
        // gems from 40 to 50.
        PlayerPrefs.SetInt("dm.currentScore", 9);
        PlayerPrefs.SetInt("dm.rateUsActivated", 1);
        Play(2);
        Assert.Equal("BombHolder(Clone)", Held());
        // Level index 2 holds a bomb. Thrown up, it breaks every lamp, and within 4 s the pass
        // menu shows with the level advanced to 3.
        Throw(360, 8);
        Run("wait 4");
        Assert.True(Active("MenuPass"));
        Assert.Equal("NEXT", Text("LblBtnPlay"));
        Assert.Equal(3, DataManager.Instance.currentLevel);
        Assert.Equal(50, gems);
        Run("wait 3");
        Assert.Equal(1f, Find("GemsBarFill").GetComponent<Image>().fillAmount, 3);
        Assert.Equal("50", Text("LblBtnShop"));
        Run("click BtnPlay", "wait 2");
        // NEXT plays the level that was just reached, Level3.
        Assert.Equal("Level3(Clone)", Level());
    }

    [Fact]
    public void OutOfAmmoOffersTheContinueAndRefusingItLoses()
    {
        // The remote values leave one ball only. Thrown down, it is lost, and the continue popup
        // offers a free option and a gems option.
        Play(3, "{\"dm.Bullets\": \"0 1 0 0\"}");
        Throw(360, 480);
        Run("wait 1");
        Assert.True(Active("PopupContinue(Clone)"));
        Assert.True(Active("BtnFree"));
        Assert.StartsWith("OR FOR ", Text("LblBtnForGems"));
        // Refusing the continue loses the level: RETRY shows over the LampsLose scene.
        Run("click BtnClose", "wait 3");
        Assert.True(Active("MenuLose"));
        Assert.Equal("RETRY", Text("LblBtnPlay"));
        Assert.Equal("LampsLose(Clone)", Level());
    }

    [Fact]
    public void AGemIsAddedAndFliesToTheShopOnceAndAMultiplierFansTwoCopies()
    {
        // Level index 1 holds a shuriken whose path passes an X2 bonus.
        Play(1);
        Assert.Equal("ShurikenHolder(Clone)", Held());
        Throw(360, 8, 0.3f);
        float spread = 0f;
        bool flying = false;
        // Over 60 frames this watches for the flying gem, measures the angle between the two
        // copies once they exist, and checks that no more than two are ever in flight.
        for (int i = 0; i < 60; i++) {
            Session.Frame();
            flying |= GameObject.Find("GemBig(Clone)") != null;
            if (spread == 0f && Flying().Count > 1)
                spread = Vector2.Angle(Flying()[0].direction, Flying()[1].direction);
            // The copies pass through the same multiplier without multiplying again.
            Assert.InRange(Flying().Count, 0, 2);
        }
        Assert.Equal(30f, spread, 0);
        Assert.True(flying);
        // The gem adds one: 40 + 1 = 41.
        Assert.Equal(41, gems);
        Run("wait 3");
        Assert.True(Active("MenuPass"));
        Assert.Equal("41", Text("LblBtnShop"));
        Assert.Null(GameObject.Find("GemBig(Clone)"));
        // The pass advanced the level, so it is set back to 1 to replay Level1 and check that its
        // only bonus is an X2.
        DataManager.Instance.currentLevel = 1;
        Run("click BtnPlay", "wait 2");
        Assert.Equal("Level1(Clone)", Level());
        BonusController[] bonuses = UnityEngine.Object.FindObjectsOfType<BonusController>();
        Assert.Equal(new[] { BonusType.X2 }, bonuses.Select(b => b._type));
    }

    [Fact]
    public void TappingAWeaponSwitchesToItAndTheEmptyPistolIsOfferedForGems()
    {
        Play(3);
        // The button of the held weapon is not interactable, so here the ball is held and, after
        // the switch, the shuriken.
        Assert.False(Find("BtnBall").GetComponent<Button>().interactable);
        Run("click BtnShuriken", "wait 0.5");
        Assert.Equal("ShurikenHolder(Clone)", Held());
        Assert.False(Find("BtnShuriken").GetComponent<Button>().interactable);
        Assert.True(Find("BtnBall").GetComponent<Button>().interactable);
        // The shop button is off during play.
        Run("click BtnShop", "wait 0.5");
        Assert.False(GameController.Instance.popupVisible);
        // With no pistol bullets, tapping the pistol opens the try-gun offer: 25 gems for 18
        // bullets. Buying leaves 40 − 25 = 15 and a pistol in hand.
        Run("click BtnPistol", "wait 0.5");
        Assert.True(Active("PopupTryGun(Clone)"));
        Assert.Equal("FOR 25", Text("LblBtnBuy"));
        Assert.Equal("+18", Text("LblBulletsValue"));
        Run("click BtnBuy", "wait 1");
        Assert.Null(GameObject.Find("PopupTryGun(Clone)"));
        Assert.Equal(15, gems);
        Assert.Equal("18", Text("LblPistol"));
        Assert.NotNull(GameObject.Find("Pistol(Clone)"));
    }

    [Fact]
    public void ShopAndSubscriptionOpenListBuyUnpaidAndClose()
    {
        // Prices come from the store catalog as value and currency. An unpaid pack shows the
        // loading screen for under 0.5 s and gives nothing.
        Launch("wait 3", "click BtnShop", "wait 0.5");
        Assert.True(Active("PopupShop(Clone)"));
        Assert.Equal("100 GEMS", Text("LblHeader0"));
        Assert.Equal("A CHEST OF GEMS", Text("LblDescription2"));
        Assert.Equal("2.99 USD", Text("LblBtnBuy1"));
        Run("click BtnBuy0");
        Assert.True(Active("LoadingScreen"));
        Run("wait 0.5");
        Assert.False(Active("LoadingScreen"));
        Assert.Equal(40, gems);
        // The subscription popup takes the shop's place. An unpaid subscribe leaves it open, No
        // Thanks returns to the shop, and Close returns to the logo menu.
        Run("click BtnSubscription", "wait 0.5");
        Assert.True(Active("PopupSubscription(Clone)"));
        Assert.False(Active("PopupShop(Clone)"));
        Assert.True(Active("BtnNoThanks"));
        Assert.Equal("4.99 USD", Text("LblBtnSubscribe"));
        Run("click BtnSubscribe", "wait 0.5");
        Assert.True(Active("PopupSubscription(Clone)"));
        Assert.False(DataManager.Instance.subscriptionActive);
        Run("click BtnNoThanks", "wait 0.5");
        Assert.Null(GameObject.Find("PopupSubscription(Clone)"));
        Assert.True(Active("PopupShop(Clone)"));
        Run("click BtnClose", "wait 0.5");
        Assert.False(GameController.Instance.popupVisible);
        Assert.True(Active("MenuLogo"));
    }

    // The rules the jobs rest on.

    [Fact]
    public void EverySubscriptionDelayThRunOffersTheSubscriptionOnceTheStoreIsUp()
    {
        // A runsCount of 2 makes this launch due for the offer. The offer replaces the logo menu,
        // has no No Thanks button, and leaves on escape.
        PlayerPrefs.SetInt("dm.runsCount", 2);
        Launch("wait 3");
        Assert.True(Active("PopupSubscription(Clone)"));
        Assert.False(Active("BtnNoThanks"));
        Assert.False(Active("MenuLogo"));
        Run("key escape", "wait 1");
        Assert.False(Active("PopupSubscription(Clone)"));
        Assert.True(Active("MenuLogo"));

        // Run 6 is due too, but the store answers after the splash: the logo comes at once.
        Quit();
        PlayerPrefs.SetInt("dm.runsCount", 5);
        // The store's 3 s answer comes after the splash ends. The finally block restores the usual
        // 0.3 s even if the launch throws.
        StoreCatalog.answerDelay = 3f;
        try {
            Launch("wait 5");
        } finally {
            StoreCatalog.answerDelay = 0.3f;
        }
        Assert.True(Active("MenuLogo"));
        Assert.Null(GameObject.Find("PopupSubscription(Clone)"));
    }

    [Fact]
    public void PistolFiresOnlyWhilePulledThreeUnitsAndHandsOverWhenEmpty()
    {
        // The remote values give the pistol 2 bullets and the ball 1.
        Play(3, "{\"dm.Bullets\": \"2 1 0 0\"}");
        Assert.NotNull(GameObject.Find("Pistol(Clone)"));
        // Pulled to y 8, the pistol doesn't fire. Pulling on to 600,40 starts the shots, one about
        // every quarter second. After the second shot it is empty, the ball takes over and the
        // line goes.
        Run("down 360 240", "move 360 8", "wait 0.5");
        Assert.Equal("2", Text("LblPistol"));
        Assert.Empty(Flying());
        Run("move 600 40", "wait 0.2");
        Assert.Equal("1", Text("LblPistol"));
        Run("wait 0.3");
        Assert.Equal("0", Text("LblPistol"));
        Assert.Equal(2, Flying().Count);
        Assert.Equal("BallHolder(Clone)", Held());
        Assert.Null(GameObject.Find("GooLine(Clone)"));
        // The shots leave through the top; once the last ball falls the level is lost.
        Run("up", "wait 0.5");
        // The one ball is thrown down and lost, leaving no ammo, so the continue popup opens.
        Throw(360, 480);
        Run("wait 3");
        Assert.True(Active("PopupContinue(Clone)"));
    }

    [Fact]
    public void AnEmptyWeaponHandsOverToTheNextWithAmmoWrappingRound()
    {
        // Only the ball and the bomb have a bullet each. After the bomb, the last weapon, is
        // spent, the hand-over wraps round to the ball.
        Play(3, "{\"dm.Bullets\": \"0 1 0 1\"}");
        Assert.Equal("BallHolder(Clone)", Held());
        Run("click BtnBomb");
        Throw(360, 480);
        Run("wait 0.5");
        Assert.Equal("0", Text("LblBomb"));
        Assert.Equal("BallHolder(Clone)", Held());
        Assert.False(Find("BtnBall").GetComponent<Button>().interactable);
        Throw(360, 480);
        Run("wait 0.5");
        Assert.Equal("0", Text("LblBall"));
        // Once the last ball is thrown, no weapon has ammo and the goo is hidden.
        Assert.False(Active("Goo"));
    }

    [Fact]
    public void ABombBurstsOnItsFirstHitIntoEightFragmentsRoundTheCircleThatDoNotBurst()
    {
        // Level index 2 holds a bomb. Frames are stepped until more than one bullet flies, which
        // is when the bomb has burst.
        Play(2);
        Throw(360, 8, 0.3f);
        List<BulletController> fragments = null;
        for (int i = 0; i < 60 && (fragments = Flying()).Count < 2; i++)
            Session.Frame();
        Assert.Equal(8, fragments.Count);
        // The fragments are told apart by a negative speedFactor. Sorted, neighbouring angles
        // differ by 45, which spreads the 8 fragments evenly over 360°.
        Assert.All(fragments, f => Assert.True(f.speedFactor < 0f));
        double[] angles = fragments.Select(f => Angle(f)).OrderBy(a => a).ToArray();
        for (int i = 1; i < angles.Length; i++)
            Assert.Equal(45, angles[i] - angles[i - 1], 0);
    }

    [Fact]
    public void ABallBouncesOffTheScreenSidesAndObstaclesAndIsGoneBelowIt()
    {
        Play(3);
        // Pulled right and down, the ball flies up and left. It hits both screen sides, which lie
        // between 4.5 and 5 units from the centre, and is destroyed within 600 frames.
        Throw(600, 100);
        Run("wait 0.1");
        BulletController ball = Flying().Single();
        float least = 0f, most = 0f;
        for (int i = 0; i < 600 && ball != null; i++) {
            least = Math.Min(least, ball.transform.position.x);
            most = Math.Max(most, ball.transform.position.x);
            Session.Frame();
        }
        Assert.InRange(least, -5f, -4.5f);
        Assert.InRange(most, 4.5f, 5f);
        Assert.True(ball == null);

        // A ball held in goo pulled below the screen survives the pull and is thrown up-left.
        Run("down 360 320", "move 430 0", "wait 0.5");
        ball = Find("Goo").transform.GetChild(0).GetChild(0).GetComponent<BulletController>();
        Assert.True(Camera.main.WorldToViewportPoint(ball.transform.position).y < 0f);
        Run("up", "wait 0.2");
        Assert.True(ball != null);
        Assert.True(ball.direction.x < 0f && ball.direction.y > 0f);

        // Dropped onto an obstacle, a ball bounces back up, lower each time, and falls away.
        ball.transform.position = new Vector3(-2f, 5f, 0f);
        ball.Throw(Vector3.down, 0f);
        bool bounced = false;
        for (int i = 0; i < 1800 && ball != null; i++) {
            bounced |= ball.direction.y > 0f;
            Session.Frame();
        }
        Assert.True(bounced);
        Assert.True(ball == null);
    }

    [Fact]
    public void TheLevelPassesOnlyWhenItsLastLampBreaks()
    {
        Play(3);
        LampController[] lamps = UnityEngine.Object.FindObjectsOfType<LampController>();
        // Level index 3 has four lamps. Three broken give a fill of 0.75 with play going on, and
        // the fourth passes to level 4.
        Assert.Equal(4, lamps.Length);
        for (int i = 0; i < 3; i++)
            lamps[i].Break();
        Run("wait 2");
        Assert.Equal(0.75f, Find("ProgressBarFill").GetComponent<Image>().fillAmount, 3);
        Assert.True(Active("MenuGame"));
        lamps[3].Break();
        Run("wait 2");
        Assert.True(Active("MenuPass"));
        Assert.Equal(4, DataManager.Instance.currentLevel);
    }

    [Fact]
    public void LevelsPastTheListComeFromAReshuffleThatHoldsForAWholePass()
    {
        Launch("wait 3");
        // Setting both the level and Unity's random seed before GenerateLevel makes the level it
        // picks repeatable.
        string LevelAt(int level, int seed) {
            DataManager.Instance.currentLevel = level;
            UnityEngine.Random.seed = seed;
            return GameController.Instance.GenerateLevel().name;
        }
        // Levels 3 to 9 are left out: the cycle is levels 1, 2 and 10 in a shuffled order.
        string[] pass = { LevelAt(11, 1), LevelAt(12, 2), LevelAt(13, 3) };
        Assert.Equal(new[] { "Level1(Clone)", "Level10(Clone)", "Level2(Clone)" }, pass.OrderBy(n => n, StringComparer.Ordinal));
        // Level 12 with another seed gives the same level, so one shuffle holds for the whole
        // pass. Level 10 is within the list and is given directly.
        Assert.Equal(pass[1], LevelAt(12, 99));
        Assert.Equal("Level10(Clone)", LevelAt(10, 5));
    }

    [Fact]
    public void AVideoContinuesAndAfterEnoughTriesTheSecondLossOffersASkipForGems()
    {
        // The skip becomes available after 2 tries. The remote values leave one ball and a
        // continue gives one bullet for each of the other three weapons.
        PlayerPrefs.SetInt("dm.triesBeforeSkip", 2);
        Play(3, "{\"dm.Bullets\": \"0 1 0 0\", \"dm.BonusBullets\": \"0 1 1 1\"}");
        Throw(360, 480);
        // The free continue plays a 5 s video, the length Quit sets, so 6 s covers it. No gems are
        // spent and the goo holds a weapon again.
        Run("wait 1", "click BtnFree", "wait 6");
        Assert.False(Active("PopupContinue(Clone)"));
        Assert.Equal(40, gems);
        Assert.NotNull(Held());
        Throw(360, 480);
        Run("wait 1");
        Assert.True(Active("PopupSkip(Clone)"));
        // The second loss offers a skip for 30 gems. Taking it leaves 40 − 30 = 10 and moves
        // straight on to Level4.
        Assert.Equal("SKIP FOR 30", Text("LblBtnSkip"));
        Run("click BtnSkip", "wait 2");
        Assert.Equal(10, gems);
        Assert.Equal(4, DataManager.Instance.currentLevel);
        Assert.True(Active("MenuGame"));
        Assert.Equal("Level4(Clone)", Level());
    }
}
