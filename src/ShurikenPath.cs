/*
 * Builds lists of 1-based cell numbers for a square with side cells per row, numbered row by row
 * from the top-left, in a back-and-forth order. sweep walks rows from row x in the step direction
 * and flips its horizontal direction each row. GetPath splits one full top-down sweep into count
 * consecutive pieces.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 刀的路线：按行来回扫，格子编号从左上角的 1 开始按行排
/// </summary>
public static class ShurikenPath
{
    /// <summary>
    /// 把当前方阵顺着扫一遍，分成 count 段，等级最高的刀拿第一段
    /// </summary>
    public static List<List<int>> GetPath(int count)
    {
        List<int> all = GetOnePathDown(SingletonObj<SquareManger>.Instance.CurrentSide, 0, 0);
        List<List<int>> paths = new List<List<int>>();
        for (int i = 0; i < count; i++)
        {
            // Integer division: 9 cells and count 2 give pieces starting at 0 (4 cells) and 4 (5
            // cells). With 9 cells and count 12, the first piece is 0 long, so Mathf.Max makes it
            // 1. A count of 0 gives an empty list.
            int start = i * all.Count / count;
            //刀比格子多时只落在一格上
            paths.Add(all.GetRange(start, Mathf.Max((i + 1) * all.Count / count - start, 1)));
        }
        return paths;
    }

    /// <summary>
    /// 从第 x 行第 y 列往下扫到最后一行
    /// </summary>
    public static List<int> GetOnePathDown(int side, int x, int y)
    {
        return sweep(side, x, y, 1);
    }

    /// <summary>
    /// 从第 x 行第 y 列往上扫到第一行
    /// </summary>
    public static List<int> GetOnePathUp(int side, int x, int y)
    {
        return sweep(side, x, y, -1);
    }

    static List<int> sweep(int side, int x, int y, int step)
    {
        List<int> path = new List<int>();
        //第一行朝远的一边走
        bool right = 2 * y < side;
        for (int row = x; row >= 0 && row < side; row += step)
        {
            for (int i = 0; i < side; i++)
            {
                int col = right ? i : side - 1 - i;
                // Only the first row is cut, keeping the start column and the columns beyond it in
                // the travel direction.
                if (row != x || (right ? col >= y : col <= y))
                    path.Add(row * side + col + 1);
            }
            right = !right;
        }
        return path;
    }
}
