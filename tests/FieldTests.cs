// The grass field: the blades' paths and routes, the managers behind the field, and the field played
// as the start plays it (knives dragged on and recalled, rounds, the speed boost).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Every test starts from its own Boot, so no state carries over from an earlier test. The
/// assertions reach the running game through the singletons, the saved values and the screen dump
/// that PlayerLoop and Game expose.
/// </summary>
public class FieldTests
{
    /// <summary>
    /// These are expression-bodied, so each use reads the current Instance. After a Boot the test
    /// therefore sees the new scene's managers rather than a reference kept from an earlier run.
    /// </summary>
    static ShurikenManger Blades => ShurikenManger.Instance;
    static Square Field => SquareManger.Instance.CurrentSquare;

    /// <summary>Past the tutorial, with knives of levels 3 (on the field), 1 and 2 in slots 1 to 3.</summary>
    static void Boot(params (string, object)[] more)
    {
        // The pairs in more are appended after these defaults, and Game.Boot writes them to
        // PlayerPrefs in order. A later pair with the same key therefore overwrites the default,
        // as the level-up test does with its own Shurikens list.
        var saved = new List<(string, object)> { ("TutorialStep", 18), ("MaxShurikenLevel", 3),
            ("Shurikens", "[{\"Location\":1,\"level\":3,\"isInSquare\":true},{\"Location\":2,\"level\":1,\"isInSquare\":false},{\"Location\":3,\"level\":2,\"isInSquare\":false}]") };
        saved.AddRange(more);
        // Game.Boot stores int values with SetInt and everything else as its ToString text.
        Game.Boot(saved.ToArray());
    }

    /// <summary>
    /// Cells are numbered 1 to side*side row by row: (n-1)/side is the row and (n-1)%side is the
    /// column. Each consecutive pair must be exactly one step apart. With side 6, going from cell 6
    /// (row 0, col 5) to cell 7 (row 1, col 0) is a distance of 6 and fails, so a sweep has to
    /// snake back along each row.
    /// </summary>
    static void AssertSteps(List<int> path, int side)
    {
        for (int i = 1; i < path.Count; i++)
            Assert.Equal(1, System.Math.Abs((path[i] - 1) / side - (path[i - 1] - 1) / side) + System.Math.Abs((path[i] - 1) % side - (path[i - 1] - 1) % side));
    }

    [Fact]
    public void SweepsCoverTheSquareCellByCellFromTheirCorner()
    {
        // This covers both even and odd sides, so a sweep cannot depend on ending on a particular
        // edge.
        for (int side = 6; side <= 12; side++)
        {
            List<int> down = ShurikenPath.GetOnePathDown(side, 0, 0), up = ShurikenPath.GetOnePathUp(side, side - 1, 0);
            // Sorting the path and comparing it with 1..side*side proves that every cell appears
            // exactly once, with none missing or repeated.
            Assert.Equal(Enumerable.Range(1, side * side), down.OrderBy(n => n));
            Assert.Equal(Enumerable.Range(1, side * side), up.OrderBy(n => n));
            // For side 6 the expected pair is (1, 31): the down sweep starts at the top-left cell
            // and the up sweep at the first cell of the last row.
            Assert.Equal((1, side * (side - 1) + 1), (down[0], up[0]));
            AssertSteps(down, side);
            AssertSteps(up, side);
        }
        // from inside: the rest of the row, then only the rows on that side
        Assert.Equal(new[] { 59, 60, 61, 62, 63, 64 }, ShurikenPath.GetOnePathDown(8, 7, 2));
        // (4, 8) on a 9-wide square is cell 4*9+8+1 = 45, the last cell of row 4. The sweep covers
        // 1..45, which is rows 0 to 4 and nothing below. In the same way, (7, 2) on side 8 is cell
        // 59, and its sweep runs to 64, the end of the last row.
        List<int> top = ShurikenPath.GetOnePathUp(9, 4, 8);
        Assert.Equal(45, top[0]);
        Assert.Equal(Enumerable.Range(1, 45), top.OrderBy(n => n));
    }

    [Fact]
    public void GetPathSharesTheSquareAmongTheBlades()
    {
        Boot();
        int side = SquareManger.Instance.CurrentSide;
        foreach (int count in new[] { 1, 4, 7 })
        {
            // Joining the blades' paths in order must give the single corner sweep back, so
            // GetPath cuts that sweep into consecutive pieces. Their lengths differ by at most
            // one; for example, 36 cells over 7 blades can only give pieces of 5 and 6.
            List<List<int>> paths = ShurikenPath.GetPath(count);
            Assert.Equal(count, paths.Count);
            Assert.Equal(ShurikenPath.GetOnePathDown(side, 0, 0), paths.SelectMany(p => p));
            Assert.True(paths.Max(p => p.Count) - paths.Min(p => p.Count) <= 1);
        }
        // With more blades than cells, every returned path still holds exactly one cell; none of
        // them comes back empty.
        Assert.All(ShurikenPath.GetPath(side * side + 3), p => Assert.Single(p));
    }

    [Fact]
    public void RoutesCrossUncutGrassOnlyWhenTheyMust()
    {
        // Node n is at x = (n-1)/6 and y = (n-1)%6, so 1 is a corner and 36 is the opposite
        // corner.
        var grid = new Grid(6);
        grid.setGrasses(Enumerable.Range(0, 36).Select(i => new GameObject("g" + i)).ToList());
        var star = new AStar(grid);
        List<Grid.NodeItem> route = star.FindPath(grid.GetNode(1), grid.GetNode(36));
        // The route is listed from the target back to the start. Each step of 7 moves one row and
        // one column at once, so diagonal steps are allowed: 36 is (5,5) and 29 is (4,4).
        Assert.Equal(new[] { 36, 29, 22, 15, 8, 1 }, route.Select(n => n.x * 6 + n.y + 1));
        // A route whose start and end are the same node holds only that node.
        Assert.Single(star.FindPath(grid.GetNode(8), grid.GetNode(8)));

        // row 2 is cut: going along it beats the straight line over the grass of row 1
        for (int n = 7; n <= 12; n++) grid.GetNode(n).CutDown();
        // Nodes 7 to 12 are row x = 1. A route such as 1, 8, 9, 10, 11, 6 dips diagonally into the
        // cut row and back. It has the same 6 nodes as the straight line along row 0, yet it
        // crosses no uncut grass between its ends.
        route = star.FindPath(grid.GetNode(1), grid.GetNode(6));
        Assert.Equal((6, 1), (route[0].y + 1, route.Last().y + 1));
        Assert.All(route.Skip(1).Take(route.Count - 2), n => Assert.False(n.isWall));
        Assert.Equal(6, route.Count);
    }

    [Fact]
    public void SavedFieldKnivesComeBackAndCutTheirPaths()
    {
        Boot();
        // The field and the manager hold the same list instance, so a knife added or removed
        // through either one shows up in both.
        Assert.Same(Blades.Shurikens, Field.Shurikens);
        Shuriken blade = Assert.Single(Blades.Shurikens).GetComponent<Shuriken>();
        Assert.Equal((3, 1), (blade.Level, blade.Location));
        // A lone field knife gets the whole corner sweep as its path.
        Assert.Equal(ShurikenPath.GetPath(1)[0], blade.Path);
        Assert.True(blade.gameObject.activeSelf);
        // Cell 1 is the first cell of that path, so the 5 s that Game.Boot waits is enough to cut
        // it.
        Assert.True(Field.grid.GetNode(1).Grass == null);
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void ADraggedKnifeJoinsTheFieldWhereDropped()
    {
        Boot();
        string gold = Game.Main.FindObject("gold_n").asTextField.text;
        // Slot children are zero-based while Locations are 1-based, so child 2 holds the level 2
        // knife saved at Location 3.
        Game.Drag("Main/MainSlot/2/DartsIcon", "Main/turn");
        Shuriken blade = Blades.Shurikens[1].GetComponent<Shuriken>();
        Assert.Equal((2, 3), (blade.Level, blade.Location));
        // The path starts from the node under the drop point, not from the corner, so a dropped
        // knife begins its sweep where it lands.
        Grid.NodeItem drop = Field.GetNode(new Vector3(-0.5f, 0, 0));
        Assert.Equal(ShurikenPath.GetOnePathDown(SquareManger.Instance.CurrentSide, drop.x, drop.y), blade.Path);
        // The field now holds two knives against a cap of two; the next test hits that cap.
        Assert.Equal("2/2", Field.SquareText.text);
        Game.Wait(3);
        Assert.NotEqual(gold, Game.Main.FindObject("gold_n").asTextField.text);
    }

    [Fact]
    public void PastTheCapAKnifeStaysAndARecalledOneLeaves()
    {
        Boot();
        Game.Drag("Main/MainSlot/2/DartsIcon", "Main/turn");
        // CheckMax returns false while the field is full and true again once a knife has left, as
        // the later assertion shows.
        Assert.False(Blades.CheckMax());
        Game.Drag("Main/MainSlot/1/DartsIcon", "Main/turn");
        Assert.Contains("Maximum Number Of Knives!", Game.Screen());
        Assert.Equal(2, Blades.Shurikens.Count);

        GameObject first = Blades.Shurikens[0];
        // Clicking a board slot whose knife is on the field recalls that knife. The knife saved at
        // Location 1 leaves and the one at Location 3 stays.
        Game.Click("Main/MainSlot/0/DartsIcon");
        Assert.Equal(3, Assert.Single(Blades.Shurikens).GetComponent<Shuriken>().Location);
        Assert.True(Blades.CheckMax());
        Game.Wait(2.5f);
        // The == check is used because Unity's overloaded equality reports a destroyed object as
        // null even though the C# reference is still set.
        Assert.True(first == null);
    }

    [Fact]
    public void ABareSquareGivesWayToANewRound()
    {
        Boot();
        GameObject root = Field.GrassRoot;
        // This polls for at most 240 half-second steps (120 s) and stops as soon as the grass root
        // has been replaced.
        for (int i = 0; i < 240 && Field.GrassRoot == root; i++) Game.Wait(0.5f);
        Assert.True(root == null);
        Assert.True(Field.CheckGrasses());
        Game.Wait(2);
        Assert.True(SquareManger.Instance.isInCutting);
        Assert.True(Blades.Shurikens[0].activeSelf);
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void ALevelUpToABiggerSquareMovesTheFieldOntoItWithTheStrongestGrass()
    {
        // The overriding list puts a level 1 knife on the field and two level 2 knives in slots 2
        // and 3. Merging those two level 2 knives gives the experience that brings up the level-up
        // page claimed below.
        Boot(("Level", 4), ("Exp", 24), ("Shurikens", "[{\"Location\":1,\"level\":1,\"isInSquare\":true},{\"Location\":2,\"level\":2,\"isInSquare\":false},{\"Location\":3,\"level\":2,\"isInSquare\":false}]"));
        Game.Drag("Main/MainSlot/1/DartsIcon", "Main/MainSlot/2/DartsIcon");
        Game.Wait(3);
        Game.Click("LevelUp/LevelUp_Claim");
        Game.Wait(3);
        Assert.Equal((7, 7), (SquareManger.Instance.CurrentSide, Field.Side));
        // After the level-up the grass is the last entry of level 5's reward list.
        Assert.Equal(DataHelper.Instance.FindReward(5).Last().item_id, GrassManger.Instance.CurrentGrass.grass_id);
        Shuriken blade = Blades.Shurikens[0].GetComponent<Shuriken>();
        Assert.Equal(ShurikenPath.GetPath(1)[0], blade.Path);
        Assert.True(blade.gameObject.activeSelf && SquareManger.Instance.isInCutting);
        Assert.True(PlayerLoop.Errors.Count == 0, string.Join("\n", PlayerLoop.Errors));
    }

    [Fact]
    public void TheSpeedBoostBringsTheCutterAndSendsItBack()
    {
        Boot();
        Cutter cutter = Blades.SpeedCutter;
        Assert.Equal(3, cutter.Level);
        Vector3 parked = cutter.transform.position;
        // The cutter waits one unit to the left of the field's left-up node, which is where it has
        // to be found again after the boost.
        Assert.Equal(Field.GetLeftUpNode().pos.x - 1, parked.x, 3);
        GameClock.Instance.AddSpeedUpTime(4);
        Game.Wait(2);
        // After 2 s of a 4 s boost the cutter has left its parked spot; 5 s later it is back at
        // exactly the same position.
        Assert.True(Vector3.Distance(parked, cutter.transform.position) > 1);
        Game.Wait(5);
        Assert.Equal(parked, cutter.transform.position);
    }

    [Fact]
    public void GrassComesFromThePlayersPoolAndAfterALevelUpItsStrongest()
    {
        Boot();
        List<jalriNor.Excel.Reward> pool = DataHelper.Instance.FindReward(1);
        GrassManger grass = GrassManger.Instance;
        Assert.Contains(grass.CurrentGrass.grass_id, pool.Select(r => r.item_id));
        grass.UseCurrentMaxLv = true;
        // The flag makes WhichGrass pick the last grass in the pool. The flag is cleared by that
        // same call, so it affects only one pick.
        Assert.Equal(pool.Last().item_id, grass.WhichGrass().grass_id);
        Assert.Same(grass.CurrentGrass, DataHelper.Instance.FindGrass(pool.Last().item_id));
        Assert.False(grass.UseCurrentMaxLv);
    }

    [Fact]
    public void PoolsHandBackWhatTheyTookBack()
    {
        // Replacing the default list with an empty one boots a board and field with no knives.
        Boot(("Shurikens", "[]"));
        PoolManger pools = PoolManger.Instance;
        pools.GrassPool.SetGrassLevel(4);
        GameObject grass = pools.GrassPool.Get();
        Assert.Equal(4, grass.GetComponent<ManualGrassSquare>().GrassData.grass_order);
        pools.GrassPool.Recycle(grass);
        // A grass taken after its own Recycle is the same object, so the pool hands out returned
        // objects rather than creating new ones.
        Assert.Same(grass, pools.GrassPool.Get());

        GameObject coin = pools.GrassGoldActionpool.Get();
        Assert.Same(pools.GrassGoldActionpool, coin.GetComponent<GoldProp>().Pool);
        coin.GetComponent<GoldProp>().Play();
        // After Play runs, the coin deactivates itself within 1.2 s and returns to the pool it
        // points at, which is why the next Get hands it out again.
        Game.Wait(1.2f);
        Assert.False(coin.activeSelf);
        Assert.Same(coin, pools.GrassGoldActionpool.Get());

        Assert.NotNull(pools.GrassHpPool.Get().GetComponent<GrassHP>());
        Assert.NotNull(pools.StonePool.Get());
        FairyGUI.GComponent little = pools.GoldActionPool.Get(VGoldAction.ActionSize.little);
        pools.GoldActionPool.Recycle(little, VGoldAction.ActionSize.little);
        // Recycled gold actions are kept per size, so a little one is never handed out for a large
        // request.
        Assert.NotSame(little, pools.GoldActionPool.Get(VGoldAction.ActionSize.large));
        Assert.Same(little, pools.GoldActionPool.Get(VGoldAction.ActionSize.little));
    }
}
