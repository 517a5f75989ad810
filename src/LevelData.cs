/*
 * Turns a square, row-major list of raw tile codes into per-cell drawing flags and saves them in
 * run-length form. AddLand is the entry point. processData maps object and land codes straight to
 * single flags. Every other cell goes to processEmpty, which reads its eight neighbours in the raw
 * list and builds edge and corner bits. The result becomes a Land, which packs runs of zero cells
 * as negative counts. Land is what ToJson writes, and GetRealData expands it back when needed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
/// <summary>
/// 地图数据
/// </summary>
public class LevelData
{
    #region 宏定义

    /// <summary>
    /// Raw tile codes as they arrive in the list passed to AddLand; two codes can map to the same
    /// flag.
    /// </summary>
    public const int MAP_TAG1 = 16;
    public const int MAP_TAG2 = 41;
    public const int MAP_STONE = 42;
    public const int MAP_STONE2 = 17;
    public const int MAP_CRYSTAL = 43;
    public const int MAP_FENCES = 44;
    public const int MAP_LAND = 7;
    public const int MAP_LAND2 = 32;
    public const int MAP_EMPTY = 0;

    #endregion 宏定义

    #region 标志位定义
    /// <summary>
    /// Output bit flags, combined with + and ^ in processEmpty. ANGLE1–4 mark the up-left,
    /// up-right, down-right and down-left diagonal neighbours, and SIDE1–4 the up, right, down and
    /// left neighbours.
    /// </summary>
    public static int ANGLE1 = 1;       //是否是拐角

    public static int ANGLE2 = 2;       //是否是拐角

    public static int ANGLE3 = 4;       //是否是拐角

    public static int ANGLE4 = 8;       //是否是拐角

    public static int SIDE1 = 0x10;     //上为空

    public static int SIDE2 = 0x20;     //右为空

    public static int SIDE3 = 0x40;     //下为空

    public static int SIDE4 = 0x80;     //左为空

    public static int TAG1 = 0x200;     //标签

    public static int STONE = 0x400;    //石头

    public static int CRYSTAL = 0x800;  //钻石

    public static int FENCES = 0x1000;  //栅栏

    public static int LAND = 0x100;

    #endregion 标志位定义

    /// <summary>
    /// Width and height in cells; the neighbour bounds checks treat the map as side by side.
    /// </summary>
    public int Side;     // Number of cells per level side.

    public int Id;

    public Land LandData;

    public LevelData(int id, int side)
    {
        Id = id;
        Side = side;
    }

    public LevelData()
    { }

    /// <summary>
    /// 添加地形数据data是一维数组
    /// </summary>
    /// <param name="data"></param>
    /// <param name="side"></param>
    public void AddLand(List<int> datas, int side)
    {
        List<int> data = processData(datas, side);
        LandData = new Land(data, side);
    }

    private List<int> processData(List<int> datas, int side)
    {
        List<int> data = new List<int>();
        for (int i = 0; i < datas.Count; i++)
        {
            // Unlisted codes fall to default and are handled exactly like MAP_EMPTY and
            // MAP_FENCES.
            switch (datas[i])
            {
                case MAP_TAG1:
                case MAP_TAG2:
                    data.Add(TAG1);
                    break;
                case MAP_STONE:
                case MAP_STONE2:
                    data.Add(STONE);
                    break;
                case MAP_CRYSTAL:
                    data.Add(CRYSTAL);
                    break;
                case MAP_LAND:
                case MAP_LAND2:
                    data.Add(LAND);
                    break;
                case MAP_FENCES:
                case MAP_EMPTY:
                    data.Add(processEmpty(i, datas, side));
                    break;
                default:
                    data.Add(processEmpty(i, datas, side));
                    break;
            }
        }
        return data;
    }

    /// <summary>
    /// x is the row and y the column. For side 3 and index 4, that gives x=1 and y=1, so the
    /// neighbour above is index (0)*3+1 = 1. Neighbours outside the grid are skipped, so border
    /// cells get no bits on their outer side.
    /// </summary>
    private int processEmpty(int index, List<int> datas, int side)
    {
        int data = 0;
        int x = index / side;
        int y = index % side;
        //处理拐点
        if (x - 1 >= 0 && y - 1 >= 0 && checkEmpty(datas[(x - 1) * side + y - 1]))
        {
            data += ANGLE1;
        }
        if (x - 1 >= 0 && y + 1 < side && checkEmpty(datas[(x - 1) * side + y + 1]))
        {
            data += ANGLE2;
        }
        if (x + 1 < side && y + 1 < side && checkEmpty(datas[(x + 1) * side + y + 1]))
        {
            data += ANGLE3;
        }
        if (x + 1 < side && y - 1 >= 0 && checkEmpty(datas[(x + 1) * side + y - 1]))
        {
            data += ANGLE4;
        }
        //处理直线
        if (x - 1 >= 0 && checkEmpty(datas[(x - 1) * side + y]))
        {
            data += SIDE1;
            if ((data | ANGLE1) == data)
            {
                data ^= ANGLE1;
            }
            if ((data | ANGLE2) == data)
            {
                data ^= ANGLE2;
            }
        }
        if (y + 1 < side && checkEmpty(datas[x * side + y + 1]))
        {
            data += SIDE2;
            if ((data | ANGLE2) == data)
            {
                data ^= ANGLE2;
            }
            if ((data | ANGLE3) == data)
            {
                data ^= ANGLE3;
            }
        }
        if (x + 1 < side && checkEmpty(datas[(x + 1) * side + y]))
        {
            data += SIDE3;
            if ((data | ANGLE3) == data)
            {
                data ^= ANGLE3;
            }
            if ((data | ANGLE4) == data)
            {
                data ^= ANGLE4;
            }
        }
        if (y - 1 >= 0 && checkEmpty(datas[x * side + y - 1]))
        {
            data += SIDE4;
            if ((data | ANGLE4) == data)
            {
                data ^= ANGLE4;
            }
            if ((data | ANGLE1) == data)
            {
                data ^= ANGLE1;
            }
        }
        // The fence flag is added on top of the neighbour bits, so a fence cell still carries edge
        // and corner information.
        if (datas[index] == MAP_FENCES)
        {
            data += FENCES;
        }
        return data;
    }

    /// <summary>
    /// True only for land, land2, tag1, tag2 and crystal codes. Stones, fences and empty codes
    /// count as non-matching neighbours.
    /// </summary>
    private bool checkEmpty(int id)
    {
        return id == MAP_LAND || id == MAP_TAG1 || id == MAP_CRYSTAL || id == MAP_LAND2 || id == MAP_TAG2;
    }

    #region Json实现

    /// <summary>
    /// LandData must already be set by AddLand or FromJson, otherwise LandData.ToJson throws.
    /// </summary>
    public LitJson.JsonData ToJson()
    {
        LitJson.JsonData json = new LitJson.JsonData();
        json["side"] = Side;
        json["id"] = Id;
        json["data"] = LandData.ToJson();
        return json;
    }

    public void FromJson(LitJson.JsonData json)
    {
        Side = (int)json["side"];
        Id = (int)json["id"];
        LandData = new Land();
        LandData.FromJson(json["data"]);
    }
    #endregion Json实现

    [System.Serializable]
    public class Land
    {
        public int Side;
        public List<int> SimpleData;

        /// <summary>
        /// 实际数据
        /// </summary>
        [System.NonSerialized]
        public List<int> Data = null;

        /// <summary>
        /// Runs of consecutive zeros are stored as one negative count. Positive values are kept as
        /// they are. Example: [0,0,0,256,0] becomes [-3,256,-1]. This only works because every flag
        /// value is positive.
        /// </summary>
        public Land(List<int> datas, int side)
        {
            SimpleData = new List<int>();
            int block = 0;
            for (int i = 0; i < datas.Count; i++)
            {
                if (datas[i] == 0)
                {
                    block++;
                    continue;
                }
                else
                {
                    if (block != 0)
                    {
                        SimpleData.Add(-block);
                        block = 0;
                    }
                    SimpleData.Add(datas[i]);
                }
            }
            // Writes out a zero run that reaches the end of the list.
            if (block != 0)
            {
                SimpleData.Add(-block);
                block = 0;
            }
            Side = side;
        }

        public Land()
        { }
        /// <summary>
        /// 显示实际数据
        /// </summary>
        public List<int> GetRealData()
        {
            if (Data == null)
            {
                Data = new List<int>();
                for (int i = 0; i < SimpleData.Count; i++)
                {
                    var d = SimpleData[i];
                    if (d < 0)
                    {
                        d = -d;
                        for (int j = 0; j < d; j++)
                        {
                            Data.Add(0);
                        }
                    }
                    else
                    {
                        Data.Add(d);
                    }
                }
            }
            return Data;
        }

        #region Json实现

        /// <summary>
        /// Only the packed SimpleData is written; the expanded Data is never saved.
        /// </summary>
        public LitJson.JsonData ToJson()
        {
            LitJson.JsonData json = new LitJson.JsonData();
            json["side"] = Side;
            json["list"] = new LitJson.JsonData();
            json["list"].SetJsonType(LitJson.JsonType.Array);
            for (int i = 0; i < SimpleData.Count; i++)
            {
                json["list"].Add(SimpleData[i]);
            }
            return json;
        }

        public void FromJson(LitJson.JsonData json)
        {
            Side = (int)json["side"];
            LitJson.JsonData list = json["list"];
            SimpleData = new List<int>();
            for (int i = 0; i < list.Count; i++)
            {
                SimpleData.Add((int)list[i]);
            }
        }
        #endregion Json实现
    }
}
