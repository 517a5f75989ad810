// The dialogs around the main screen (upgrade, missions, speed, spin, time warp, balloon, daily
// reward), played past the tutorial from the start's paths.
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using K = DataManger.DataKey;

/// <summary>
/// Each test boots a fresh game past the tutorial, drives the UI by clicking named nodes and
/// waiting game seconds, then checks saved DataManger keys and the text dump of the screen.
/// </summary>
public class DialogTests
{
    static DataManger Data => DataManger.Instance;
    static int Diamonds => Data.GetInt(K.Diamond);
    static double Gold => Data.GetBigNumber(K.Gold).TryGetDouble();
    /// <summary>
    /// Cuts one view's block out of the screen dump. It skips to the line that starts with the name
    /// plus a space, then keeps that line and the indented lines after it, stopping at the next
    /// unindented line. If the view is not on screen, the result is an empty string.
    /// </summary>
    static string Page(string name) => Game.Screen().Split('\n').SkipWhile(l => !l.StartsWith(name + " "))
        .TakeWhile((l, i) => i == 0 || l.StartsWith(" ")).Aggregate("", (a, l) => a + l + "\n");
    /// <summary>
    /// Escape pressed during a video ends it early; the tests use this as a skipped video that must
    /// not pay.
    /// </summary>
    static void Escape() { PlayerLoop.PressKey(KeyCode.Escape); Game.Wait(0.1f); }
    /// <summary>
    /// Gives the local time that many hours ahead, as ticks; DailyTime two hours ahead keeps the
    /// day's reset from running at boot.
    /// </summary>
    static long Hence(double hours) => DateTime.Now.AddHours(hours).Ticks;
    /// <summary>
    /// Saved knife list with a single level 5 knife in square slot 1, used where a test needs
    /// income from a placed knife.
    /// </summary>
    const string OneKnife = "[{\"Location\":1,\"level\":5,\"isInSquare\":true}]";

    /// <summary>
    /// Reads the progress counter of one mission type from TaskProgress, with 0 as the default and
    /// the type number as the index.
    /// </summary>
    static int Done(TaskStatistics.TaskType task) => Data.GetInt(K.TaskProgress, 0, (int)task);

    /// <summary>Past the tutorial, with the day already begun (no daily reset at boot) unless given;
    /// the day's tasks are super cut, spin, balloon and videos.</summary>
    static void Boot(params (string, object)[] more) =>
        Game.Boot(new (string, object)[] { ("TutorialStep", 18), ("FirstIn", 0), ("Diamond", 500), ("Level", 10),
            ("MaxShurikenLevel", 5), ("DailyTime", Hence(2)), ("DailyDay", 1),
            ("TaskType_1", 7), ("TaskType_2", 8), ("TaskType_3", 9), ("TaskType_4", 3) }
            .Where(d => !more.Any(m => m.Item1 == d.Item1)).Concat(more).ToArray());

    static string PopupClaim()
    {
        // Gives the popup half a second to appear and keeps its text for the caller's title and
        // amount checks. It then claims with the first button and waits for the reward to land.
        Game.Wait(0.5f);
        string popup = Page("Popup");
        Game.Click("Popup/n0");
        Game.Wait(0.5f);
        return popup;
    }

    [Fact]
    public void UpgradeBuysBuffsThatReachEarningsPricesAndOffline()
    {
        // Gold "1|2" is the million the balance check starts from; the three buys then cost 1000,
        // 1200 and 800.
        Boot(("Gold", "1|2"));
        Game.Click("Main/n339");
        Game.Wait(1);
        // n19, n21 and n20 are the knife discount, earnings and offline rows, and each n9 click
        // buys one level.
        Game.Click("Upgrade/n19/n9");
        Game.Click("Upgrade/n21/n9");
        Game.Click("Upgrade/n20/n9");
        Assert.Equal(1e6 - 1000 - 1200 - 800, Gold, 3);
        Assert.Equal((1, 1, 1), (Data.GetInt(K.EaringsUpBuffLv), Data.GetInt(K.KnifeDiscountBuffLv), Data.GetInt(K.OfflineEaringsUpBuffLv)));
        string page = Page("Upgrade");
        Assert.Contains("t1 text \"EARNINGS LV.1\"", page);
        Assert.Contains("t2 text \"Knives Discount 2%\"", page);
        Assert.Contains("15off_t text \"5K\"", page);
        // Level 1 gives ×1.1 earnings, 2% off knives (0.98) and 0.1 extra offline share. The buy
        // button under Main must show the table price times 0.98.
        Assert.Equal(1.1f, BuffManger.Instance.EarningsUp, 4);
        Assert.Equal(0.98f, BuffManger.Instance.KnifeDiscount, 4);
        Assert.Equal(0.1f, CalculateMoneyHelper.GetEquipAddition(), 4);
        Assert.Contains("coin_up_n text \"x1.10\"", Page("Main"));
        // Reads the offered knife's level and its displayed price from the Main buy button, so the
        // check holds for whichever knife is offered.
        var buy = System.Text.RegularExpressions.Regex.Match(Page("Main"), "darts_(\\d+)\n    BuyDarts_n text \"(.*)\"");
        var knife = DataHelper.Instance.FindShuriken(int.Parse(buy.Groups[1].Value));
        Assert.Equal(new BigNumber().SetNumber(knife.item_price * 0.98, knife.price_unit).ToString(), buy.Groups[2].Value);
        // Closing the shop queues one popup per bought buff: discount, then earnings, then
        // offline. Each must be claimed before the view is back on Main.
        Game.Click("Upgrade/ShopClose");
        Assert.Contains("T11 text \"KNIVES DISCOUNT\"", PopupClaim());
        Assert.Contains("T1 text \"10%\"", PopupClaim());
        Assert.Contains("T11 text \"OFFLINE EARNINGS\"", PopupClaim());
        Assert.Equal("Main", UIManger.Instance.CurrentView);
        // Moving the last-online time an hour back makes the restart open the offline screen,
        // which must carry the +10% bonus.
        Data.SetDateTime(K.LastOnlineTime, DateTime.UtcNow.AddHours(-1));
        Game.Restart();
        Assert.Contains("Offine_t_n2 text \"OFFLINE EARNINGS +10%\"", Page("Offline"));
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void UpgradeDimsWithoutGoldAndStopsAtLevelTen()
    {
        // 900 gold covers the 800 offline level but not the 1000 discount level, and earnings
        // already sits at its cap of 10.
        Boot(("Gold", "900|0"), ("EaringsUpBuffLv", 10));
        Game.Click("Main/n339");
        Game.Wait(1);
        string page = Page("Upgrade");
        // A button that cannot be used has the loader url with alpha 0.7 and touchable=false; here
        // the maxed earnings row has it, while the offline row keeps the other url.
        Assert.Contains("n9 loader url=ui://qf7u6hrxhrj342 alpha=0.7 touchable=false", page.Split("n21 com")[1]);
        Assert.Contains("n9 loader url=ui://qf7u6hrxj2huc4", page.Split("n20 com")[0]);
        Assert.Equal(10, Game.UI<VUpgrade>().EarningsUp.List.numChildren);
        // A click on an untouchable node throws, and calling Buy directly on the discount without
        // enough gold must change neither the level nor the gold.
        Assert.Throws<InvalidOperationException>(() => Game.Click("Upgrade/n21/n9"));
        Game.UI<VUpgrade>().KnifeDiscount.Buy();
        Assert.Equal(0, Data.GetInt(K.KnifeDiscountBuffLv));
        Assert.Equal(900, Gold, 3);
        // Ten earnings levels give ×2, continuing the +0.1 per level seen at level 1.
        Assert.Equal(2f, BuffManger.Instance.EarningsUp, 4);
        Game.Click("Upgrade/n20/n9");
        Assert.Equal(1, Data.GetInt(K.OfflineEaringsUpBuffLv));
        // After paying 800 only 100 gold remains, so the offline row dims as well.
        Assert.Contains("n9 loader url=ui://qf7u6hrxhrj342 alpha=0.7 touchable=false", Page("Upgrade").Split("n20 com")[1]);
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void SpeedBoostByDiamondOrVideoCountsDown()
    {
        Boot(("Shurikens", OneKnife));
        Game.Click("Main/BTSpeed");
        Game.Wait(1);
        // The diamond speed-up costs 5 (500 → 495), doubles the speed and counts one super-cut
        // mission.
        Game.Click("Speed/Speed_BT_jewel");
        Assert.Equal(495, Diamonds);
        Assert.True(GameClock.Instance.IsSpeedUp);
        Assert.Equal(2f, BuffManger.Instance.SpeedUp);
        Game.Wait(2);
        Assert.Contains("Speed_bar_t text \"117s\"", Page("Speed"));
        // The main timer may show one second more than the speed page, so either 117 or 118 is
        // accepted.
        Assert.Matches("n4 text \"11[78]s\"", Page("Main"));
        Assert.Equal(1, Done(TaskStatistics.TaskType.SuperCut));

        // The first video is skipped, so the time only counts down. The second is watched to the
        // end and raises it from 115–117 to 234–236.
        Game.Click("Speed/Speed_BT_WatchADS");
        Game.Wait(0.5f);
        Escape();
        Game.Wait(1);
        Assert.InRange(GameClock.Instance.speedClockTime, 115, 117);
        Game.Click("Speed/Speed_BT_WatchADS");
        Game.Wait(1.2f);
        Assert.InRange(GameClock.Instance.speedClockTime, 234, 236);
        // A late VideoClosed message after the reward must neither add time nor charge diamonds.
        PlayerLoop.SendMessage("UnityHandler", "VideoClosed", "");
        Game.Wait(0.1f);
        Assert.InRange(GameClock.Instance.speedClockTime, 234, 236);
        Assert.Equal(495, Diamonds);
        Assert.Equal(2, Done(TaskStatistics.TaskType.SuperCut));
        Assert.Equal(1, Done(TaskStatistics.TaskType.AD));

        // Adding 900 to about 235 is capped at 999, which then counts down to about 998 after a
        // second.
        GameClock.Instance.AddSpeedUpTime(900);
        Assert.Equal(999, GameClock.Instance.speedClockTime);
        Game.Wait(1);
        Assert.InRange(GameClock.Instance.speedClockTime, 997.9, 998.1);
        Assert.Matches("Speed_bar_t text \"99[78]s\"", Page("Speed"));
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void SpeedWithoutFiveDiamondsOffersThePurchasePage()
    {
        // Four diamonds are one short of the five-diamond price, so the purchase view opens and
        // nothing is spent or started.
        Boot(("Diamond", 4));
        Game.Click("Main/BTSpeed");
        Game.Wait(1);
        Game.Click("Speed/Speed_BT_jewel");
        Game.Wait(0.5f);
        Assert.Equal("VPurchase", UIManger.Instance.CurrentView);
        Assert.Equal(4, Diamonds);
        Assert.False(GameClock.Instance.IsSpeedUp);
        Assert.Empty(PlayerLoop.Errors);
    }

    /// <summary>
    /// The title each spin item's reward popup must show.
    /// </summary>
    static readonly (string item, string title)[] SpinTitles = { ("Booster_01", "4 HOUR EARNINGS"), ("Lucky_Box", "LUCKY BOX"),
        ("Diamond", "DIAMONDS"), ("Profit_01", "EARNINGS x5"), ("Booster_02", "24 HOUR EARNINGS"), ("Speed_Up", "SUPER CUT") };

    /// <summary>Spins by the given button and returns the reward row the wheel stopped on.</summary>
    static jalriNor.Excel.Reward Spin(string button, string table)
    {
        VSpin spin = Game.UI<VSpin>();
        Game.Click("Spin/" + button);
        // A watched video needs about a second to finish before the spin starts; a diamond spin
        // starts at once.
        Game.Wait(button == "SpinBTWatchADS" ? 1.1f : 0.1f);
        // spin.Index is read as soon as the spin starts and is 1-based into the table's rows.
        jalriNor.Excel.Reward row = DataHelper.Instance.FindSpinReward(table)[spin.Index - 1];
        // 6.7 seconds cover the wheel's roll until it stops.
        Game.Wait(6.7f);
        var list = spin.Self.GetChild("n12").asList;
        // Finds the cell under the list's centre, e.g. posX 1000, viewWidth 400 and cell width 150
        // give floor(1200 / 150) = 8, and 8 mod 6 = 2, which is Index 3.
        int centre = (int)Math.Floor((list.scrollPane.posX + list.viewWidth / 2) / spin.PerCellWidth);
        // Adding 6 before the second modulo keeps the cell number in 0–5 even if the floor is
        // negative.
        Assert.Equal(spin.Index - 1, (centre % 6 + 6) % 6);
        Assert.Equal(VSpin.urls[spin.Index - 1], list.GetChildAt(spin.Index - 1).asCom.GetChild("n4").asLoader.url);
        return row;
    }

    [Fact]
    public void SpinByVideoOrDiamondsStopsOnAWeightedPickAndPaysThroughThePopup()
    {
        Boot(("Shurikens", OneKnife));
        Game.Click("Main/dial");
        Game.Wait(1);
        Assert.Contains("BTSpin_WatchADS_t text \"DRAW (3/3)\"", Page("Spin"));
        for (int i = 0; i < 2; i++)
        {
            int diamonds = Diamonds;
            // The first pass spins by video for free; the second spins by diamonds for 10.
            jalriNor.Excel.Reward row = i == 0 ? Spin("SpinBTWatchADS", "ad_slot") : Spin("SpinBTJewel", "diamond_slot");
            Assert.Equal(i == 0 ? diamonds : diamonds - 10, Diamonds);
            // Unopened boxes and knives in play are summed, so a box counts whether or not it has
            // become a knife by the check.
            int boxes = Data.GetInt(K.ShurikenBoxCount) + Game.Main.Shurikens.Count;
            double gold = Gold, perSec = CalculateMoneyHelper.GetBaseGoldPerSec().TryGetDouble();
            float speed = (float)GameClock.Instance.speedClockTime, earnings = (float)GameClock.Instance.EaringsUpTime;
            string popup = PopupClaim();
            Assert.Contains("T11 text \"" + SpinTitles.First(t => t.item == row.item_id).title + "\"", popup);
            switch (row.item_id)
            {
                // On the diamond pass the 10 paid is taken from the before-value, e.g. 500 − 10 +
                // item_min.
                case "Diamond": Assert.Equal(Diamonds, diamonds - 10 * i + row.item_min); break;
                case "Lucky_Box": Assert.Equal(boxes + row.item_min, Data.GetInt(K.ShurikenBoxCount) + Game.Main.Shurikens.Count); break;
                // Timed rewards allow up to two seconds of countdown since the snapshot.
                case "Speed_Up": Assert.InRange(GameClock.Instance.speedClockTime, speed + row.item_min - 2, speed + row.item_min); break;
                case "Profit_01": Assert.InRange(GameClock.Instance.EaringsUpTime, earnings + row.item_min - 2, earnings + row.item_min); break;
                // Boosters pay base income per second for 4 or 24 hours (14,400 or 86,400 s); the
                // ≥ allows for income earned meanwhile.
                default: Assert.True(Gold >= gold + perSec * (row.item_id == "Booster_01" ? 14400 : 86400)); break;
            }
        }
        Assert.Equal(2, Data.GetInt(K.SpinAdTimes));
        Assert.Equal(2, Done(TaskStatistics.TaskType.Spin));
        Assert.Contains("BTSpin_WatchADS_t text \"DRAW (2/3)\"", Page("Spin"));
        var rows = DataHelper.Instance.FindSpinReward("ad_slot");
        int[] picks = new int[6];
        // 10,000 draws should land on each row in proportion to its weight. The expected count,
        // weight × 100, assumes weights that add up to 100, and ±150 is allowed.
        for (int i = 0; i < 10000; i++) picks[Game.UI<VSpin>().GetRwardIndex(rows)]++;
        for (int i = 0; i < 6; i++) Assert.InRange(picks[i], rows[i].weight * 100 - 150, rows[i].weight * 100 + 150);
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void SpinGivesNothingForASkippedVideoNoDrawsLeftOrTooFewDiamonds()
    {
        // Nine diamonds is one short of a diamond spin, and one video draw is left.
        Boot(("Diamond", 9), ("SpinAdTimes", 1));
        Game.Click("Main/dial");
        Game.Wait(1);
        // A skipped video keeps the view and the draw. The watched one uses the last draw and
        // grays the button, after which pressing it does nothing, so only one spin counts for
        // missions.
        Game.Click("Spin/SpinBTWatchADS");
        Game.Wait(0.5f);
        Escape();
        Game.Wait(8);
        Assert.Equal("VSpin", UIManger.Instance.CurrentView);
        Assert.Equal(1, Data.GetInt(K.SpinAdTimes));
        Game.Click("Spin/SpinBTWatchADS");
        Game.Wait(8);
        PopupClaim();
        Assert.Equal(0, Data.GetInt(K.SpinAdTimes));
        Assert.Contains("SpinBTWatchADS button grayed\n", Page("Spin"));
        Game.Click("Spin/SpinBTWatchADS");
        Game.Wait(8);
        Assert.Equal("VSpin", UIManger.Instance.CurrentView);
        Assert.Equal(1, Done(TaskStatistics.TaskType.Spin));
        Game.Click("Spin/SpinBTJewel");
        Game.Wait(0.5f);
        Assert.Equal("VPurchase", UIManger.Instance.CurrentView);
        Assert.Equal(9, Diamonds);
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void TimeWarpSellsHoursOfBaseIncomeForDiamonds()
    {
        Boot(("Diamond", 100), ("Shurikens", OneKnife));
        // Base income is read before opening the page, so the offer can be checked as perSec × 8 ×
        // 3600 in BigNumber form.
        double perSec = CalculateMoneyHelper.GetBaseGoldPerSec().TryGetDouble();
        Game.Click("Main/timeup");
        Game.Wait(1);
        string page = Page("TimeWarp");
        Assert.Contains("TimeWarp_title text \"8 HOURS\"", page);
        Assert.Contains("TimeWarp_n text \"" + new BigNumber().SetNumber(perSec * 8 * 3600) + "\"", page);
        Assert.Contains("BTSpin_Jewel_t text \"35\"", page);
        // The 8-hour tier costs 35 diamonds (100 → 65).
        Game.Click("TimeWarp/TW2/TimeWarp_BT");
        Assert.Equal(65, Diamonds);
        double gold = Gold;
        Assert.Contains("T11 text \"8 HOURS EARNINGS\"", PopupClaim());
        // Up to two extra seconds of income are allowed for time passing during the claim.
        Assert.InRange(Gold - gold, perSec * 8 * 3600, perSec * (8 * 3600 + 2));
        Assert.Equal("Main", UIManger.Instance.CurrentView);

        Game.Click("Main/timeup");
        Game.Wait(1);
        // 65 diamonds do not cover the TW3 tier, so the purchase view opens and the balance stays
        // the same.
        Game.Click("TimeWarp/TW3/TimeWarp_BT");
        Game.Wait(0.5f);
        Assert.Equal("VPurchase", UIManger.Instance.CurrentView);
        Assert.Equal(65, Diamonds);
        Assert.Empty(PlayerLoop.Errors);
    }

    /// <summary>Waits for the balloon and opens it on a draw (the seed) that offers the box or not.</summary>
    static void OpenBalloon(bool box)
    {
        // Polls once a second, for up to 125 seconds, for the balloon button. Seeding Unity's
        // random number generator before the click fixes the draw: seed 2 must offer the box and
        // seed 1 the coins.
        for (int i = 0; i < 125 && !Page("Main").Contains("Main_BT_ufo button"); i++) Game.Wait(1);
        UnityEngine.Random.InitState(box ? 2 : 1);
        Game.Click("Main/Main_BT_ufo");
        Game.Wait(1);
        string page = Page("UFO");
        Assert.Equal(box, page.Contains("UFO_EaringBox"));
        Assert.Equal(!box, page.Contains("UFO_EaringCoins"));
        Assert.DoesNotContain("Main_BT_ufo", Page("Main"));
    }

    [Fact]
    public void BalloonGivesABoxOrAnEarningsBoostForAVideoOrDiamonds()
    {
        Boot(("Shurikens", OneKnife), ("Diamond", 5));
        // Eighty seconds in, the balloon must not be showing yet.
        Game.Wait(80);
        Assert.DoesNotContain("Main_BT_ufo", Page("Main"));
        OpenBalloon(true);
        // A skipped video leaves the UFO view open and pays nothing. The watched one adds four
        // boxes (counting knives they become) without spending diamonds.
        Game.Click("UFO/UFO_BT_WatchADS");
        Game.Wait(0.5f);
        Escape();
        Game.Wait(1);
        Assert.Equal("VUFO", UIManger.Instance.CurrentView);
        Assert.Equal(0, Done(TaskStatistics.TaskType.Balloon));
        int boxes = Data.GetInt(K.ShurikenBoxCount), knives = Game.Main.Shurikens.Count;
        Game.Click("UFO/UFO_BT_WatchADS");
        Game.Wait(1.2f);
        Assert.Equal("Main", UIManger.Instance.CurrentView);
        Assert.Equal(boxes + 4, Data.GetInt(K.ShurikenBoxCount) + Game.Main.Shurikens.Count - knives);
        Assert.Equal(5, Diamonds);

        Game.Wait(60);
        OpenBalloon(false);
        // Five diamonds buy the earnings boost, which sets the EaringsUpMultiply multiplier with
        // more than 58 seconds to run. Both paid openings count for the balloon mission.
        Game.Click("UFO/UFO_BT_jewel");
        Game.Wait(0.5f);
        Assert.Equal(0, Diamonds);
        Assert.True(GameClock.Instance.IsEaringsUp && GameClock.Instance.EaringsUpTime > 58);
        Assert.Equal(GameParameter.EaringsUpMultiply, BuffManger.Instance.EarningsUp, 4);
        Assert.Equal(2, Done(TaskStatistics.TaskType.Balloon));

        Game.Wait(60);
        OpenBalloon(true);
        boxes = Data.GetInt(K.ShurikenBoxCount);
        // With no diamonds left, the box offer opens the purchase view and gives no box or mission
        // progress.
        Game.Click("UFO/UFO_BT_jewel");
        Game.Wait(0.5f);
        Assert.Equal("VPurchase", UIManger.Instance.CurrentView);
        Assert.Equal(boxes, Data.GetInt(K.ShurikenBoxCount));
        Assert.Equal(2, Done(TaskStatistics.TaskType.Balloon));
        Assert.Empty(PlayerLoop.Errors);
    }

    static void NewDay()
    {
        // Moves the saved day boundary a minute into the past and makes the clock check it, so the
        // daily reset runs now; the wait lets the views refresh.
        Data.SetDateTime(K.DailyTime, DateTime.Now.AddMinutes(-1));
        GameClock.Instance.RefreshDailyTime();
        Game.Wait(1);
    }

    [Fact]
    public void DailyRewardIsClaimedOnceADayOrTripledByVideo()
    {
        // SpinAdTimes 0 lets the new-day reset be seen refilling the draws to SpinADMaxCount.
        Boot(("SpinAdTimes", 0));
        // n357 carries an n2 image while today's reward is unclaimed and loses it once claimed.
        Assert.Contains("n357 button c1=0\n    n2 image", Page("Main"));
        Game.Click("Main/n357");
        Game.Wait(1);
        // Day cells use c1 = 1 for claimable, 2 for claimed and 0 for not yet reached, as the
        // before and after pairs show.
        Assert.Contains("0 com c1=1\n    1 com c1=0", Page("DailyReward"));
        // Day 1 pays 10 diamonds (500 → 510), and DailyGet counts claimed days.
        Game.Click("DailyReward/n44");
        Assert.Contains("T1 text \"x10\"", PopupClaim());
        Assert.Equal(510, Diamonds);
        Assert.Equal(1, Data.GetInt(K.DailyGet));
        Assert.DoesNotContain("n2 image", Page("Main").Split("n357")[1]);
        Game.Click("Main/n357");
        Game.Wait(1);
        Assert.Contains("DailyReward com c1=1", Page("DailyReward"));
        Assert.Contains("0 com c1=2\n    1 com c1=0", Page("DailyReward"));
        // A second claim on the same day changes nothing and keeps the view open.
        Game.Click("DailyReward/n44");
        Game.Wait(1);
        Assert.Equal("VDaily", UIManger.Instance.CurrentView);
        Assert.Equal(510, Diamonds);

        NewDay();
        Assert.Equal(2, Data.GetInt(K.DailyDay));
        Assert.Equal(GameParameter.SpinADMaxCount, Data.GetInt(K.SpinAdTimes));
        Assert.Contains("1 com c1=1\n    2 com c1=0", Page("DailyReward"));
        Assert.True(Data.GetDateTime(K.DailyTime) > DateTime.Now);
        // n43 is the video claim. A skipped video gives nothing; the watched one shows x3 and adds
        // three boxes for day 2.
        Game.Click("DailyReward/n43");
        Game.Wait(0.5f);
        Escape();
        Game.Wait(1);
        Assert.Equal(1, Data.GetInt(K.DailyGet));
        int boxes = Data.GetInt(K.ShurikenBoxCount) + Game.Main.Shurikens.Count;
        Game.Click("DailyReward/n43");
        Game.Wait(1.2f);
        Assert.Contains("T1 text \"x3\"", PopupClaim());
        Assert.Equal(boxes + 3, Data.GetInt(K.ShurikenBoxCount) + Game.Main.Shurikens.Count);
        Assert.Equal(2, Data.GetInt(K.DailyGet));
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void DailyRewardsStartOverAfterTheSeventhDay()
    {
        // Day 7 with six days claimed pays two popups, 50 diamonds and a lucky box. The next day
        // wraps to day 1 with DailyGet at 0 and the unclaimed image back.
        Boot(("DailyDay", 7), ("DailyGet", 6));
        Game.Click("Main/n357");
        Game.Wait(1);
        Game.Click("DailyReward/n44");
        Assert.Contains("T1 text \"x50\"", PopupClaim());
        Assert.Contains("T11 text \"LUCKY BOX\"", PopupClaim());
        Assert.Equal(550, Diamonds);
        NewDay();
        Assert.Equal((1, 0), (Data.GetInt(K.DailyDay), Data.GetInt(K.DailyGet)));
        Assert.Contains("n2 image", Page("Main").Split("n357")[1]);
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void MissionsCountMergesKnivesPlayTimeAndEarnings()
    {
        Boot(("TaskType_1", 1), ("TaskType_2", 6), ("TaskType_3", 2), ("TaskType_4", 4), ("Gold", "1|2"),
            ("Shurikens", "[{\"Location\":1,\"level\":5,\"isInSquare\":true},{\"Location\":2,\"level\":1,\"isInSquare\":false},{\"Location\":3,\"level\":1,\"isInSquare\":false}]"));
        // One merge drag, one buy and ten seconds of play should give one merge, two bought
        // knives, about 15 seconds of play time and a little earned gold.
        Game.Drag("Main/MainSlot/2/DartsIcon", "Main/MainSlot/1/DartsIcon");
        Game.Click("Main/BTBuyDarts");
        Game.Wait(10);
        Assert.Equal(1, Done(TaskStatistics.TaskType.Merge));
        Assert.Equal(2, Done(TaskStatistics.TaskType.BuyKnife));
        Assert.InRange(Done(TaskStatistics.TaskType.GameTime), 14, 16);
        int earned = Done(TaskStatistics.TaskType.EaringsGold);
        Assert.InRange(earned, 5, 12);
        Game.Click("Main/n254");
        Game.Wait(1);
        string page = Page("Task");
        // The merge row shows 1 of 30 with progress 3.33, which is 1/30 as a percentage.
        Assert.Contains("T6 text \"Merge knives 30 times\"\n    n11 progress value=3.33\n      MissionBar_n text \"1/30\"", page);
        Assert.Contains("MissionBar_n text \"2/20\"", page);
        Assert.Contains("MissionBar_n text \"0/10\"", page);
        BigNumber perSec = Data.GetBigNumber(K.TaskGoldSecondEarning);
        // The earn goal is 600 seconds of the saved per-second earning, in three-character form.
        Assert.Contains("T6 text \"Earn " + BigNumber.Times(perSec, 600).To3LengthString() + " gold\"", page);
        Assert.Contains("T7 text \"COMPLETED TASK\\n [color=#ffd200]0/8[/color]\\nTO CLAIM REWARD\"", page);
        // Claiming an unfinished mission pays nothing.
        Game.Click("Task/n30/n12");
        Assert.Equal(500, Diamonds);
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void MissionsPayDiamondsAndMilestonesAndAreRefreshedByVideoOrByTheDay()
    {
        // Type 5 is the login mission, already done. TaskRewardProgress 24 leaves the milestone
        // bar one point short of 25, and claiming the mission pays 3 diamonds and reaches it.
        Boot(("TaskType_1", 5), ("TaskType_2", 1), ("TaskType_3", 2), ("TaskType_4", 6), ("TaskRewardProgress", 24));
        Assert.Contains("n254 button c1=0\n    n2 image", Page("Main"));
        Game.Click("Main/n254");
        Game.Wait(1);
        Assert.Contains("n30 com c1=1\n    T6 text \"Log in today\"", Page("Task"));
        Game.Click("Task/n30/n12");
        Game.Wait(0.5f);
        Assert.Equal(503, Diamonds);
        Assert.Equal(25, Data.GetInt(K.TaskRewardProgress));
        string page = Page("Task");
        Assert.Contains("n30 com c1=3", page);
        Assert.Contains("T6 text \"(3/3)\"", page);
        Assert.Contains("n27 com c1=1", page);
        Assert.Contains("n35 com c1=1", page);

        // The milestone buttons under n29 give offline +10% (n2), 30 diamonds (n34) and +10%
        // earnings (n35). A claimed one turns c1=2, and pressing it again leaves
        // TaskRewardOfflineEarnings at 10.
        Game.Click("Task/n29/n2/n1");
        Assert.Contains("T11 text \"OFFLINE EARNINGS\"", PopupClaim());
        Assert.Equal(0.1f, CalculateMoneyHelper.GetEquipAddition(), 4);
        Game.Click("Task/n29/n34/n1");
        Game.Wait(2);
        Assert.Equal(533, Diamonds);
        Game.Click("Task/n29/n35/n1");
        Assert.Contains("T1 text \"10%\"", PopupClaim());
        Assert.Equal(1.1f, BuffManger.Instance.EarningsUp, 4);
        Assert.Contains("n2 com c1=2", Page("Task"));
        Game.Click("Task/n29/n2/n1");
        Game.Wait(1);
        Assert.Equal(10, Data.GetInt(K.TaskRewardOfflineEarnings));

        // n14 refreshes the mission by video. A skipped video keeps type 5 and three refreshes; a
        // watched one swaps in a type not among the four shown and uses one refresh without
        // costing diamonds.
        Game.Click("Task/n30/n14");
        Game.Wait(0.5f);
        Escape();
        Game.Wait(1);
        Assert.Equal((5, 3), (Data.GetInt(K.TaskType, 0, 1), Data.GetInt(K.TaskAdRefreshCount, 3)));
        Game.Click("Task/n30/n14");
        Game.Wait(1.2f);
        int task = Data.GetInt(K.TaskType, 0, 1);
        Assert.DoesNotContain(task, new[] { 5, 1, 2, 6 });
        Assert.Equal(2, Data.GetInt(K.TaskAdRefreshCount));
        Assert.Contains("n30 com c1=0\n    T6 text \"" + DataHelper.Instance.GetTask(task).task_desc + "\"", Page("Task"));
        Assert.Equal(533, Diamonds);

        // The new day restores three refreshes, clears milestone progress and draws four distinct
        // types. Type 2 is left unchecked, login stands at 1 and each other type at 0.
        NewDay();
        Assert.Equal(3, Data.GetInt(K.TaskAdRefreshCount));
        Assert.Equal(0, Data.GetInt(K.TaskRewardProgress));
        page = Page("Task");
        Assert.Contains("T7 text \"COMPLETED TASK\\n [color=#ffd200]0/8[/color]\\nTO CLAIM REWARD\"", page);
        Assert.Contains("n35 com c1=0", page);
        var types = Enumerable.Range(1, 4).Select(i => Data.GetInt(K.TaskType, 0, i)).ToList();
        Assert.Equal(4, types.Distinct().Count());
        Assert.All(types.Where(t => t != 2), t => Assert.Equal(t == 5 ? 1 : 0, Done((TaskStatistics.TaskType)t)));
        Assert.Empty(PlayerLoop.Errors);
    }
}
