using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

public class MetaTests
{
    [Fact]
    public void MissionsOfEveryTypeCompleteInTurnAreKeptBetweenRunsAndWrap()
    {
        Game.Load();
        var player = Game.Play();
        player.lifeTime = 10f;
        Engine.Frame();
        // Each value set below meets one mission in turn: 10 s alive, 201 rpm, a spin count, then
        // one kill.
        GameManager.instance.SetMission();
        player.rpm = 201f;
        Engine.Frame();
        Assert.Equal(2, Game.Count("GameAnalytics design event: MissionComplete"));
        // This reload checks that the mission reached, the third, is kept between runs.
        Game.Load(false);
        Assert.Equal(MissionType.SpinCount, MissionManager.instance.GetCurrentMission().type);
        player = Game.Play();
        player.rpm = 6000f;
        Game.Run(0.5f);
        GameManager.instance.SetMission();
        player.killCount = 1;
        Engine.Frame();
        Assert.Equal(1, Game.Count("GameAnalytics design event: MissionComplete 3"));
        // After the third mission is complete, the list wraps back to the first type.
        Assert.Equal(MissionType.LifeTime, MissionManager.instance.GetCurrentMission().type);
    }

    [Fact]
    public void MissionChestTellsTheMissionUnlocksASkinAndSaysHowRare()
    {
        Game.Load();
        Items.firstMissionHaveSeen = true;
        var player = Game.Play();
        player.lifeTime = 10f;
        Engine.Frame();
        Game.Die();
        // The game over screen needs this long to give way to the chest popup.
        Game.Run(1.5f);
        var gui = GUiManager.instance;
        Assert.True(gui.chestPopUp.activeSelf);
        Assert.True(gui.chestSubtitle.activeSelf);
        Assert.StartsWith("Live for '10' seconds", gui.chestCompleteTxt.text);
        Assert.True(Scene.Click("openchest"));
        Game.Run(1.5f);
        var item = SkinController.instance.lastOpenedSkin;
        Assert.True(item.IsUnlocked());
        Assert.Same(item.skin.sprite, gui.spinnerInChest.sprite);
        Assert.Equal(item.rarenessFillImage.fillAmount, gui.chestRareFillImage.fillAmount);
        Assert.NotEqual("", gui.chestRareTxt.text);
        Assert.True(Scene.Click("collect"));
        Assert.False(gui.chestPopUp.activeSelf);
    }

    [Fact]
    public void ChestSaysHowRareBySkinAndUnlockedAllWhenNoneIsLeft()
    {
        // Each case pairs a skin id with its rareness text; 5/6 and 18/19 fall on either side of a
        // change in text.
        var cases = new[] { Tuple.Create(5, "Nice piece, play more for better ones"), Tuple.Create(6, "Ooh, what a good looking piece!!"),
            Tuple.Create(13, "What a chance, it is fantastic!!"), Tuple.Create(18, "You should play a lottery. Such a rare piece"),
            Tuple.Create(19, "You are so lucky. This is a very rare piece") };
        foreach (var c in cases)
        {
            Game.Load();
            // For Item1 = 5 this stores "_1_2_3_4_6_…_22_", so every skin but that one is
            // unlocked.
            PlayerPrefs.SetString("bannedUserIds", "_" + string.Join("_", Enumerable.Range(1, 22).Where(id => id != c.Item1)) + "_");
            Game.Load(false);
            GUiManager.instance.SetChestPopUp(true, PackOpenType.packForTime);
            Scene.Click("openchest");
            Game.Run(1.5f);
            Assert.Equal(c.Item1, SkinController.instance.lastOpenedSkin.skin.skinId);
            Assert.Equal(c.Item2, GUiManager.instance.chestRareTxt.text);
        }
        // The last case opened the only locked skin, so this chest has nothing left to give.
        GUiManager.instance.SetChestPopUp(true, PackOpenType.packForTime);
        Scene.Click("openchest");
        Game.Run(1.5f);
        Assert.True(GUiManager.instance.unlockedAllTxt.gameObject.activeInHierarchy);
        Assert.False(GUiManager.instance.chestRareTxt.gameObject.activeInHierarchy);
    }

    [Fact]
    public void RarenessDrawUnlocksEachLockedSkinOnceThenNone()
    {
        Game.Load();
        // Skins 1 to 4 are not in the draw here, so 18 draws must open 5 to 22, each exactly once.
        var opened = Enumerable.Range(0, 18).Select(i =>
        {
            SkinController.instance.GivePackKey();
            return SkinController.instance.lastOpenedSkin.skin.skinId;
        }).ToList();
        Assert.Equal(Enumerable.Range(5, 18), opened.OrderBy(id => id));
        // Each opened id is appended in draw order after the "_1_" that every fresh install starts
        // with.
        Assert.Equal("_1_" + string.Join("_", opened) + "_", Items.unlockedSkinIds);
        SkinController.instance.GivePackKey();
        // The 19th draw finds nothing, logs once and leaves no last skin.
        Assert.Null(SkinController.instance.lastOpenedSkin);
        Assert.Equal(1, Game.Count("all skins unlocked"));
    }

    [Fact]
    public void SocialButtonsOpenThePageAndUnlockAfterASecondSelectedSkinIsKeptAndKeyCUnlocks()
    {
        Game.Load();
        Assert.True(Scene.Click("skin 2 twitter"));
        Assert.True(Scene.Click("skin 3 youtube"));
        Assert.True(Scene.Click("skin 4 facebook"));
        Assert.Equal(3, Game.Count("OpenURL: https://"));
        // A skin unlocked by a social button cannot be selected until a second has passed.
        Assert.False(Scene.Click("skin 2 select"));
        Game.Run(1.1f);
        Assert.True(Scene.Click("skin 2 select"));
        Assert.Equal("skin2", SkinController.instance.skinImageOnMenu.sprite.name);
        Assert.True(Scene.Click("skin 1 select"));
        Assert.True(Scene.Click("skin 3 select"));
        Game.Load(false);
        Assert.Equal(3, GameManager.instance.selectedSkin.skin.skinId);
        Assert.Equal("skin3", Game.Play().sprite.sprite.name);
        var unlocked = Items.unlockedSkinIds;
        // Key C unlocks one more skin and appends its id to the list.
        Engine.PressKey(KeyCode.C);
        Engine.Frame();
        Assert.Equal(unlocked + SkinController.instance.lastOpenedSkin.skin.skinId + "_", Items.unlockedSkinIds);
    }

    [Fact]
    public void SkinArrowsWrapBothWaysAndGoOnFromTheKeptSkin()
    {
        Game.Load();
        // From the first skin, going back wraps to skin5; three steps forward then give 1, 2, 3.
        Assert.True(Scene.Click("prevskin"));
        Assert.Equal("skin5", SkinManager.instance.skinImage.sprite.name);
        Scene.Click("nextskin");
        Scene.Click("nextskin");
        Scene.Click("nextskin");
        Assert.Equal("skin3", SkinManager.instance.skinImage.sprite.name);
        Game.Load(false);
        Assert.Equal("skin3", SkinManager.instance.skinImage.sprite.name);
        Scene.Click("nextskin");
        Assert.Equal("skin4", SkinManager.instance.skinShadowImage.sprite.name);
    }

    [Fact]
    public void FreePackOpensWithServerTimeCountsDownFromFourHoursAndKeepsTheNextTime()
    {
        Game.Load();
        // RunUntil gives the reply from the local time server real time to arrive.
        Game.RunUntil(() => Scene.freePack.infoText.text == "Open Pack");
        Assert.True(Scene.Click("freepack"));
        Assert.True(GUiManager.instance.chestPopUp.activeSelf);
        Assert.Equal("Get your gift every 4 hours", GUiManager.instance.chestCompleteTxt.text);
        Engine.Frame();
        Assert.Equal("03:59:59", Scene.freePack.infoText.text);
        Game.Run(1f);
        Assert.Equal("03:59:58", Scene.freePack.infoText.text);
        Game.Load(false);
        Game.RunUntil(() => Scene.freePack.infoText.text != "No Connection");
        // Real time passes while the scene reloads, so only the leading digits are fixed.
        Assert.StartsWith("03:59:5", Scene.freePack.infoText.text);
    }

    [Fact]
    public void FreePackSaysNoConnectionAndStaysShutWithoutTheTimeServer()
    {
        Thread.Sleep(200);
        Engine.Frame();
        // No time server answers on 127.0.0.2.
        Game.Load(true, "127.0.0.2");
        Game.RunUntil(() => false);
        Assert.Equal("No Connection", Scene.freePack.infoText.text);
        Engine.Pause(true);
        // While the time is unknown, no free-pack reminder is scheduled.
        Assert.Equal(0, Game.Count("Come back for free pack!, 60,"));
        Assert.True(Scene.Click("freepack"));
        Assert.False(GUiManager.instance.chestPopUp.activeSelf);
        var gone = Scene.freePack;
        // The reference from the earlier scene keeps its last text after a reload.
        Game.Load();
        Game.RunUntil(() => Scene.freePack.infoText.text == "Open Pack");
        Assert.Equal("Open Pack", Scene.freePack.infoText.text);
        Assert.Equal("No Connection", gone.infoText.text);
        // Binding port 123 here gives a socket that receives the request and never answers;
        // TimeManager must close its client within 20 s, after which Client reads null.
        using (new UdpClient(new IPEndPoint(IPAddress.Parse("127.0.0.3"), 123)))
        {
            Game.Load(true, "127.0.0.3");
            var socket = (UdpClient)typeof(TimeManager).GetField("client", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(TimeManager.instance);
            Game.RunUntil(() => socket.Client == null, 20f);
            Assert.Null(socket.Client);
        }
    }

    [Fact]
    public void RewardedVideoShowsWhenAvailableAndStartsAGameWith400MoreRpm()
    {
        Game.Load();
        Assert.True(GUiManager.instance.videoBtn.activeSelf);
        Assert.True(Scene.Click("video"));
        Assert.Equal(GameState.InGame, GameManager.instance.gameState);
        // With 400 added, 500 means the game started from 100.
        Assert.Equal(500f, GameManager.instance.myPlayer.rpm);
    }

    [Fact]
    public void PauseSchedulesComeBackNotificationsKeepsTheirIdsAndResumeCancelsThem()
    {
        Game.Load();
        Game.RunUntil(() => Scene.freePack.infoText.text == "Open Pack");
        Engine.Pause(true);
        Assert.Equal(1, Game.Count("ScheduleLocalNotification(spinner.io, Come back for free pack!, 86400, 1,"));
        Assert.Equal(1, Game.Count("ScheduleLocalNotification(spinner.io, Come back for free pack!, 259200, 2,"));
        Engine.Pause(false);
        Assert.Equal(1, Game.Count("cancelLocalNotification(1)"));
        Assert.Equal(1, Game.Count("cancelLocalNotification(2)"));
        Assert.False(PlayerPrefs.HasKey("NotifIDs"));
        Scene.Click("freepack");
        Engine.Pause(true);
        // 14460 = 4 × 3600 + 60: the reminder now waits out the pack's four hours.
        Assert.Equal(1, Game.Count("Come back for free pack!, 14460,"));
        // The three scheduled ids are stored joined by '-'.
        Assert.Equal("3-4-5", PlayerPrefs.GetString("NotifIDs"));
        Game.Load(false);
        // A new launch cancels every stored id.
        Assert.Equal(3, Game.Count("cancelLocalNotification("));
    }

    [Fact]
    public void RateUsAsksFromTheThirdLaunchOnceARunAndTheAnswerDecidesLaterRuns()
    {
        Game.Load();
        Items.firstMissionHaveSeen = true;
        // newRun reloads without wiping prefs and so counts as one more launch.
        Func<bool, bool> asksAtGameOver = newRun =>
        {
            if (newRun) Game.Load(false);
            Game.Play();
            Game.Die();
            Game.Run(1.5f);
            return RateUs.instance.androidPopUp.activeInHierarchy;
        };
        // Launches one and two never ask; from the third, the game asks once per run.
        Assert.False(asksAtGameOver(false));
        Assert.False(asksAtGameOver(true));
        Assert.True(asksAtGameOver(true));
        // "No" stops asking for the rest of the run, "later" asks again next launch, and "yes"
        // opens the store and stops asking.
        Assert.True(Scene.Click("rateno"));
        Assert.False(asksAtGameOver(false));
        Assert.True(asksAtGameOver(true));
        Assert.True(Scene.Click("ratelater"));
        Assert.True(asksAtGameOver(true));
        Assert.True(Scene.Click("rateyes"));
        Assert.Equal(1, Game.Count("OpenURL: https://play.google.com/"));
        Assert.False(asksAtGameOver(true));
    }

    [Fact]
    public void SignedOutUnlocksWarnTwiceAndRestoreAsksToSignIn()
    {
        Game.Load();
        Scene.Click("skin 2 twitter");
        Scene.Click("skin 3 youtube");
        Scene.Click("skin 4 facebook");
        // Three unlocks while signed out give only two warnings.
        Assert.Equal(2, Game.Count("Popup RESTORE: Login to iCloud on settings app if you wish to access"));
        Assert.True(Scene.Click("restore"));
        Assert.Equal(1, Game.Count("Popup RESTORE: Login to iCloud on settings app if you wish to restore"));
    }

    [Fact]
    public void SignedInUnlocksAreStoredLongerCloudListIsTakenOthersOverwritten()
    {
        const string key = "pre_miumS_kins01";
        Game.Load();
        var cloud = iCloudManager.Instance;
        // The cloud copy is emptied first, so signing in pushes the local "_1_".
        cloud.ChangeOnAnotherDevice(key, "");
        cloud.SignIn();
        Assert.Equal("_1_", cloud.Stored(key));
        Scene.Click("skin 2 twitter");
        Assert.Equal("_1_2_", cloud.Stored(key));
        // A cloud list that adds ids is taken over the local one and unlocks those skins.
        cloud.ChangeOnAnotherDevice(key, "_1_2_5_6_");
        Assert.Equal("_1_2_5_6_", Items.unlockedSkinIds);
        Assert.Contains("skin 6 select", Scene.Pressable());
        // A shorter list and a list of other ids, even a longer one, are overwritten with the
        // local one.
        cloud.ChangeOnAnotherDevice(key, "_1_2_");
        Assert.Equal("_1_2_5_6_", cloud.Stored(key));
        cloud.ChangeOnAnotherDevice(key, "_7_8_9_10_11_");
        Assert.Equal("_1_2_5_6_", cloud.Stored(key));
        Assert.Equal("_1_2_5_6_", Items.unlockedSkinIds);
    }

    [Fact]
    public void FacebookPageAndAdTestSuiteButtonsOnlyOnScreen()
    {
        Game.Load();
        Assert.True(Scene.Click("facebook"));
        Assert.Equal(1, Game.Count("OpenURL: https://social.example/game-page/"));
        Assert.True(Scene.Click("testads"));
        Assert.Equal(1, Game.Count("Heyzap: mediation test suite"));
        // Boost is only on screen during play, and the menu buttons are gone once play starts.
        Assert.False(Scene.Click("boost"));
        Game.Play();
        Assert.False(Scene.Click("facebook"));
        Assert.False(Scene.Click("openchest"));
    }
}
