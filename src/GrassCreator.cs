/*
 * Loads grass prefabs once and builds a side by side field of tiles centred on the world origin,
 * alternating bright and dark prefabs of one grass kind. The kind comes from the GrassManger
 * singleton, or from its debug level when debug is on. WhichGrass and randomReward pick a grass
 * record by a weighted draw from the current level's reward list. Mini game grass comes from the
 * shared pool instead.
 */
using System.Collections.Generic;
using UnityEngine;
using jalriNor.Excel;

/// <summary>
/// 青草 创造者
/// </summary>
public class GrassCreator
{
    /// <summary>
    /// Each grass kind owns two neighbouring entries, bright then dark.
    /// </summary>
    private GameObject[] grassesPrefab;
    private GameObject[] MinigrassesPrefab;

    public GrassCreator()
    {
        grassesPrefab = new GameObject[70];
        MinigrassesPrefab = new GameObject[35];
        for (int i = 0; i < 70; i++)
        {
            grassesPrefab[i] = Resources.Load("Prefab/Grasses/Grasses" + (i + 1)) as GameObject;
        }
        for (int i = 0; i < 35; i++)
        {
            MinigrassesPrefab[i] = Resources.Load("Prefab/MiniGameGrasses/MGG_" + (i + 1)) as GameObject;
        }
    }

    /// <summary>
    /// 创建青草正方形
    /// </summary>
    /// <param name="side">方阵边长</param>
    /// <param name="root">父节点</param>
    /// <returns>灵草列表</returns>
    public List<GameObject> CreateSquareGrass(int side, GameObject root)
    {
        if (grassesPrefab == null || side <= 0) return null;

        List<GameObject> ret = new List<GameObject>(9);
        GrassManger manger = SingletonObj<GrassManger>.Instance;
        jalriNor.Excel.Grass Selected = manger.WhichGrass();
        int Count = 1;

        bool IsEven = side % 2 == 0; //是否是偶数边长，决定是否有偏移
        int Offset = IsEven ? side / 2 : (side - 1) / 2; //中心偏移量，整体居中

        for (int i = 0; i < side; i++)
        {
            bool ExchangeColor = i % 2 == 0;
            for (int j = 0; j < side; j++)
            {
                // With StripeByRow, whole rows alternate and even rows are bright. Otherwise the
                // tiles form a checkerboard: even rows are bright at odd j, and odd rows at even
                // j.
                bool IsBright = GrassManger.StripeByRow ? ExchangeColor : ((ExchangeColor ? j + 1 : j) % 2 == 0);
                //根据模式颜色顺序有所区别
                GameObject grass = null;
                if (manger.Debug)
                {
                    // Kind n uses entry 2n - 2 when bright and 2n - 1 when dark, e.g. order 3
                    // gives Grasses5 and Grasses6.
                    grass = GameObject.Instantiate(grassesPrefab[(IsBright ? manger.DebugGrassLv * 2 - 1 : manger.DebugGrassLv * 2) - 1]) as GameObject;
                    //亮色：请求等级的奇数级，暗色：请求等级的偶数级
                }
                else
                {
                    grass = GameObject.Instantiate(grassesPrefab[(IsBright ? Selected.grass_order * 2 - 1 : Selected.grass_order * 2) - 1]) as GameObject;
                }
                // With side 4, Offset is 2, so x runs from -1.5 to 1.5 and z from 1.5 to -1.5.
                // With side 3, Offset is 1, so x runs from -1 to 1. The world position is set
                // before parenting, so the root does not move the tiles.
                grass.transform.position = new Vector3(IsEven ? j - Offset + 0.5f : j - Offset,//奇数和偶数位置有偏差
                                                        0,
                                                        IsEven ? Offset - i - 0.5f : Offset - i);
                grass.name = "Square" + (Count);
                grass.transform.parent = root.transform;
                // The tile gets the selected record's data even in debug mode.
                grass.GetComponent<GrassSquare>().SetGrassData(Selected);
                ++Count;
                ret.Add(grass);
            }
        }
        return ret;
    }

    /// <summary>
    /// 根据掉落池生成当前权重下青草等级
    /// </summary>
    public jalriNor.Excel.Grass WhichGrass(bool useMax)
    {
        // Level defaults to 1 when no value is stored.
        int Level = DataManger.Instance.GetInt(DataManger.DataKey.Level,1);
        List<Reward> ExcelList = DataHelper.Instance.FindReward(Level);
        if(ExcelList == null || ExcelList.Count == 0)
        {
            return null;
        }
        string return_Id = string.Empty;
        if (ExcelList.Count == 1) return_Id = ExcelList[0].item_id;
        else
        {
            return_Id = randomReward(ExcelList).item_id;
        }
        // useMax overrides the draw with the list's last entry.
        if (useMax)
        {
            return_Id = ExcelList[ExcelList.Count - 1].item_id;
        }
        return DataHelper.Instance.FindGrass(return_Id);
    }

    private Reward randomReward(List<Reward> grasses)
    {
        int TotalWeight = 0;
        for (int i = 0; i < grasses.Count; i++)
        {
            TotalWeight += grasses[i].weight;
        }
        // The draw lies in [0, TotalWeight), and each entry claims a span as long as its weight.
        // With weights 5, 3, 2, a draw of 6 passes the first entry (6 - 5 = 1) and lands in the
        // second.
        int Value = Random.Range(0, TotalWeight);
        for (int i = 0; i < grasses.Count; i++)
        {
            if (Value < grasses[i].weight)
            {
                return grasses[i];
            }
            else
            {
                Value -= grasses[i].weight;
            }
        }
        return null;
    }

    /// <summary>
    /// 创建小游戏界面青草
    /// </summary>
    /// <param name="lv">等级</param>
    public GameObject CreateMiniGameGrass(int lv)
    {
        // The level must be set before Get so the pooled grass matches it.
        PoolManger.Instance.GrassPool.SetGrassLevel(lv);
        return PoolManger.Instance.GrassPool.Get();
    }

}
