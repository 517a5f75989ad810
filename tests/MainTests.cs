// The main screen, the slot board and the shop, played past the tutorial as the start plays them.
using System.Collections.Generic;
using System.Linq;
using FairyGUI;
using UnityEngine;
using Xunit;

/// <summary>
/// Every scenario boots a save past the tutorial through Boot. The game is then driven with clicks
/// and drags on UI paths and checked through saved values and the text screen dump.
/// </summary>
public class MainTests
{
    static DataManger Data => DataManger.Instance;
    /// <summary>
    /// Slot i on the board is zero-based and holds the knife saved at Location i+1.
    /// </summary>
    static List<Slot> Slots => Game.Main.MergeHelper.Slots;

    /// <summary>Knives by slot from slot 1: a level, "*" after it for one on the field, 0 for an empty slot.</summary>
    static void Boot(int level, int maxKnife, string gold, string knives, params (string, object)[] more)
    {
        string[] k = knives.Split(' ');
        // Indices are paired with their tokens before the zeros are dropped, so an empty slot
        // still shifts the knives after it. For example, "5 0 3*" gives Location 1 level 5 off the
        // field and Location 3 level 3 on the field.
        string json = "[" + string.Join(",", k.Select((s, i) => (s, i)).Where(x => x.s != "0").Select(x =>
            "{\"Location\":" + (x.i + 1) + ",\"level\":" + x.s.TrimEnd('*') + ",\"isInSquare\":" + (x.s.EndsWith("*") ? "true" : "false") + "}")) + "]";
        var saved = new List<(string, object)> { ("TutorialStep", 18), ("FirstIn", 0), ("Level", level),
            ("MaxShurikenLevel", maxKnife), ("Gold", gold), ("Shurikens", json) };
        saved.AddRange(more);
        Game.Boot(saved.ToArray());
    }

    /// <summary>
    /// An empty slot has no data and yields null.
    /// </summary>
    static int? Knife(int slot) => Slots[slot].data?.level;
    static string Gold => Data.GetBigNumber(DataManger.DataKey.Gold).ToString();
    static void AssertToast(string text) => Assert.Contains("Stats_Title text \"" + text + "\"", Game.Screen());
    static string Page => UIManger.Instance.CurrentView;

    [Fact]
    public void QuickBuyPutsTheBestKnifeInAnEmptySlotWhileGoldAndSlotsLast()
    {
        // At player level 1 the board has four usable slots, so three buys fill slots 2 to 4 and
        // the fourth buy is refused.
        Boot(1, 5, "1000|0", "5");
        Assert.Contains("knifebar_t text \"50%\"", Game.Screen());
        for (int i = 0; i < 3; i++)
            Game.Click("Main/BTBuyDarts");
        Assert.Equal(new int?[] { 5, 2, 2, 2 }, Enumerable.Range(0, 4).Select(Knife));
        // The three level 2 knives cost 83.59 together, taking 1000 down to 916.41.
        Assert.Equal("916.41", Gold);
        // The saved buy count is kept per knife level, and here it is read for level 2.
        Assert.Equal(3, Data.GetInt(DataManger.DataKey.BuyShuriken, 0, 2));
        string screen = Game.Screen();
        Assert.Contains("BuyDarts_n text \"31.85\"", screen);
        Assert.Contains("knifebar_t text \"68%\"", screen);
        // The bar's value is 68.75 while its text shows 68%, so the text drops the fraction
        // instead of rounding it.
        Assert.Contains("n325 progress value=68.75", screen);
        Assert.Equal(4, ShurikenData.GetShurikens().Count);

        Game.Click("Main/BTBuyDarts");
        AssertToast("No Empty Knife Slot!");
        Assert.Equal("916.41", Gold);
        // The button stays fully opaque while the price is still affordable, even though the
        // refusal came from the full board.
        Assert.Equal(1f, Game.Main.BuyBtn.alpha);
        Assert.Empty(PlayerLoop.Errors);

        // A second Boot inside the same test starts from a fresh save folder.
        Boot(1, 5, "20|0", "5");
        // With 20 gold the next knife is too dear: the button is dimmed to 0.7 and a click buys
        // nothing.
        Assert.Equal(0.7f, Game.Main.BuyBtn.alpha);
        Game.Click("Main/BTBuyDarts");
        Assert.Null(Knife(1));
        Assert.Equal("20", Gold);
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void GoldPerSecondFollowsTheFieldAndTheBoosts()
    {
        // knives of levels 5 (23.4/s) and 1 (1/s) on the board, 3 (4.84/s) on the field; 10 s of earnings boost (x5), 20 s of speed boost
        Boot(1, 5, "0|0", "5 1 3*", ("EarningsBufftime", "10"), ("SpeedUpBufftime", "20"));
        Assert.Contains("gold_n2 text \"170.4/s\"", Game.Screen()); // (4.84 + 29.24) x 5
        Assert.Contains("coin_up_n text \"x5.00\"", Game.Screen());
        // Game.Boot has already waited 5 s, so after 6 s more the 10 s earnings boost has ended
        // while the speed boost still runs.
        Game.Wait(6);
        Assert.Contains("gold_n2 text \"34.08/s\"", Game.Screen()); // 4.84 + 29.24
        Game.Wait(10);
        // At 21 s the 20 s speed boost is over, and from then on only the field knife adds to the
        // rate.
        Assert.Contains("gold_n2 text \"4.84/s\"", Game.Screen());
        Assert.True(Data.GetBigNumber(DataManger.DataKey.Gold).IsBiggerThan(new BigNumber().SetNumber(1000)));

        Game.Drag("Main/MainSlot/0/DartsIcon", "Main/turn");
        // The level 5 knife now works on the field: 4.84 + 23.4 = 28.24.
        Assert.Contains("gold_n2 text \"28.24/s\"", Game.Screen());
        Game.Drag("Main/MainSlot/1/DartsIcon", "Main/turn"); // level 1 takes two knives on the field
        AssertToast("Maximum Number Of Knives!");
        Assert.Contains("gold_n2 text \"28.24/s\"", Game.Screen());
        Assert.Equal(new[] { true, false, true }, ShurikenData.GetShurikens().OrderBy(k => k.Location).Select(k => k.isInSquare));
        // Clicking the slot of the field knife at Location 3 recalls it, which leaves 23.4/s.
        Game.Click("Main/MainSlot/2/DartsIcon");
        Assert.Contains("gold_n2 text \"23.4/s\"", Game.Screen());
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void MergeExpFillsTheBarAndLevelsThePlayerUp()
    {
        Boot(4, 5, "0|0", "1 1 2", ("Exp", 16));
        Game.Drag("Main/MainSlot/1/DartsIcon", "Main/MainSlot/0/DartsIcon");
        Game.Wait(2);
        // The merge of two level 1 knives adds 4 exp. At level 4, 20 exp fills 0.8 of the bar, so
        // level 5 needs 25.
        Assert.Equal(20, Data.GetInt(DataManger.DataKey.Exp));
        Assert.Equal(0.8f, Game.Main.TopBar.LevelBar.fillAmount, 3);

        Game.Drag("Main/MainSlot/2/DartsIcon", "Main/MainSlot/0/DartsIcon");
        // The level 2 merge adds 6, for a total of 26. Crossing 25 raises the player to level 5
        // with 1 exp left over, and that 1 fills 1/30 of the next bar. The merges of levels 1, 2
        // and 5 in these tests give 4, 6 and 12 exp.
        Assert.Equal((5, 1), (Data.GetInt(DataManger.DataKey.Level), Data.GetInt(DataManger.DataKey.Exp)));
        Assert.Contains("grade_n text \"5\"", Game.Screen());
        Assert.Equal(1 / 30f, Game.Main.TopBar.LevelBar.fillAmount, 3);
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void KnivesMergeSwapMoveAndSell()
    {
        Boot(3, 5, "0|0", "5 5 3 30 30");
        Game.Drag("Main/MainSlot/1/DartsIcon", "Main/MainSlot/0/DartsIcon");
        Assert.Equal((6, (int?)null), (Knife(0), Knife(1)));
        // A merge that produces a level above the saved maximum raises that maximum.
        Assert.Equal(6, Data.GetInt(DataManger.DataKey.MaxShurikenLevel));
        Assert.Equal(12, Data.GetInt(DataManger.DataKey.Exp));
        var tasks = Game.UI<VMission>().TaskStatistic.Tasks;
        Assert.Equal(1, tasks[TaskStatistics.TaskType.Merge].Count);
        // The quick-buy icon changes with the new maximum; at maximum 5 it sold level 2.
        Assert.Contains("BuyDarts_D loader url=ui://plane/darts_3", Game.Screen());
        Game.Wait(4);
        // The unlock page for the new knife level opens on its own and has to be closed before the
        // board takes drags again.
        Assert.Equal("VUnlock", Page);
        Game.Click("Unlock/Unlock_CloseDown");
        Game.Wait(1);

        // Dropping a knife on a different level swaps the two knives instead of merging them.
        Game.Drag("Main/MainSlot/0/DartsIcon", "Main/MainSlot/2/DartsIcon");
        Assert.Equal((3, 6), (Knife(0), Knife(2)));
        // Dropping on the background of an empty slot moves the knife there and leaves its old
        // slot empty.
        Game.Drag("Main/MainSlot/2/DartsIcon", "Main/MainSlot/1/Dartsbg2");
        Assert.Equal((6, (int?)null), (Knife(1), Knife(2)));
        Assert.Equal(new[] { (1, 3), (2, 6), (4, 30), (5, 30) },
            ShurikenData.GetShurikens().OrderBy(k => k.Location).Select(k => (k.Location, k.level)));

        // Child 6 of this board is the trash. Dropping a knife on it sells the knife and removes
        // it from the saved list.
        Game.Drag("Main/MainSlot/1/DartsIcon", "Main/MainSlot/6/DartsTrash");
        Assert.Null(Knife(1));
        Assert.True(Game.Main.MergeHelper.Trash.Golds.visible);
        Game.Wait(3);
        Assert.False(Game.Main.MergeHelper.Trash.Golds.visible);
        Assert.Equal("119", Gold); // a tenth of 1.19K
        Assert.Equal(3, ShurikenData.GetShurikens().Count);

        Game.Drag("Main/MainSlot/4/DartsIcon", "Main/MainSlot/3/DartsIcon");
        AssertToast("New Knife Coming Soon!");
        // The two level 30 knives are refused with the toast and both stay where they were.
        Assert.Equal((30, 30), (Knife(3), Knife(4)));
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void BoxesOpenByClickOrTimerAndFreeDropsFillEmptySlots()
    {
        Boot(3, 5, "0|0", "5", ("ShurikenBoxCount", 2));
        // Saved boxes are taken out of the count at boot and placed in empty slots, as unopened
        // knives.
        Assert.Equal(0, Data.GetInt(DataManger.DataKey.ShurikenBoxCount));
        Assert.True(Slots[1].isShowBox && Slots[2].isShowBox && Knife(1) > 0 && Knife(2) > 0);
        Assert.False(Slots[1].Icon.visible);
        // A click opens a box after a short wait. A box that is not clicked opens only after
        // BoxOpenTime.
        Game.Click("Main/MainSlot/1/Dartsbg2");
        Game.Wait(2);
        Assert.True(Slots[1].Icon.visible);
        Assert.False(Slots[2].Icon.visible);
        Game.Wait(GameParameter.BoxOpenTime);
        Assert.True(Slots[2].Icon.visible);

        // A free knife arrives after FreeShurikenTimeMax and lands in the next empty slot.
        Game.Wait(GameParameter.FreeShurikenTimeMax);
        Assert.True(Knife(3) > 0);
        Assert.Empty(PlayerLoop.Errors);

        // boxes granted while one waits for a slot on a full board are kept
        Boot(1, 5, "0|0", "5 1 1 1", ("ShurikenBoxCount", 1));
        Game.Wait(2);
        VRewardPropup popup = Game.UI<VRewardPropup>();
        popup.SetRewardList(VRewardPropup.RewardType.RewardBox, 2, Main.SenderType.Daily);
        popup.HandleRewardList();
        UIManger.Instance.Show<VRewardPropup>();
        Game.Wait(1);
        Game.Click("Popup/n0");
        Game.Wait(1);
        // The two boxes granted by the popup are added to the waiting one instead of being lost.
        Assert.Equal(3, Data.GetInt(DataManger.DataKey.ShurikenBoxCount));
        // Merging slot 3 into slot 2 frees slot 3. A waiting box fills it at once and the count
        // drops by one.
        Game.Drag("Main/MainSlot/3/DartsIcon", "Main/MainSlot/2/DartsIcon");
        Game.Wait(2);
        Assert.True(Slots[3].isShowBox);
        Assert.Equal(2, Data.GetInt(DataManger.DataKey.ShurikenBoxCount));
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void LockedSlotsShowTheirLevelAndALevelUpGrowsTheBoard()
    {
        Boot(9, 5, "0|0", "1 1", ("Exp", 48));
        // A merge of two level 1 knives adds 4 exp, and 48 + 4 is enough to take level 9 to level
        // 10.
        Assert.Equal(7, Game.Main.MergeHelper.List.numChildren);
        Game.Drag("Main/MainSlot/1/DartsIcon", "Main/MainSlot/0/DartsIcon");
        Game.Wait(3);
        Assert.Equal(10, Data.GetInt(DataManger.DataKey.Level));
        string screen = Game.Screen();
        Assert.Equal(11, Game.Main.MergeHelper.List.numChildren);
        // The board grows to ten slots. The first seven are open and the last three stay locked,
        // showing the knife levels 14, 18 and 24 that unlock them.
        Assert.Equal(new[] { false, false, false, false, false, false, false, true, true, true }, Slots.Take(10).Select(s => s.isLock));
        foreach (string lv in new[] { "LV.14", "LV.18", "LV.24" })
            Assert.Contains("useknife_n text \"" + lv + "\"", screen);
        Assert.Equal(7, Main.MaxLocation);
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void TheShopSellsForGoldAndDiamondsAndItsCloseShowsAnInterstitial()
    {
        // The player has already bought knife 3 twice, which sets the price step used below, and
        // the saved discount level gives the 10% off.
        Boot(10, 8, "1000|0", "5", ("Diamond", 50), ("KnifeDiscountBuffLv", 5), ("BuyShuriken_3", 2));
        Game.Click("Main/BTShop");
        Game.Wait(1);
        string screen = Game.Screen();
        Assert.Contains("15off_t text \"69.66\"", screen); // knife 3: 67.6 x 1.07^2, 10% off
        Assert.Contains("T1 text \"10\"", screen);
        Assert.Contains("ShopList_title text \"9\"", screen);
        VShop shop = Game.UI<VShop>();
        Assert.Equal(new[] { "hrj342", "hrj342", "hrj342", "lklt9s", "hrj344" }, shop.List.GetChildren().Take(5)
            .Select(c => c.asCom.GetChild("n9").asLoader.url.Substring(13)));

        Game.Click("Shop/Shop_List/1/n9");
        Assert.Equal(3, Knife(1));
        // The purchase costs 69.66, taking 1000 down to 930.34.
        Assert.Equal("930.34", Gold);
        Assert.Equal(3, Data.GetInt(DataManger.DataKey.BuyShuriken, 0, 3));
        // Each purchase raises the price by a further factor of 1.07, and 69.66 × 1.07 truncates
        // to 74.53.
        Assert.Equal("74.53", shop.List.GetChildAt(1).asCom.GetChild("n9").asLoader.component.GetChild("15off_t").asTextField.text);
        Game.Click("Shop/Shop_List/3/n9");
        Assert.Equal(7, Knife(2));
        // This entry is paid in diamonds: knife 7 costs 40 of the 50.
        Assert.Equal(10, Data.GetInt(DataManger.DataKey.Diamond));
        Game.Click("Shop/Shop_List/4/n9");
        // With a saved maximum of 8, the knife that needs level 9 stays locked.
        AssertToast("Require Knife Level 9\\nTo Unlock!");

        bool shown = false;
        // The flag is set from the interstitial's close event, which is raised when the shop
        // closes.
        UnityHandler.Instance.onInterstitialClose += t => shown = true;
        Game.Click("Shop/ShopClose");
        Game.Wait(1.5f);
        Assert.True(shown);
        Assert.Equal("Main", Page);
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void TheShopRefusesWhenGoldDiamondsOrSlotsAreShort()
    {
        Boot(10, 8, "150|0", "1 1 1 1 1", ("Diamond", 10));
        Game.Click("Main/BTShop");
        Game.Wait(1);
        // With only 10 diamonds the purchase page opens instead of a sale, and neither the slot
        // nor the diamonds change.
        Game.Click("Shop/Shop_List/18/n9"); // knife 8 for 45 diamonds
        Assert.Contains("\nPurchase com", Game.Screen());
        Assert.Null(Knife(5));
        Assert.Equal(10, Data.GetInt(DataManger.DataKey.Diamond));
        Game.Wait(1);
        Game.Click("Purchase/Purchase_Close");
        Game.Wait(1);

        Game.Click("Shop/Shop_List/1/n9"); // knife 3 for 67.6, then 72.33
        Game.Click("Shop/Shop_List/1/n9");
        // Without a discount the two knife 3 purchases cost 67.6 and 72.33, which leaves 150 -
        // 139.93 = 10.07 gold.
        Assert.Equal((3, 3), (Knife(5), Knife(6)));
        // The next price is above the gold left, so the entry is dimmed to 0.7 and a further click
        // on it raises an exception.
        Assert.Equal(0.7f, Game.UI<VShop>().List.GetChildAt(1).asCom.GetChild("n9").alpha);
        Assert.ThrowsAny<System.Exception>(() => Game.Click("Shop/Shop_List/1/n9"));
        Game.Click("Shop/Shop_List/0/n9");
        AssertToast("No Empty Knife Slot!");
        // Five knives from Boot plus the two bought make seven, and the refused buy adds none.
        Assert.Equal(7, ShurikenData.GetShurikens().Count);
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void TheFreeKnifeComesToTheOpenShopAndNeedsTheWholeVideo()
    {
        // At level 46 the board has enough room that the free drops during the 300 s wait still
        // leave a slot for the free knife.
        Boot(46, 8, "0|0", "5"); // 13 slots: free drops (knives 3 to 5) leave room
        Game.Click("Main/BTShop");
        Game.Wait(1);
        GLoader free = Game.UI<VShop>().List.GetChildAt(17).asCom.GetChild("n9").asLoader; // knife 6
        Assert.Equal("ui://qf7u6hrxhrj342", free.url);
        // The free-knife offer appears after 300 s and changes the entry's icon while the shop
        // stays open.
        Game.Wait(300);
        Assert.True(GameClock.Instance.IsFreeKnife);
        Assert.Equal("ui://qf7u6hrxlklt9u", free.url);

        Game.Click("Shop/Shop_List/17/n9");
        Game.Wait(0.3f);
        // Escape pressed 0.3 s into the video abandons it: no knife is granted and the offer
        // remains.
        PlayerLoop.PressKey(KeyCode.Escape);
        Game.Wait(2);
        Assert.Equal("VShop", Page);
        Assert.DoesNotContain(ShurikenData.GetShurikens(), k => k.level == 6);
        Assert.Equal("ui://qf7u6hrxlklt9u", free.url);

        Game.Click("Shop/Shop_List/17/n9");
        Game.Wait(2);
        // Watching the whole video grants exactly one level 6 knife, clears the offer and puts the
        // normal icon back.
        Assert.Single(ShurikenData.GetShurikens(), k => k.level == 6);
        Assert.False(GameClock.Instance.IsFreeKnife);
        Assert.Equal("ui://qf7u6hrxhrj342", free.url);
        Assert.Empty(PlayerLoop.Errors);
    }
}
