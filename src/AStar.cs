/*
 * Finds a route across the grid with A*, and uncut (isWall) cells can still be entered at 30 extra
 * cost, so routes lean toward cut cells. FindPath keeps an unsorted open list and a closed set,
 * and it writes gCost, hCost and parent directly onto the grid's nodes. generatePath then follows
 * those parent links back from the end. Because search state lives on the nodes, each search
 * overwrites values left by the one before.
 */
using System.Collections.Generic;

/// <summary>
/// A*寻路：没割的格子（isWall）也能走，只是代价高，所以优先走割过的格子
/// </summary>
public class AStar
{
    /// <summary>
    /// 走进没割的格子多出的代价（直走一格是10）
    /// </summary>
    const int WallCost = 30;

    Grid grid;

    public AStar(Grid grid)
    {
        this.grid = grid;
    }

    /// <summary>
    /// 路线从终点排到起点
    /// </summary>
    public List<Grid.NodeItem> FindPath(Grid.NodeItem start, Grid.NodeItem end)
    {
        List<Grid.NodeItem> open = new List<Grid.NodeItem>();
        HashSet<Grid.NodeItem> closed = new HashSet<Grid.NodeItem>();
        start.gCost = 0;
        start.hCost = getDistance(start, end);
        start.parent = null;
        open.Add(start);
        while (open.Count > 0)
        {
            // Linear scan picks the lowest fCost and breaks ties by the smaller hCost, so each
            // step costs O(open.Count).
            Grid.NodeItem cur = open[0];
            for (int i = 1; i < open.Count; i++)
            {
                if (open[i].fCost < cur.fCost || (open[i].fCost == cur.fCost && open[i].hCost < cur.hCost))
                    cur = open[i];
            }
            open.Remove(cur);
            closed.Add(cur);
            if (cur == end)
                return generatePath(start, end);

            foreach (Grid.NodeItem n in grid.getNeibourhood(cur))
            {
                if (closed.Contains(n))
                    continue;
                // Example: a diagonal step from a node with g 20 into an uncut cell gives 20 + 14
                // + 30 = 64.
                int g = cur.gCost + getDistance(cur, n) + (n.isWall ? WallCost : 0);
                bool inOpen = open.Contains(n);
                // A node not yet in open takes fresh values here, which also overwrites stale
                // costs from an earlier search; a node already in open changes only when the new
                // route is cheaper.
                if (!inOpen || g < n.gCost)
                {
                    n.gCost = g;
                    n.hCost = getDistance(n, end);
                    n.parent = cur;
                    if (!inOpen)
                        open.Add(n);
                }
            }
        }
        // Reached when the open list empties without meeting end, meaning end is unreachable from
        // start.
        return null;
    }

    List<Grid.NodeItem> generatePath(Grid.NodeItem start, Grid.NodeItem end)
    {
        List<Grid.NodeItem> path = new List<Grid.NodeItem>();
        // Walks the parent chain this search built; start.parent was set to null, and the loop
        // stops on start itself.
        for (Grid.NodeItem n = end; n != start; n = n.parent)
            path.Add(n);
        path.Add(start);
        return path;
    }

    /// <summary>
    /// 斜走14，直走10
    /// </summary>
    int getDistance(Grid.NodeItem a, Grid.NodeItem b)
    {
        int x = System.Math.Abs(a.x - b.x);
        int y = System.Math.Abs(a.y - b.y);
        // Octile distance: for dx 3 and dy 1 it gives 14·1 + 10·2 = 34.
        return x > y ? 14 * y + 10 * (x - y) : 14 * x + 10 * (y - x);
    }
}
