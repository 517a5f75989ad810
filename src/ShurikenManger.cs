/*
 * Tracks the shurikens on the field for a singleton scene object: the list of placed ones, one
 * preview shuriken while dragging, and a Cutter used during speed-up. Awake builds the creator and
 * the cutter, hooks the cutter to GameClock's speed-up events, and recreates, inactive, the
 * shurikens whose saved data says they were in the square. While dragging, GetDragShuriken reuses
 * one object per level; DisposeDragShuriken then either adds it to Shurikens and sends it down a
 * path from the cell under it, or destroys it. CheckMax compares the list's size with the static
 * MaxShurikenCut.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 场上的刀管理器：拖拽预览、上场、收回和急速割草机
/// </summary>
public class ShurikenManger : SingletonObj<ShurikenManger>
{
    /// <summary>
    /// 场上的刀，方阵持有同一个列表
    /// </summary>
    public List<GameObject> Shurikens = new List<GameObject>();
    /// <summary>
    /// 场上最多的刀数
    /// </summary>
    public static int MaxShurikenCut;
    /// <summary>
    /// 加速时出来的割草机
    /// </summary>
    public Cutter SpeedCutter;

    ShurikenCreator creator;
    GameObject dragShuriken;
    int dragLevel;

    public override void Awake()
    {
        base.Awake();
        creator = new ShurikenCreator();

        GameObject cutter = Instantiate(Resources.Load<GameObject>("Prefab/Shuriken/Cutter"));
        SpeedCutter = cutter.GetComponent<Cutter>();
        // The cutter takes the properties of the shuriken row for the stored MaxShurikenLevel
        // value.
        SpeedCutter.SetProperty(DataHelper.Instance.FindShuriken(DataManger.Instance.GetInt(DataManger.DataKey.MaxShurikenLevel, 1, 0)));
        // These handlers are added to static events and never removed here, so they stay attached
        // beyond this object.
        GameClock.SpeedUpIn += SpeedCutter.DelayAppear;
        GameClock.SpeedUpTimeOut += SpeedCutter.SpeedEnd;

        //上次留在场上的刀
        List<ShurikenData> datas = ShurikenData.GetShurikens();
        for (int i = 0; i < datas.Count; i++)
        {
            if (datas[i].isInSquare)
            {
                GameObject go = creator.CreateShuriken(datas[i].level, datas[i].Location);
                // Restored shurikens start inactive; DisappearAll skips inactive ones, while
                // DisappearAllImmediately calls every one.
                go.SetActive(false);
                Shurikens.Add(go);
            }
        }
    }

    /// <summary>
    /// 拖拽时的3D刀，等级不变就一直用同一个
    /// </summary>
    public GameObject GetDragShuriken(int level, int location)
    {
        // A different level destroys the old preview and builds a new one; the same level reuses
        // it and only updates Location. Example: dragging level 2 and then level 3 destroys the
        // level 2 object.
        if (dragShuriken != null && dragLevel != level)
        {
            Destroy(dragShuriken);
            dragShuriken = null;
        }
        if (dragShuriken == null)
        {
            dragShuriken = creator.CreateShuriken(level, location);
            dragLevel = level;
        }
        dragShuriken.GetComponent<Shuriken>().Location = location;
        return dragShuriken;
    }

    /// <summary>
    /// 放下拖拽的刀：上场或者丢掉
    /// </summary>
    public void DisposeDragShuriken(bool commit = true)
    {
        if (dragShuriken == null)
        {
            return;
        }
        if (commit)
        {
            Square square = SingletonObj<SquareManger>.Instance.CurrentSquare;
            Shuriken shuriken = dragShuriken.GetComponent<Shuriken>();
            Shurikens.Add(dragShuriken);
            //从落下的格子往下割
            Grid.NodeItem node = square.GetNode(dragShuriken.transform.position);
            shuriken.SetSquare(square);
            shuriken.SetPath(ShurikenPath.GetOnePathDown(SingletonObj<SquareManger>.Instance.CurrentSide, node.x, node.y));
            shuriken.DelayAppear();
        }
        else
        {
            Destroy(dragShuriken);
        }
        // Cleared in both branches, so a committed shuriken is not destroyed by the next drag and
        // a new preview is built.
        dragShuriken = null;
    }

    public bool CheckMax()
    {
        // True while there is room: with MaxShurikenCut 5, four placed gives true and five gives
        // false.
        return Shurikens.Count < MaxShurikenCut;
    }

    /// <summary>
    /// 收回位置上的刀
    /// </summary>
    public void DeleteShuriken(int location)
    {
        // Only the first shuriken with that location is removed. It leaves the list at once, while
        // its object is destroyed later by DelayDestroy.
        for (int i = 0; i < Shurikens.Count; i++)
        {
            Shuriken shuriken = Shurikens[i].GetComponent<Shuriken>();
            if (shuriken.Location == location)
            {
                Shurikens.RemoveAt(i);
                shuriken.DelayDestroy();
                return;
            }
        }
    }

    public void DisappearAll()
    {
        //藏起来的刀不用再收
        for (int i = 0; i < Shurikens.Count; i++)
        {
            if (Shurikens[i].activeSelf)
                Shurikens[i].GetComponent<Shuriken>().Disappear();
        }
        SpeedCutter.Disappear();
    }

    public void DisappearAllImmediately()
    {
        for (int i = 0; i < Shurikens.Count; i++)
        {
            Shurikens[i].GetComponent<Shuriken>().DisappearImmediately();
        }
        //方阵已经收掉时割草机早就停了，新方阵会重新安排它
        if (SingletonObj<SquareManger>.Instance.CurrentSquare != null)
            SpeedCutter.Disappear();
    }

    public ManualShuriken CreateMiniGameShuriken(int level)
    {
        return creator.CreateMiniGameShuriken(level);
    }
}
