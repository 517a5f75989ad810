// The pages around the field (level up, unlock, free upgrade, reward popup, career, purchase, VIP,
// offline, quit, rate, loading and the small effects) and the timers of GameClock, played past the
// tutorial from the start's paths.
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using K = DataManger.DataKey;

public class SystemTests
{
    static DataManger Data => DataManger.Instance;
    static int Diamonds => Data.GetInt(K.Diamond);
    static double Gold => Data.GetBigNumber(K.Gold).TryGetDouble();
    /// <summary>
    /// A page counts as shown when a line of the screen dump starts with its name and a space, so
    /// Shows("Offline") does not match a line that starts with Offine_t_n.
    /// </summary>
    static bool Shows(string page) => Game.Screen().Split('\n').Any(l => l.StartsWith(page + " "));
    /// <summary>
    /// Builds the saved knife list with locations counted from 1; Knives(1, 1) gives
    /// [{"Location":1,"level":1,"isInSquare":false},{"Location":2,"level":1,"isInSquare":false}].
    /// </summary>
    static string Knives(params int[] levels) =>
        "[" + string.Join(",", levels.Select((l, i) => "{\"Location\":" + (i + 1) + ",\"level\":" + l + ",\"isInSquare\":false}")) + "]";
    /// <summary>
    /// Ticks of the UTC time that many seconds back; Ago(600) is ten minutes ago and is used to
    /// seed saved timestamps.
    /// </summary>
    static long Ago(double seconds) => DateTime.UtcNow.AddSeconds(-seconds).Ticks;
    /// <summary>Clicks with the device's billing switched to paid, then waits for its answer.</summary>
    static void ClickPaid(string path, float wait)
    {
        // The finally puts the switch back even when the click throws, so every later click is
        // answered as unpaid again.
        Android.UnityPlayerActivity.Paid = true;
        try { Game.Click(path); Game.Wait(wait); }
        finally { Android.UnityPlayerActivity.Paid = false; }
    }
    /// <summary>
    /// Sends the message to the object named UnityHandler, as the device would, then runs one frame
    /// before returning.
    /// </summary>
    static void Send(string method, string arg) { PlayerLoop.SendMessage("UnityHandler", method, arg); PlayerLoop.Frame(); }

    /// <summary>
    /// Boots at tutorial step 18 with 500 diamonds. The pairs in more come after these defaults,
    /// and a later pair wins, as the 4-diamond boot of the free upgrade test shows.
    /// </summary>
    static void BootPlaying(params (string, object)[] more) =>
        Game.Boot(new (string, object)[] { ("TutorialStep", 18), ("FirstIn", 0), ("Diamond", 500) }.Concat(more).ToArray());

    [Fact]
    public void LevelUpGivesItsRewardsAndANewFieldBehindACurtain()
    {
        // Level 4 with 24 experience and two level-1 knives: one merge is enough to reach level 5.
        BootPlaying(("Level", 4), ("Exp", 24), ("MaxShurikenLevel", 2), ("Shurikens", Knives(1, 1)));
        // Dropping a knife on a knife of the same level in another slot merges them, and the level
        // rises at once, before any wait.
        Game.Drag("Main/MainSlot/1/DartsIcon", "Main/MainSlot/0/DartsIcon");
        Assert.Equal(5, Data.GetInt(K.Level));
        Game.Wait(1.5f);
        Assert.Equal("VLevelUp", UIManger.Instance.CurrentView);
        string screen = Game.Screen();
        Assert.Contains("New Plant +1", screen);
        Assert.Contains("Diamond x5", screen);
        Game.Wait(2);
        // After the further 2 s wait, the claim adds the listed 5 diamonds (500 to 505) and starts
        // the EFF_GOT effect.
        Game.Click("LevelUp/LevelUp_Claim");
        Assert.Equal(505, Diamonds);
        Assert.True(Shows("EFF_GOT"));
        Game.Wait(1);
        // One second after the claim the Main_interlude curtain covers the field. Three seconds
        // later it and the effect are gone, and the field's background is bg3_2.
        Assert.True(Shows("Main_interlude"));
        Game.Wait(3);
        Assert.False(Shows("Main_interlude"));
        Assert.False(Shows("EFF_GOT"));
        Assert.Contains("url=ui://plane/bg3_2", Game.Screen());
        Assert.Equal("Main", UIManger.Instance.CurrentView);
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void UnlockShowsOnlyForANewTopKnifeLevel()
    {
        BootPlaying(("Level", 10), ("MaxShurikenLevel", 3), ("Shurikens", Knives(2, 2, 3, 3)));
        // Two level-2 knives make level 3, which is not above the saved top of 3, so no unlock
        // page opens.
        Game.Drag("Main/MainSlot/1/DartsIcon", "Main/MainSlot/0/DartsIcon");
        Game.Wait(2);
        Assert.Equal("Main", UIManger.Instance.CurrentView);
        // Two level-3 knives make level 4, which is above the top, so the unlock page opens and
        // the saved top becomes 4.
        Game.Drag("Main/MainSlot/3/DartsIcon", "Main/MainSlot/2/DartsIcon");
        Game.Wait(1);
        Assert.Equal("VUnlock", UIManger.Instance.CurrentView);
        // At first the close button can't be clicked and Game.Click throws; after 2 s it works and
        // the page reads LV.04.
        Assert.Throws<InvalidOperationException>(() => Game.Click("Unlock/Unlock_CloseDown"));
        Game.Wait(2);
        Assert.Contains("T3 text \"LV.04\"", Game.Screen());
        Game.Click("Unlock/Unlock_CloseDown");
        Game.Wait(1);
        Assert.Equal("Main", UIManger.Instance.CurrentView);
        Assert.Equal(4, Data.GetInt(K.MaxShurikenLevel));
        Assert.Empty(PlayerLoop.Errors);
    }

    /// <summary>Buys knives until the free upgrade offers itself; returns the level it would give.</summary>
    static int BuyUntilFreeUpgrade()
    {
        // Buys at most eight times, and the loop stops as soon as the free upgrade page is
        // current. The assert below fails the test if the page never came.
        for (int i = 0; i < 8 && UIManger.Instance.CurrentView != "VFreeUpgrade"; i++)
            Game.Click("Main/BTBuyDarts");
        Assert.Equal("VFreeUpgrade", UIManger.Instance.CurrentView);
        Game.Wait(1);
        // The offered level is the slot's current level plus the number in FreeUpgradeTitle2; for
        // example, a level-3 slot whose title reads 2 would be offered level 5.
        return Game.UI<VFreeUpgrade>().slot.data.level + int.Parse(Game.UI<VFreeUpgrade>().Self.GetChild("FreeUpgradeTitle2").asTextField.text);
    }

    /// <summary>
    /// Sets level 10 and top knife level 8 on top of BootPlaying's defaults; pairs passed in more
    /// override these, since a later pair wins.
    /// </summary>
    static void BootForFreeUpgrade(params (string, object)[] more) =>
        BootPlaying(new (string, object)[] { ("Level", 10), ("MaxShurikenLevel", 8), ("Gold", "1|3") }.Concat(more).ToArray());

    [Fact]
    public void FreeUpgradeByDiamondsNeedsFive()
    {
        // With 4 diamonds, one short of the price of 5, the jewel button opens the purchase page,
        // takes nothing and leaves the slot below the offered level.
        BootForFreeUpgrade(("Diamond", 4));
        int level = BuyUntilFreeUpgrade();
        Game.Click("FreeUpgrade/FreeUpgrade_BT_jewel");
        Assert.Equal("VPurchase", UIManger.Instance.CurrentView);
        Assert.Equal(4, Diamonds);
        Assert.NotEqual(level, Game.UI<VFreeUpgrade>().slot.data.level);

        // After a fresh boot with 500 diamonds, the jewel button takes 5 (leaving 495), sets the
        // slot and the saved knife list to the offered level and counts one free upgrade.
        BootForFreeUpgrade();
        level = BuyUntilFreeUpgrade();
        Game.Click("FreeUpgrade/FreeUpgrade_BT_jewel");
        Game.Wait(1);
        Assert.Equal(495, Diamonds);
        Assert.Equal("Main", UIManger.Instance.CurrentView);
        Assert.Equal(level, Game.UI<VFreeUpgrade>().slot.data.level);
        Assert.Contains("\"level\":" + level, Data.GetString(K.Shurikens));
        Assert.Equal(1, Data.GetInt(K.FreeUpgradeTimes));
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void FreeUpgradeByVideoOnlyWhenWatched()
    {
        BootForFreeUpgrade();
        int level = BuyUntilFreeUpgrade();
        // Pressing Escape 0.3 s into the video leaves it unwatched, so the page stays and the
        // day's count stays 0.
        Game.Click("FreeUpgrade/FreeUpgrade_BT_WatchADS");
        Game.Wait(0.3f);
        PlayerLoop.PressKey(KeyCode.Escape);
        Game.Wait(1.5f);
        Assert.Equal("VFreeUpgrade", UIManger.Instance.CurrentView);
        Assert.Equal(0, Data.GetInt(K.FreeUpgradeTimes));
        // the device pauses the game while a video shows: no offline gold for that pause
        Game.Click("FreeUpgrade/FreeUpgrade_BT_WatchADS");
        Send("Handle", "onPause");
        // This pause lasts 70 s, which after a plain pause brings the offline page. Here only the
        // upgrade follows: Main, one free upgrade, and diamonds still at 500.
        Game.Wait(70);
        Send("Handle", "onResume");
        Game.Wait(1);
        Assert.Equal("Main", UIManger.Instance.CurrentView);
        Assert.Equal(1, Data.GetInt(K.FreeUpgradeTimes));
        Assert.Equal(500, Diamonds);
        Assert.Equal(level, Game.UI<VFreeUpgrade>().slot.data.level);
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void FreeUpgradeRestsAfterFiveADay()
    {
        // Five free upgrades are already used, the last one ten minutes ago, so eight buys never
        // bring the page and the count stays 5.
        BootForFreeUpgrade(("FreeUpgradeTimes", 5), ("LastFreeUpgradeTime", Ago(600)));
        for (int i = 0; i < 8; i++)
            Game.Click("Main/BTBuyDarts");
        Assert.Equal("Main", UIManger.Instance.CurrentView);
        Assert.Equal(5, Data.GetInt(K.FreeUpgradeTimes));
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void RewardPopupChainsItsRewardsOneByOne()
    {
        BootPlaying();
        // Rewards are queued on the popup directly and then shown. Each claim on n0 gives the
        // current reward and brings up the next one.
        VRewardPropup popup = Game.UI<VRewardPropup>();
        // Queue order sets display order: the 7 diamonds show first (x7), then the 30 s speed-up
        // (SUPER CUT).
        popup.SetRewardList(VRewardPropup.RewardType.Diamond, 7, Main.SenderType.Daily);
        popup.SetRewardList(VRewardPropup.RewardType.SpeedUp, 30, Main.SenderType.Daily);
        popup.HandleRewardList();
        UIManger.Instance.Show<VRewardPropup>();
        Game.Wait(1);
        Assert.Contains("T1 text \"x7\"", Game.Screen());
        Game.Click("Popup/n0");
        Assert.Equal(507, Diamonds);
        Game.Wait(1);
        Assert.Contains("T11 text \"SUPER CUT\"", Game.Screen());
        Game.Click("Popup/n0");
        Game.Wait(1);
        Assert.True(GameClock.Instance.IsSpeedUp);
        // The speed-up starts at 30 s, and about a second of waiting has passed by this check,
        // hence the range of 28 to 30.
        Assert.InRange(GameClock.Instance.speedClockTime, 28, 30);

        // an upgrade's bonus only tells of itself: the popup gives nothing more
        popup.SetUpgradeReward(VRewardPropup.RewardType.Up_Discount, 0.1f);
        // CheckNeed shows the queued upgrade notice. Claiming it returns to Main, and diamonds
        // stay at 507.
        popup.CheckNeed();
        Game.Wait(1);
        Assert.Contains("T11 text \"KNIVES DISCOUNT\"", Game.Screen());
        Game.Click("Popup/n0");
        Game.Wait(1);
        Assert.Equal("Main", UIManger.Instance.CurrentView);
        Assert.Equal(507, Diamonds);
        Assert.Empty(PlayerLoop.Errors);
    }

    /// <summary>
    /// Index 0 is the track playing from boot; index 1 plays while a speed-up runs, as the boost
    /// test checks.
    /// </summary>
    static AudioSource Music(int i) => SoundManager.Instance.MusicSources[i];
    /// <summary>
    /// Finds a sound source by its GameObject name; List.Find returns null when none matches.
    /// </summary>
    static AudioSource Sound(string name) => SoundManager.Instance.SoundSources.Find(s => s.gameObject.name == name);

    [Fact]
    public void CareerShowsStatsAndItsSwitchesSilenceTheGame()
    {
        BootPlaying(("Level", 3), ("Exp", 5));
        Assert.True(Music(0).isPlaying);
        Game.Click("Main/MainGradeEXP");
        Game.Wait(1);
        Assert.Equal("VCareer", UIManger.Instance.CurrentView);
        // Only the text after the Career component is searched, so the grade 3 matched is the
        // career page's own.
        Assert.Contains("grade_n text \"3\"", Game.Screen().Split("Career com")[1]);
        // Turning music off saves MusicSwitch as false and stops the playing track, and a track
        // started afterwards stays silent too.
        Game.Click("Career/Career_SETTING/Setting_ICON_OnMusic");
        Assert.False(Data.GetBool(K.MusicSwitch, true));
        Assert.False(Music(0).isPlaying);
        SoundManager.Instance.StartBGM("bgm_speed");
        Game.Wait(0.1f);
        Assert.False(Music(1).isPlaying);

        // With sound off, a played sound stays silent. Switching sound back on does not replay it,
        // but the next PlayingSound call does.
        Game.Click("Career/Career_SETTING/Setting_ICON_OnSound");
        Assert.False(Data.GetBool(K.SoundSwitch, true));
        SoundManager.Instance.PlayingSound("button");
        Game.Wait(0.1f);
        Assert.False(Sound("button").isPlaying);
        Game.Click("Career/Career_SETTING/Setting_ICON_OffSound");
        Assert.False(Sound("button").isPlaying);
        SoundManager.Instance.PlayingSound("button");
        Game.Wait(0.1f);
        Assert.True(Sound("button").isPlaying);

        // The music switch is saved, so after the restart the music stays off and the career page
        // shows the Off icon until it is clicked.
        Game.Restart();
        Assert.False(Music(0).isPlaying);
        Game.Click("Main/MainGradeEXP");
        Game.Wait(1);
        Assert.Contains("Setting_ICON_OffMusic", Game.Screen());
        Game.Click("Career/Career_SETTING/Setting_ICON_OffMusic");
        Assert.True(Music(0).isPlaying);
        Game.Click("Career/CareerClose");
        Game.Wait(1);
        Assert.Equal("Main", UIManger.Instance.CurrentView);
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void PacksAreRefusedByBillingUnlessItPays()
    {
        BootPlaying();
        Game.Click("Main/Main_Pay/BTPay");
        Game.Wait(1);
        VPurchase page = Game.UI<VPurchase>();
        // the device answers at the next frame, which a finger's click already runs: the click's own
        // handler shows the lock before the answer
        GObjectAt(page, "Pur_pay3").onClick.Call();
        // The handler grays the chosen pack and makes Pur_pay1 untouchable. The device's refusal
        // arrives within 0.1 s and lifts both.
        Assert.True(GObjectAt(page, "Pur_pay3").grayed);
        Assert.False(GObjectAt(page, "Pur_pay1").touchable);
        Game.Wait(0.1f);
        Assert.False(GObjectAt(page, "Pur_pay3").grayed);
        Assert.True(GObjectAt(page, "Pur_pay1").touchable);
        // An unpaid click leaves the diamonds at 500. A paid click adds 560 (to 1060) and leaves
        // the pack touchable.
        Game.Click("Purchase/Pur_pay3");
        Assert.Equal(500, Diamonds);
        ClickPaid("Purchase/Pur_pay3", 0.1f);
        Assert.Equal(1060, Diamonds);
        Assert.True(GObjectAt(page, "Pur_pay3").touchable);
        Game.Click("Purchase/Purchase_Close");
        Game.Wait(1);
        Assert.Equal("Main", UIManger.Instance.CurrentView);
        Assert.Empty(PlayerLoop.Errors);
    }

    /// <summary>
    /// Looks up a direct child of the page's root component by name.
    /// </summary>
    static FairyGUI.GObject GObjectAt(PageBase page, string name) => page.Self.GetChild(name);

    [Fact]
    public void TheOfferCountsDownItsTwoPhasesAndThePageFollows()
    {
        // The offer stamp is set 20 s short of a day ago with phase type 1, so the first phase has
        // only seconds left when the page opens.
        BootPlaying(("LTOTime", Ago(86400 - 20)), ("LTOTimeType", 1));
        Game.Click("Main/Main_Pay/BTPay");
        Game.Wait(1);
        Assert.Contains("Purchase com c1=0", Game.Screen());
        Assert.Matches("Purchase_t3 text \"00:00:1[0-4]\"", Game.Screen());
        // An unpaid buy changes nothing: diamonds stay at 500 and the offer flag stays true.
        Game.Click("Purchase/n28/Purchase_BT_up");
        Game.Wait(0.1f);
        Assert.Equal(500, Diamonds);
        Assert.True(Data.GetBool(K.IsShowLTO, true));
        // After 15 s the first phase runs out: the page switches to c1=1, the type becomes 0 and
        // the offer flag is cleared.
        Game.Wait(15);
        Assert.Contains("Purchase com c1=1", Game.Screen());
        Assert.Equal(0, Data.GetInt(K.LTOTimeType, 1));
        Assert.False(Data.GetBool(K.IsShowLTO, true));

        // Moves the stamp to 12 s before the LTORestoreTime hours of rest end. After the restart
        // the page is still at c1=1, and 7 s later the offer is back as type 1 with more than
        // 86000 s left.
        Data.SetDateTime(K.LTOTime, new DateTime(Ago(GameParameter.LTORestoreTime * 3600 - 12)));
        Game.Restart();
        Game.Click("Main/Main_Pay/BTPay");
        Game.Wait(1);
        Assert.Contains("Purchase com c1=1", Game.Screen());
        Game.Wait(7);
        Assert.Contains("Purchase com c1=0", Game.Screen());
        Assert.Equal(1, Data.GetInt(K.LTOTimeType));
        Assert.True(GameClock.Instance.LtoLeftTime > 86000);

        // A paid buy adds 180 diamonds (500 to 680), ends the offer (type 0) and opens the reward
        // popup for 48 hours of earnings.
        ClickPaid("Purchase/n28/Purchase_BT_up", 1);
        Assert.Equal(680, Diamonds);
        Assert.Equal(0, Data.GetInt(K.LTOTimeType, 1));
        Assert.Equal("VRewardPropup", UIManger.Instance.CurrentView);
        Assert.Contains("48 HOURS EARNINGS", Game.Screen());
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void MembershipIsRefusedByBillingUnlessItPays()
    {
        BootPlaying(("Level", 10));
        // Slot count before the purchase; a paid membership must add exactly one slot.
        int slots = Main.MaxLocation;
        // the game shows no way to the member page (its button is hidden), so it is opened as its callers do
        UIManger.Instance.Show<VVIP>();
        Game.Wait(1);
        // Calling the handler directly shows the gray lock before the device answers. The refusal
        // un-grays the button within 0.1 s, and an unpaid click changes nothing.
        Game.UI<VVIP>().SubscribeBtn.onClick.Call();
        Assert.True(Game.UI<VVIP>().SubscribeBtn.grayed);
        Game.Wait(0.1f);
        Game.Click("Member/Member_BT_PER");
        Assert.False(Game.UI<VVIP>().SubscribeBtn.grayed);
        Assert.False(Data.GetBool(K.VIP));
        // Once paid, VIP is saved as true, one slot is added and the subscribe button stops taking
        // touches.
        ClickPaid("Member/Member_BT_PER", 0.1f);
        Assert.True(Data.GetBool(K.VIP));
        Assert.Equal(slots + 1, Main.MaxLocation);
        Assert.False(Game.UI<VVIP>().SubscribeBtn.touchable);
        // Closing the page brings a MANAGER REWARDS popup 2 s later, and its claim adds 20
        // diamonds (500 to 520).
        Game.Click("Member/MemberClose");
        Game.Wait(2);
        Assert.Contains("MANAGER REWARDS", Game.Screen());
        Game.Click("Popup/n0");
        Assert.Equal(520, Diamonds);
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void OfflineGoldAfterARestartOnceAndTripledByAWatchedVideo()
    {
        // Four level-5 knives and the "1|1" gold save, which reads back as 1000 gold, as the
        // loading test asserts.
        BootPlaying(("Gold", "1|1"), ("Shurikens", Knives(5, 5, 5, 5)));
        Assert.False(Shows("Offline"));
        // One day's offline amount: 4 × 23.4 × 86400 × 0.6 = 4,852,224. That is the +4.85M the
        // page shows after two days away.
        double perDay = 4 * 23.4 * 86400 * 0.6;

        // An absence of 30 s brings no offline page, while two days does.
        Data.SetDateTime(K.LastOnlineTime, new DateTime(Ago(30)));
        Game.Restart();
        Assert.False(Shows("Offline"));

        Data.SetDateTime(K.LastOnlineTime, new DateTime(Ago(2 * 86400)));
        Game.Restart();
        Assert.Contains("Offine_t_n text \"+4.85M\"", Game.Screen());
        Assert.Contains("n9 text \"x3.0\"", Game.Screen());
        // Escaping the video keeps the page, and closing it then adds only the shown amount, for a
        // total of 1000 + 4,852,224.
        Game.Click("Offline/Offine_BT_WatchADS");
        Game.Wait(0.3f);
        PlayerLoop.PressKey(KeyCode.Escape);
        Game.Wait(1.5f);
        Assert.Equal("VOffline", UIManger.Instance.CurrentView);
        Game.Click("Offline/OffineClose");
        Game.Wait(2);
        Assert.Equal(1000 + perDay, Gold, 0);

        Data.SetDateTime(K.LastOnlineTime, new DateTime(Ago(2 * 86400)));
        Game.Restart();
        // A watched video closes the page and adds three times the amount, per the x3.0 shown:
        // 1000 + 4,852,224 + 3 × 4,852,224.
        Game.Click("Offline/Offine_BT_WatchADS");
        Game.Wait(2);
        Assert.Equal("Main", UIManger.Instance.CurrentView);
        Assert.Equal(1000 + 4 * perDay, Gold, 0);
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void OfflineGoldAfterAPauseButNotAfterAVideo()
    {
        BootPlaying(("Gold", "1|1"), ("Shurikens", Knives(5, 5, 5, 5)));
        // A 30 s pause brings no offline page, while a 70 s pause does.
        Send("Handle", "onPause");
        Game.Wait(30);
        Send("Handle", "onResume");
        Game.Wait(1);
        Assert.False(Shows("Offline"));

        Send("Handle", "onPause");
        Game.Wait(70);
        Send("Handle", "onResume");
        Game.Wait(1);
        Assert.Equal("VOffline", UIManger.Instance.CurrentView);
        Game.Click("Offline/OffineClose");
        Game.Wait(2);
        // The 70 s pause yields 4 × 23.4 × 70 = 6552 gold, for 7552 in all.
        Assert.Equal(1000 + 4 * 23.4 * 70, Gold, 0);

        Send("Handle", "onPause");
        Game.Wait(70);
        Send("Handle", "onResume");
        Game.Wait(1);
        // The pause while the video plays brings no second offline page, and the expected total is
        // 1000 + 3 × 6552 = 20656.
        Game.Click("Offline/Offine_BT_WatchADS");
        Send("Handle", "onPause");
        Game.Wait(70);
        Send("Handle", "onResume");
        Game.Wait(2);
        Assert.Equal("Main", UIManger.Instance.CurrentView);
        Assert.Equal(1000 + 4 * 23.4 * 70 * 3, Gold, 0);
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void TheBackKeyOnMainAsksBeforeQuitting()
    {
        BootPlaying(("Gold", "1|1"));
        // Buying one knife first, so the save file checked at the end holds a knife list.
        Game.Click("Main/BTBuyDarts");
        PlayerLoop.PressKey(KeyCode.Escape);
        Game.Wait(1);
        // No closes the question, stays on Main and requests no quit. Yes requests the quit, and
        // the prefs file on disk then holds Shurikens.
        Game.Click("Quit/Quit_BT_No");
        Game.Wait(1);
        Assert.Equal("Main", UIManger.Instance.CurrentView);
        Assert.False(PlayerLoop.QuitRequested);
        PlayerLoop.PressKey(KeyCode.Escape);
        Game.Wait(1);
        Game.Click("Quit/Quit_BT_Yes");
        Assert.True(PlayerLoop.QuitRequested);
        Assert.Contains("Shurikens", System.IO.File.ReadAllText(System.IO.Path.Combine(Game.SaveDir, "PlayerPrefs.txt")));
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void RateShowsInTheTutorialAndItsCloseGoesOn()
    {
        // Boots mid-tutorial at step 14 with top knife 6; the rate page then comes by itself, and
        // the loop waits up to ten seconds for it.
        Game.Boot(("TutorialStep", 14), ("FirstIn", 0), ("MaxShurikenLevel", 6));
        for (int i = 0; i < 10 && UIManger.Instance.CurrentView != "VRate"; i++)
            Game.Wait(1);
        Game.Wait(1);
        // n16 is clicked before the close, and closing returns to Main with the tutorial at step
        // 15.
        Game.Click("Rate/n16");
        Game.Click("Rate/FreeUpgradeClose");
        Game.Wait(1);
        Assert.Equal("Main", UIManger.Instance.CurrentView);
        Assert.Equal(15, TutorialManger.Instance.Step);
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void LoadingFillsAndClosesThenAToastComesAndGoes()
    {
        // All four slots hold knives, so a buy fails with a toast and the gold stays at 1000.
        BootPlaying(("Shurikens", Knives(1, 1, 1, 1)), ("Gold", "1|1"));
        Assert.False(UIManger.Instance.IsInLoading);
        Assert.False(Shows("Loading"));
        // By the end of the boot the loading bar has reached 100 or more and the loading page is
        // gone.
        Assert.True(Game.UI<VLoading>().Bar.value >= 100);
        Game.Click("Main/BTBuyDarts");
        Assert.Contains("Stats_Title text \"No Empty Knife Slot!\"", Game.Screen());
        Assert.Equal(1000, Gold);
        // The toast (barrage) is gone within 4 s.
        Game.Wait(4);
        Assert.False(Shows("barrage"));
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void BoostsGoOnAfterARestartAndEndWithTheirMusic()
    {
        // Boost times are saved as strings of seconds: 30 s of speed-up and 12 s of earnings.
        BootPlaying(("SpeedUpBufftime", "30"), ("EarningsBufftime", "12"));
        Assert.True(GameClock.Instance.IsSpeedUp && GameClock.Instance.IsEaringsUp);
        Assert.True(Music(1).isPlaying);
        Game.Restart();
        // The range expects about 10 of the 30 s to have run down across the boot and restart. The
        // earnings boost ends within the next 3 s and its saved time drops to 0, while the speed
        // music keeps playing.
        Assert.InRange(GameClock.Instance.speedClockTime, 19, 21);
        Assert.True(GameClock.Instance.IsEaringsUp);
        Game.Wait(3);
        Assert.False(GameClock.Instance.IsEaringsUp);
        Assert.Equal(0, Data.GetDouble("EarningsBufftime"));
        Assert.True(Music(1).isPlaying);
        // After 18 more seconds the speed-up ends, its saved time is 0 and track 0 plays again.
        Game.Wait(18);
        Assert.False(GameClock.Instance.IsSpeedUp);
        Assert.Equal(0, Data.GetDouble("SpeedUpBufftime"));
        Assert.True(Music(0).isPlaying);
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void AFreeKnifeEvery300sFromLevel7AndTheBalloonInBetween()
    {
        // Below top level 7 no free knife timer runs, and FreeKnifeTime is still 0 after 3 s.
        BootPlaying(("MaxShurikenLevel", 6));
        Game.Wait(3);
        Assert.Equal(0, GameClock.Instance.FreeKnifeTime);

        BootPlaying(("MaxShurikenLevel", 7));
        int balloonAt = -1;
        // Polls once a second for 294 s and notes the first second the balloon button is visible;
        // that must fall between 84 and 121 s.
        for (int t = 0; t < 294; t++)
        {
            Game.Wait(1);
            if (balloonAt < 0 && Game.Main.BalloonBtn.visible) balloonAt = t;
        }
        Assert.InRange(balloonAt, 84, 121);
        Assert.False(GameClock.Instance.IsFreeKnife);
        // By about 297 s (294 + 3) the free knife is ready at level 5. The screen line right after
        // BTShop shows the dial_free icon.
        Game.Wait(3);
        Assert.True(GameClock.Instance.IsFreeKnife);
        Assert.Equal(5, GameClock.Instance.FreeKnifeLv);
        Assert.Contains("dial_free", Game.Screen().Split("BTShop")[1].Split('\n')[1]);
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void TheDailyResetFollowsTheServerTime()
    {
        // A daily stamp from yesterday, day 3 and no spin videos left, so booting runs the daily
        // reset once.
        BootPlaying(("DailyTime", DateTime.Now.AddDays(-1).Ticks), ("DailyDay", 3), ("SpinAdTimes", 0));
        Assert.True(ServerTime.Instance.IsGetTime);
        // The reset moves to day 4, refills spin videos to SpinADMaxCount and sets the next reset
        // for the coming local midnight.
        Assert.Equal(4, Data.GetInt(K.DailyDay));
        Assert.Equal(GameParameter.SpinADMaxCount, Data.GetInt(K.SpinAdTimes));
        DateTime next = Data.GetDateTime(K.DailyTime);
        Assert.Equal(DateTime.Now.Date.AddDays(1), next);

        // A server time 5 s before that midnight puts the remaining time at 4 to 5 s. Seven
        // seconds later the reset runs again: day 5, next reset a day later.
        Send("GetServerTime", new DateTimeOffset(next.AddSeconds(-5)).ToUnixTimeSeconds().ToString());
        Assert.InRange(GameClock.Instance.RemainderTime, 4, 5);
        Game.Wait(7);
        Assert.Equal(5, Data.GetInt(K.DailyDay));
        Assert.Equal(next.AddDays(1), Data.GetDateTime(K.DailyTime));
        Assert.Empty(PlayerLoop.Errors);
    }
}
