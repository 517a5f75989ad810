/*
 * Tests BigNumber's mantissa-and-unit arithmetic, comparison and short display forms, then the
 * game itself: saved progress across a restart, per-level purchase pricing, data table lookups and
 * the grid's nearby-node search. The game tests boot through Game.Boot with preset saved keys, act
 * through Main, DataHelper and DataManger, then restart or query and check the stored values.
 */
using Xunit;

public class BigNumberTests
{
    /// <summary>
    /// Builds a BigNumber from a value and a unit name, so each assertion can state amounts the way
    /// the game writes them.
    /// </summary>
    static BigNumber N(double n, string unit = "") => new BigNumber().SetNumber(n, unit);

    [Fact]
    public void AmountsKeepAMantissaBelowAThousandAndAUnit()
    {
        // 1,500,000 normalises to mantissa 1.5 at unit index 2, two steps of a thousand; 2500 T
        // carries up into the next unit as 2.5, and 0.25 K drops back down to 250 at unit 0.
        BigNumber b = N(1500000);
        Assert.Equal((1.5, 2), (b.number, b.units));
        Assert.Equal((2.5, 5), (N(2500, "T").number, N(2500, "T").units));
        Assert.Equal((250.0, 0), (N(0.25, "K").number, N(0.25, "K").units));
    }

    [Fact]
    public void AddingAndSubtractingWorkAcrossUnits()
    {
        // 1.5 M plus 500 K must give exactly 2 M, so addition has to bridge the one-unit gap
        // between the operands.
        BigNumber b = N(1.5, "M").Add(N(500, "K"));
        Assert.Equal((2.0, 2), (b.number, b.units));
        // 1 K minus 999.95 leaves about 0.05, which must fall back to unit 0; only a bound is
        // checked because double subtraction is inexact.
        b = N(1, "K").Minus(N(999.95));
        Assert.Equal(0, b.units);
        Assert.True(b.number <= 0.1);
        // 3 B minus 3000 M is exactly zero and must read as 0 at unit 0, not as a zero mantissa at
        // a higher unit.
        Assert.Equal((0.0, 0), (N(3, "B").Minus(N(3000, "M")).number, N(3, "B").Minus(N(3000, "M")).units));
    }

    [Fact]
    public void ComparisonMeansAtLeast()
    {
        Assert.True(N(1, "K").IsBiggerThan(N(999)));
        Assert.False(N(999).IsBiggerThan(N(1, "K")));
        // 2 M and 2000 K are equal and the check still passes, so IsBiggerThan means
        // greater-or-equal even across units.
        Assert.True(N(2, "M").IsBiggerThan(N(2000, "K")));
        Assert.False(N(0).IsBiggerThan(N(0.5)));
    }

    [Fact]
    public void TimesDivisionAndDoubles()
    {
        // Division of two BigNumbers gives a plain ratio (2 M / 500 K = 4), while the instance
        // Division(2) halves 2 K to 1 K and keeps the unit.
        Assert.Equal(1500.0, BigNumber.Times(N(1.5), 1000).TryGetDouble(), 6);
        Assert.Equal(4.0, BigNumber.Division(N(2, "M"), N(500, "K")).TryGetDouble(), 6);
        Assert.Equal((1.0, 1), (N(2, "K").Division(2).number, N(2, "K").Division(2).units));
    }

    [Fact]
    public void DisplayIsShortWithTheUnit()
    {
        // ToString keeps three significant digits (1234.5 → 1.23K), To3LengthString keeps three
        // digits before the unit, ToMax5LengthString allows two decimals, and values under a
        // thousand show with no unit.
        Assert.Equal("1.23K", N(1234.5).ToString());
        Assert.Equal("12.3M", N(12345678).To3LengthString());
        Assert.Equal("123K", N(123456).To3LengthString());
        Assert.Equal("123.46K", N(123456).ToMax5LengthString());
        Assert.Equal("7", N(7).ToString());
    }
}

public class SavedStateTests
{
    [Fact]
    public void GoldDiamondsKnivesAndLevelSurviveARestart()
    {
        Game.Boot(("TutorialStep", 18));
        Main main = Game.Main;
        Slot slot = main.MergeHelper.FindEmpty();
        var knife = new ShurikenData { level = 3, Location = slot.index };
        main.AddShuriken(knife, Main.AddKnifeType.Buy);
        slot.SetData(knife);
        main.AddGold(new BigNumber().SetNumber(2, "K"), Main.SenderType.Shop);
        main.AddDiamond(7, Main.SenderType.Shop);
        // One more than level 1's level_exp crosses into level 2 with 1 exp left over, checked
        // after the restart as (2, 1).
        main.AddExp(DataHelper.Instance.FindExpData(1).level_exp + 1);
        Game.Wait(2);
        Game.Restart();
        Assert.Contains(Game.Main.Shurikens, k => k.level == 3 && k.Location == slot.index && !k.isInSquare);
        // The gold must come back as 2.2K once the 2 K added here is counted in.
        Assert.Equal("2.2K", DataManger.Instance.GetBigNumber(DataManger.DataKey.Gold).ToString());
        Assert.Equal(GameParameter.InitDiamond + 7, DataManger.Instance.GetInt(DataManger.DataKey.Diamond));
        Assert.Equal((2, 1), (DataManger.Instance.GetInt(DataManger.DataKey.Level), DataManger.Instance.GetInt(DataManger.DataKey.Exp)));
        Assert.Contains("grade_n text \"2\"", Game.Screen());
    }

    [Fact]
    public void PurchaseCountsAreKeptPerKnifeLevel()
    {
        // BuyShuriken_2 = 3 records three purchases of the level 2 knife, so its price is the base
        // times item_price_grow cubed. Level 1 keeps its base price, and the plain BuyShuriken
        // count stays 0.
        Game.Boot(("TutorialStep", 18), ("BuyShuriken_2", 3));
        jalriNor.Excel.ItemInfo one = DataHelper.Instance.FindShuriken(1), two = DataHelper.Instance.FindShuriken(2);
        var price = new BestPrice(two, new BigNumber());
        price.RefreshPrice();
        Assert.Equal(two.item_price * System.Math.Pow(two.item_price_grow, 3), price.Price.TryGetDouble(), 3);
        price = new BestPrice(one, new BigNumber());
        price.RefreshPrice();
        Assert.Equal(one.item_price, price.Price.TryGetDouble(), 3);
        Assert.Equal(0, DataManger.Instance.GetInt(DataManger.DataKey.BuyShuriken));
    }
}

public class TableTests
{
    [Fact]
    public void TablesGiveTheKnifeLevelAndRewardRowsTheJobsUse()
    {
        Game.Boot(("TutorialStep", 18));
        DataHelper data = DataHelper.Instance;
        var knives = data.FindAllKnives();
        Assert.Equal(GameParameter.MaxShurikenLV, knives.Count);
        for (int i = 1; i < knives.Count; i++)
            Assert.Equal(i + 1, knives[i].item_level);
        Assert.Equal(GameParameter.MaxLevel, data.FindAllExpData().Count);
        // Every free-drop row for a level must carry an item_id whose number after the sixth
        // character lies between 1 and that level.
        foreach (int level in new[] { 1, 7, 30 })
            Assert.All(data.FindFreeDrop(level), r => Assert.InRange(int.Parse(r.item_id.Substring(6)), 1, level));
        Assert.Equal(6, data.FindSpinReward("ad_slot").Count);
        // Both spin tables list the same item ids in the same order, one row per wheel cell.
        Assert.Equal(data.FindSpinReward("ad_slot").ConvertAll(r => r.item_id), data.FindSpinReward("diamond_slot").ConvertAll(r => r.item_id));
        for (int day = 1; day <= 7; day++) Assert.NotEmpty(data.FindDailyReward(day));
        Assert.Equal(9, data.GetAllTasks().Count);
        // Buff level 0 has no offline-earnings row, so the lookup returns null.
        Assert.Null(data.FindOfflineEarningUpBuff(0));
    }
}

public class GridTests
{
    [Fact]
    public void TheRingSearchStartsAtTheMiddleOfTheSideItLooksTowards()
    {
        UnityEngine.PlayerLoop.Reset();
        Square square = new UnityEngine.GameObject("Square").AddComponent<Square>();
        square.Init(5);
        var grasses = new System.Collections.Generic.List<UnityEngine.GameObject>(new UnityEngine.GameObject[25]);
        grasses[1 * 5 + 0] = new UnityEngine.GameObject("up-left");
        grasses[3 * 5 + 0] = new UnityEngine.GameObject("down-left");
        // Only two grass cells are placed, both in column 0, one above and one below row 2. The
        // plain left search must find the upper one and the anticlockwise variant the lower one.
        square.SetGrasses(grasses, null);
        Grid.NodeItem centre = square.GetNode(13);
        Assert.Equal("down-left", square.GetNearbyNode(centre, Grid.CheckType.LeftAntiCW).Grass.name);
        Assert.Equal("up-left", square.GetNearbyNode(centre, Grid.CheckType.Left).Grass.name);
    }
}
