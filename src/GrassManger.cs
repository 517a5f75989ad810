/*
 * Holds the GrassCreator built in Awake and passes square building and grass choice to it.
 * WhichGrass stores each pick in CurrentGrass and then clears UseCurrentMaxLv, so a max-level
 * request affects only one pick.
 */
using System.Collections.Generic;
using UnityEngine;
using jalriNor.Excel;

/// <summary>
/// 青草管理器：选草和生成方阵的草
/// </summary>
public class GrassManger : SingletonObj<GrassManger>
{
    public GrassCreator GrassCreator;
    /// <summary>
    /// 当前方阵用的草
    /// </summary>
    public Grass CurrentGrass;
    /// <summary>
    /// 下一个方阵用掉落池里最高级的草（升级后）
    /// </summary>
    public bool UseCurrentMaxLv;
    public bool Debug;
    public int DebugGrassLv = 1;
    /// <summary>
    /// 亮暗草按行交替，否则按格交替
    /// </summary>
    public static bool StripeByRow;

    public override void Awake()
    {
        base.Awake();
        GrassCreator = new GrassCreator();
    }

    public List<GameObject> CreateSquareGrass(int side, GameObject root)
    {
        return GrassCreator.CreateSquareGrass(side, root);
    }

    public Grass WhichGrass()
    {
        CurrentGrass = GrassCreator.WhichGrass(UseCurrentMaxLv);
        UseCurrentMaxLv = false;
        return CurrentGrass;
    }
}
