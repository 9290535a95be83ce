/*
 * Drives the game through scripted sessions to check its ads. Each test puts remote settings
 * (in-house items, network options) and pictures in place before Launch, then plays by clicks,
 * drags and waits. It asserts on scene objects, the log, tracked analytics events and the
 * AdsManager and DataManager singletons. RemoteAds packs item lines into the settings JSON, and
 * Pic and Png write minimal PNG headers where a download would go. Play starts a placement and
 * reports the id of the item it showed; array initialisers call Play left to right, and the
 * expected sequences depend on that order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading.Tasks;
using ELBELIA;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>Ads: in-house images and corners (NetworkRalnolor), rewarded video and tracking (NetworkUnity).</summary>
public class AdsTests : GameTest
{
    /// <summary>
    /// Only the first 33 bytes of a PNG: the signature, the IHDR length 13 and type, then width and
    /// height at offsets 16 and 20, which is all the stub Texture2D.LoadImage reads; bit depth and
    /// CRC stay zero. HostToNetworkOrder makes the two sizes big-endian on any machine, e.g. 720
    /// becomes 00 00 02 D0.
    /// </summary>
    static byte[] Png(int width, int height)
    {
        byte[] png = new byte[33];
        new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R' }.CopyTo(png, 0);
        BitConverter.GetBytes(IPAddress.HostToNetworkOrder(width)).CopyTo(png, 16);
        BitConverter.GetBytes(IPAddress.HostToNetworkOrder(height)).CopyTo(png, 20);
        return png;
    }

    static Dictionary<string, string> Fields(string fields)
    {
        return fields.Split(';', StringSplitOptions.RemoveEmptyEntries).Select(f => f.Split('=', 2)).ToDictionary(kv => kv[0], kv => kv[1]);
    }

    /// <summary>Remote settings: in-house items ("type|key=value;key=value"), the network's settings, other keys and values.</summary>
    void RemoteAds(string hmSettings, string[] items, params object[] more)
    {
        // Groups items by the type before '|': two "image|..." lines and one "corner|..." give
        // {"image": [f1, f2], "corner": [f3]}. That map and the settings map are serialized
        // separately, so each reaches the game as a JSON string inside the outer JSON.
        var data = items.Select(i => i.Split('|')).GroupBy(i => i[0]).ToDictionary(g => g.Key, g => g.Select(i => Fields(i[1])).ToList());
        var remote = new Dictionary<string, object> { ["am.HmData"] = JsonSerializer.Serialize(data), ["am.HmSettings"] = JsonSerializer.Serialize(Fields(hmSettings)) };
        // The extra arguments come as key, value pairs; an odd count throws on the last key, and a
        // key here may overwrite am.HmData or am.HmSettings.
        for (int i = 0; i < more.Length; i += 2)
            remote[(string)more[i]] = more[i + 1];
        Remote(JsonSerializer.Serialize(remote));
    }

    /// <summary>A picture already downloaded to AdsManager's folder.</summary>
    void Pic(string name, int width = 4, int height = 4)
    {
        // The 4 x 4 default is only a header that the stub can read a size from; no pixels are
        // written.
        Directory.CreateDirectory(Path.Combine(dataPath, "hm_images"));
        File.WriteAllBytes(Path.Combine(dataPath, "hm_images", name), Png(width, height));
    }

    /// <summary>Plays the placement as GameController does; answers the shown item's id (null: none) and taps or closes it.</summary>
    static string Play(string placeId, bool tap = false)
    {
        // False means no item was shown for the place, which is why null stands for "nothing" in
        // the expected arrays.
        if (!AdsManager.Instance.StartAdAtPlace(placeId))
            return null;
        // Read before the click, because a tap may close the image or replace it with a chained
        // item.
        string id = GameObject.Find("HMImage").GetComponent<HMImageController>().imageData["hmItemId"];
        Session.Click(tap ? "HMImage" : "HMImageClose");
        Session.Frame();
        return id;
    }

    /// <summary>
    /// Coordinates are pixels on the stub's 720 x 1280 screen; each throw presses at (360, 240),
    /// drags, releases after 0.3 s and waits 0.7 s, so one throw costs 1 s of game time.
    /// </summary>
    void Throw(int times, int toX = 360, int toY = 480)
    {
        for (int i = 0; i < times; i++)
            Run("down 360 240", $"move {toX} {toY}", "wait 0.3", "up", "wait 0.7");
    }

    void PassLevel1()
    {
        // Three throws at y 8 toward x 360, 488 and 232; the tracking test expects them to log
        // ammo_used_3 and level_finished for level 1.
        Run("click BtnPlay", "wait 1");
        foreach (int x in new[] { 360, 488, 232 })
            Throw(1, x, 8);
        Run("wait 2");
    }

    /// <summary>Plays level 4 and throws every bullet away: the continue popup opens.</summary>
    void RunOutOfAmmoAtLevel4()
    {
        // Index 3 is tracked as level_id=4, so the index counts from 0. The ten throws to the
        // default target are expected to use all the ammo (ammo_used_10) without finishing the
        // level.
        DataManager.Instance.currentLevel = 3;
        Run("click BtnPlay", "wait 2");
        Throw(10);
        Run("wait 1");
    }

    bool WaitFor(string name, float seconds = 10f)
    {
        // Elapsed time grows by Session.Step per frame. A name that is already present returns
        // true without advancing a frame.
        for (float t = 0; GameObject.Find(name) == null; t += Session.Step) {
            if (t > seconds)
                return false;
            Session.Frame();
        }
        return true;
    }

    static string Events()
    {
        // Formats events as name(key=value,...) joined by spaces, e.g. "level_started(level_id=1)
        // shop_opened()". Values are turned into text with the current culture, so a double prints
        // with a comma under de-DE.
        return string.Join(" ", Analytics.events.Select(e => e.name + "(" + string.Join(",", e.parameters.Select(p => p.Key + "=" + p.Value)) + ")"));
    }

    static string[] HudBullets()
    {
        // The three HUD ammo labels, always in this order.
        return new[] { "LblBall", "LblShuriken", "LblBomb" }.Select(n => Find(n).GetComponent<Text>().text).ToArray();
    }

    [Fact]
    public void ImageAdIsDownloadedAtStartShownAfterALevelAndATapOpensItsUrl()
    {
        int port;
        // Port 0 lets the OS pick a free port; the probe is stopped at once so the HttpListener
        // below can take it.
        using (TcpListener probe = new TcpListener(IPAddress.Loopback, 0)) {
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }
        HttpListener server = new HttpListener();
        server.Prefixes.Add($"http://127.0.0.1:{port}/");
        server.Start();
        // Serves the 720 x 1280 header for /ad.png and an empty 404 for any other path, so
        // gone.png fails. server.Close makes GetContextAsync throw, which ends the loop through
        // the empty catch.
        Task.Run(async () => {
            try {
                while (true) {
                    HttpListenerContext context = await server.GetContextAsync();
                    byte[] body = context.Request.Url.AbsolutePath == "/ad.png" ? Png(720, 1280) : new byte[0];
                    context.Response.StatusCode = body.Length > 0 ? 200 : 404;
                    context.Response.OutputStream.Write(body);
                    context.Response.Close();
                }
            } catch (Exception) {
            }
        });
        try {
            // "ad" waits at p_game_over and opens a URL. "gone" points at the 404 path and is
            // expected to stay undownloaded and log the failure.
            RemoteAds("", new[] {
                $"image|hmItemId=ad;pic=ad.png;base=http://127.0.0.1:{port}/;places=p_game_over;chance=1;action=url:https://ads.example/app",
                $"image|hmItemId=gone;pic=gone.png;base=http://127.0.0.1:{port}/;places=p_alert;chance=1;action=close" });
            Launch("wait 3");
            PassLevel1();
        } finally {
            server.Close();
        }
        // The file must hold exactly the served bytes.
        Assert.Equal(Png(720, 1280), File.ReadAllBytes(AdsManager.Instance.basePath + "ad.png"));
        Assert.False(File.Exists(AdsManager.Instance.basePath + "gone.png"));
        Assert.Contains("download of http://127.0.0.1:" + port + "/gone.png failed", log);
        Assert.True(WaitFor("HMImage"));
        Assert.Equal("ad", Find("HMImage").GetComponent<HMImageController>().imageData["hmItemId"]);
        Assert.True(DataManager.Instance.adFullscreenVisible);
        // The tap opens the address after "url:" and closes the image, clearing the fullscreen
        // flag.
        Run("click HMImage", "wait 0.1");
        Assert.Contains("OpenURL: https://ads.example/app", log);
        Assert.Null(GameObject.Find("HMImage"));
        Assert.False(DataManager.Instance.adFullscreenVisible);
    }

    [Fact]
    public void CornerAdAfterALevelSitsInItsCornerSlidesInAndClosesAfterItsTime()
    {
        // The device writes decimals with a comma; the settings write them with a dot.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        Pic("corner.png", 200, 100);
        // The offset "10.0,20.0" uses a dot inside each number and a comma between them, so it
        // must be read the same way under de-DE.
        RemoteAds("c_time=2.0", new[] { "corner|hmItemId=c;pic=corner.png;chance=1;action=url:https://ads.example/c" },
            "am.Place_p_corner_game_over", "corner am.kAdsSettingsPlacePosition=3 am.kAdsSettingsPlaceAnimation=1 am.kAdsSettingsPlaceOffset=10.0,20.0");
        Launch("wait 3");
        PassLevel1();
        // The times below are counted from the frame the corner appears. It must still be there
        // 1.8 s later (0.5 + 1.3) and gone at 2.1 s (+ 0.3), which brackets c_time=2.0.
        Assert.True(WaitFor("HMCorner"));
        Assert.False(DataManager.Instance.adFullscreenVisible);
        RectTransform corner = (RectTransform)Find("HMCorner").transform;
        Assert.Equal(new Vector2(200, 100), corner.sizeDelta);
        // Before the slide it sits to the right of its final x of 250.
        Assert.True(corner.anchoredPosition.x > 250f);
        Run("wait 0.5");
        Assert.Equal(new Vector2(250, -570), corner.anchoredPosition);
        Run("wait 1.3");
        Assert.NotNull(GameObject.Find("HMCorner"));
        Run("wait 0.3");
        Assert.Null(GameObject.Find("HMCorner"));
        // Closing on its timer opens no URL.
        Assert.DoesNotContain("OpenURL", log);
    }

    [Fact]
    public void ContinueAndFreeGemsPopupsPayOnlyWhenTheVideoFinishes()
    {
        // Unity Ads with no placement IDs shows its default placement.
        Remote("{\"dm.BonusBullets\": \"0 1 1 1\", \"dm.FreeGemsBaitAfter\": 0, \"dm.FreeGemsDelay\": 1, \"am.NetworkUnity\": \"video:1 tracking\"}");
        Launch("wait 3");
        RunOutOfAmmoAtLevel4();
        // Two seconds into the video the HUD is still empty; only after four more does a bonus
        // bullet appear, so payment waits for the video's end.
        Run("click BtnFree", "wait 2");
        Assert.Equal(new[] { "0", "0", "0" }, HudBullets());
        Run("wait 4");
        Assert.Contains("1", HudBullets());
        Assert.Contains("continue_pressed(level_id=4,type=video)", Events());

        // Firing the bonus bullet ends the level, and the free-gems popup with its video icon is
        // expected 3 s later.
        Throw(1);
        Run("wait 3");
        Assert.True(Find("VideoIcon").activeInHierarchy);
        int gems = DataManager.Instance.gemsCount;
        Run("click BtnFree", "wait 6");
        // A finished video pays exactly 20 gems and closes the popup.
        Assert.Equal(gems + 20, DataManager.Instance.gemsCount);
        Assert.Null(GameObject.Find("PopupFreeGems(Clone)"));
    }

    [Fact]
    public void VideoClosedEarlyPaysNothingAndButtonsRefreshWhenNoVideoIsReady()
    {
        // The in-house network, set up for video too but with none to show, gives way to Unity Ads.
        Remote("{\"dm.FreeGemsBaitAfter\": 0, \"dm.FreeGemsDelay\": 1, \"am.NetworkRalnolor\": \"image corner video\"}");
        Launch("wait 3");
        RunOutOfAmmoAtLevel4();
        try {
            Run("click BtnFree", "wait 1");
            // Ends the video before it finishes: no bullets are paid, and BtnFree stays available.
            Advertisement.CloseVideo();
            Run("wait 1");
            Assert.Equal(new[] { "0", "0", "0" }, HudBullets());
            Assert.True(Find("BtnFree").activeInHierarchy);
            Advertisement.fill = false;
            // With no video to fill, the click hides BtnFree and shows the gem-priced alternative
            // instead.
            Run("click BtnFree");
            Assert.False(Find("BtnFree").activeInHierarchy);
            Assert.True(Find("BtnForGemsBig").activeInHierarchy);
            Advertisement.fill = true;

            Run("click BtnClose", "wait 3");
            Assert.True(Find("VideoIcon").activeInHierarchy);
            int gems = DataManager.Instance.gemsCount;
            Run("click BtnFree", "wait 1");
            Advertisement.CloseVideo();
            Run("wait 1");
            // The early close also leaves the gem count unchanged.
            Assert.Equal(gems, DataManager.Instance.gemsCount);
            Assert.Null(GameObject.Find("PopupFreeGems(Clone)"));
            // Neither early close counts as a continue.
            Assert.DoesNotContain("continue_pressed", Events());
        } finally {
            // fill is static and outlives this test, so it is restored even when an assertion
            // throws.
            Advertisement.fill = true;
        }
    }

    [Fact]
    public void LevelsContinuesShopAndPurchasesAreTrackedWithTheirParameters()
    {
        // The multiplier is written with a dot, read on a device that writes decimals with a comma.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        Remote("{\"am.NetworkUnity\": \"video:1:rewardedVideo tracking:1.5\"}");
        Launch("wait 3");
        PassLevel1();
        RunOutOfAmmoAtLevel4();
        Run("click BtnClose", "wait 3", "click BtnShop", "wait 0.5");
        // Lets the purchase behind BtnBuy0 complete, so a Transaction event is tracked.
        StoreCatalog.PayNextPurchase();
        Run("click BtnBuy0", "wait 1");
        // Set back before Events() formats the values, so the amount prints as 1.485 and not
        // 1,485.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // The order is exact: closing the popup gives continue_rejected before ammo_used_10 and
        // level_failed, and no continue_pressed appears.
        Assert.Equal("level_started(level_id=1) ammo_used_3(level_id=1) level_finished(level_id=1) level_started(level_id=4) "
            + "continue_rejected(level_id=4) ammo_used_10(level_id=4) level_failed(level_id=4) shop_opened() "
            + "Transaction(productId=com.example.game.gems100,amount=1.485,currency=USD)", Events());
    }

    [Fact]
    public void ItemsAreChosenByPlaceVersionMaxRunsAndPriority()
    {
        foreach (string pic in new[] { "x", "v", "r", "m", "l" })
            Pic(pic + ".png");
        RemoteAds("", new[] {
            "image|hmItemId=x;pic=x.png;action=close;chance=9;priority=9;places=-p_game_over",
            "image|hmItemId=v;pic=v.png;action=close;chance=9;priority=9;version=+0.9 +1.1",
            "image|hmItemId=r;pic=r.png;action=close;chance=9;priority=8;runs=3",
            "image|hmItemId=m;pic=m.png;action=close;chance=9;priority=7;max=1",
            "image|hmItemId=l;pic=l.png;action=close;chance=9" });
        Launch("wait 3");
        // Play 1: x is excluded from p_game_over by "-", v never passes its version rule, and r is
        // held back, so m (priority 7) shows. Play 2: m has used its max=1, so l shows. Plays 3
        // and 4: r (priority 8) now shows. At p_alert, x shows.
        Assert.Equal(new[] { "m", "l", "r", "r", "x" }, new[] { "p_game_over", "p_game_over", "p_game_over", "p_game_over", "p_alert" }.Select(p => Play(p)));
    }

    [Fact]
    public void ChanceCountersShareTheShowsAndStartAgainWhenAllAreSpent()
    {
        Pic("a.png");
        Pic("b.png");
        RemoteAds("", new[] { "image|hmItemId=a;pic=a.png;action=close;chance=2;priority=1", "image|hmItemId=b;pic=b.png;action=close;chance=1" });
        Launch("wait 3");
        // a (chance 2) shows twice, then b (chance 1) once. With every counter spent they all
        // start again, so a comes back.
        Assert.Equal(new[] { "a", "a", "b", "a" }, Enumerable.Range(0, 4).Select(i => Play("p_game_over")));
    }

    [Fact]
    public void TapsOpenTheUrlWithTokensChainAnImageOrPlayAPlaceThenTheItemIsDisabled()
    {
        foreach (string pic in new[] { "url", "chain", "next", "place", "alert" })
            Pic(pic + ".png");
        RemoteAds("cmpTkn=cmp;disable=1", new[] {
            "image|hmItemId=url;pic=url.png;chance=9;places=p_url;affTkn=aff;action=url:https://ads.example/?id=1",
            "image|hmItemId=chain;pic=chain.png;chance=9;places=p_chain;action=image:next",
            "image|hmItemId=next;pic=next.png;chance=9;places=p_none;action=close",
            "image|hmItemId=place;pic=place.png;chance=9;places=p_place;action=place:p_alert",
            "image|hmItemId=alert;pic=alert.png;chance=9;places=p_alert;action=close" },
            "am.Place_p_url", "image", "am.Place_p_chain", "image", "am.Place_p_place", "image");
        Launch("wait 3");
        // The item's affTkn and the settings' cmpTkn are appended as &at=aff&ct=cmp, after the
        // URL's existing ?id=1.
        Assert.Equal("url", Play("p_url", true));
        Assert.Contains("OpenURL: https://ads.example/?id=1&at=aff&ct=cmp", log);
        // image:next shows "next" in place of the tapped item, even though "next" sits only at
        // p_none.
        Assert.Equal("chain", Play("p_chain", true));
        Assert.Equal("next", Find("HMImage").GetComponent<HMImageController>().imageData["hmItemId"]);
        Run("click HMImageClose", "wait 0.1");
        // place:p_alert plays that placement and shows its item.
        Assert.Equal("place", Play("p_place", true));
        Assert.Equal("alert", Find("HMImage").GetComponent<HMImageController>().imageData["hmItemId"]);
        Run("click HMImageClose", "wait 0.1");
        // With disable=1 in the settings, each tapped item is shown no more, so all three places
        // now show nothing.
        Assert.Equal(new string[] { null, null, null }, new[] { "p_url", "p_chain", "p_place" }.Select(p => Play(p)));
    }

    [Fact]
    public void DelayAndDisableActionsHideTheItemForSomeRunsOrForGood()
    {
        Pic("d.png");
        Pic("k.png");
        RemoteAds("", new[] {
            "image|hmItemId=d;pic=d.png;chance=9;places=p_game_over;action=delay:2",
            "image|hmItemId=k;pic=k.png;chance=9;places=p_alert;action=close;close=disable" });
        Launch("wait 3");
        // Tapping d (delay:2) hides it for the next play only, and it returns on the one after.
        // The initialiser's left-to-right order sets this sequence.
        Assert.Equal(new[] { "d", null, "d" }, new[] { Play("p_game_over", true), Play("p_game_over"), Play("p_game_over") });
        // close=disable: closing k removes it for good.
        Assert.Equal(new[] { "k", null }, new[] { Play("p_alert"), Play("p_alert") });
    }

    [Fact]
    public void UnreadablePictureShowsNothing()
    {
        Directory.CreateDirectory(Path.Combine(dataPath, "hm_images"));
        // The bytes start with neither the PNG nor the JPEG signature that the stub
        // Texture2D.LoadImage checks.
        File.WriteAllText(Path.Combine(dataPath, "hm_images", "bad.png"), "not a picture");
        RemoteAds("", new[] { "image|hmItemId=bad;pic=bad.png;chance=1;action=close" });
        Launch("wait 3");
        // The unreadable item is the only candidate, yet nothing is shown and the fullscreen flag
        // stays false.
        Assert.False(AdsManager.Instance.StartAdAtPlace("p_game_over"));
        Assert.Null(GameObject.Find("HMImage"));
        Assert.False(AdsManager.Instance.adFullscreenVisible);
    }
}
