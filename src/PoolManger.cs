/*
 * Keeps pools of reusable scene objects and UI pieces behind one singleton, so grass tiles,
 * stones, HP bars and gold props are hidden and reused instead of created anew. PrefabPool holds
 * one Resources path, loads the prefab on first creation and keeps recycled instances on a stack
 * parented under the PoolManger singleton. GrassPool keeps one PrefabPool per grass level, chosen
 * by whatever level was set before each Get. GoldActionPool keeps FairyGUI components per action
 * size instead of GameObjects. An object must go back through the Recycle of the pool that made
 * it.
 */
using System.Collections.Generic;
using UnityEngine;
using FairyGUI;
using jalriNor.Excel;

/// <summary>
/// 对象池管理器
/// </summary>
public class PoolManger : SingletonObj<PoolManger>
{
    public GrassPool GrassPool = new GrassPool();
    public StonePool StonePool = new StonePool();
    public GrassHpPool GrassHpPool = new GrassHpPool();
    public GrassGoldActionpool GrassGoldActionpool = new GrassGoldActionpool();
    public GoldActionPool GoldActionPool = new GoldActionPool();
}

/// <summary>
/// 预制体对象池：回收的对象隐藏并挂到池管理器下，Get 时优先复用
/// </summary>
public class PrefabPool
{
    /// <summary>
    /// Resources path of the prefab; Create loads the prefab from it on first use and caches it.
    /// </summary>
    protected string path;
    GameObject prefab;
    /// <summary>
    /// Last in, first out: the most recently recycled object is handed out first. Nothing caps how
    /// many it holds.
    /// </summary>
    Stack<GameObject> pool = new Stack<GameObject>();

    public PrefabPool(string path)
    {
        this.path = path;
    }

    public virtual GameObject Get()
    {
        // Popped objects are reactivated, and a freshly instantiated one is also set active, even
        // if the prefab was saved inactive.
        GameObject go = pool.Count > 0 ? pool.Pop() : Create();
        go.SetActive(true);
        return go;
    }

    protected virtual GameObject Create()
    {
        if (prefab == null)
            prefab = Resources.Load<GameObject>(path);
        return GameObject.Instantiate(prefab);
    }

    public virtual void Recycle(GameObject go)
    {
        go.SetActive(false);
        // Any GameObject passed in joins this stack, whether or not this pool made it; moving it
        // under the manager detaches it from its old parent.
        go.transform.parent = SingletonObj<PoolManger>.Instance.transform;
        pool.Push(go);
    }
}

/// <summary>
/// 小游戏的草，按等级分池
/// </summary>
public class GrassPool
{
    Dictionary<int, PrefabPool> pools = new Dictionary<int, PrefabPool>();
    Dictionary<int, Grass> grasses = new Dictionary<int, Grass>();
    /// <summary>
    /// Level used by the next Get; it stays 1 until SetGrassLevel is called.
    /// </summary>
    int level = 1;

    public void SetGrassLevel(int lv)
    {
        level = lv;
    }

    public GameObject Get()
    {
        PrefabPool pool;
        // The first Get for a level creates its pool, for example level 3 loads
        // "Prefab/MiniGameGrasses/MGG_3", and caches the Grass row whose grass_order equals the
        // level (null when no row matches).
        if (!pools.TryGetValue(level, out pool))
        {
            pool = new PrefabPool("Prefab/MiniGameGrasses/MGG_" + level);
            pools[level] = pool;
            int lv = level;
            grasses[lv] = Model.Instance.dataModel.SelectAll<Grass>().Find(g => g.grass_order == lv);
        }
        GameObject go = pool.Get();
        ManualGrassSquare square = go.GetComponent<ManualGrassSquare>();
        // Grass data is set only on an instance that has none, so reused instances keep theirs;
        // each level has its own pool, so the data matches the level.
        if (square.GrassData == null)
            square.SetGrassData(grasses[level], level);
        return go;
    }

    public void Recycle(GameObject go)
    {
        // The pool is found by the data's grass_order; the row given at Get has grass_order equal
        // to its pool's level key. A level with no pool throws KeyNotFoundException.
        pools[go.GetComponent<ManualGrassSquare>().GrassData.grass_order].Recycle(go);
    }
}

public class StonePool : PrefabPool
{
    public StonePool() : base("Prefab/Stone/Stone") { }
}

/// <summary>
/// 草上的血条
/// </summary>
public class GrassHpPool : PrefabPool
{
    public GrassHpPool() : base("Prefab/UI/GrassHP") { }
}

/// <summary>
/// 割草时冒出的金币
/// </summary>
public class GrassGoldActionpool : PrefabPool
{
    public GrassGoldActionpool() : base("Prefab/Prop/GoldProp") { }

    protected override GameObject Create()
    {
        GameObject go = base.Create();
        // Only new props get the back-reference; reused ones keep the one they were given here.
        go.GetComponent<GoldProp>().Pool = this;
        return go;
    }
}

/// <summary>
/// 界面上飞金币的动画
/// </summary>
public class GoldActionPool
{
    Dictionary<VGoldAction.ActionSize, Stack<GComponent>> pools = new Dictionary<VGoldAction.ActionSize, Stack<GComponent>>();

    public GComponent Get(VGoldAction.ActionSize size)
    {
        Stack<GComponent> pool;
        // Reuses a component only when a stack exists for this size and is not empty. Otherwise it
        // creates one from package "plane": GoldActionLittle for little, GoldActionLarge for any
        // other size.
        if (pools.TryGetValue(size, out pool) && pool.Count > 0)
            return pool.Pop();
        return UIPackage.CreateObject("plane", size == VGoldAction.ActionSize.little ? "GoldActionLittle" : "GoldActionLarge").asCom;
    }

    public void Recycle(GComponent com, VGoldAction.ActionSize size)
    {
        // The stack for a size is made on its first recycle. Unlike PrefabPool, the component is
        // not hidden or removed from its parent here.
        if (!pools.ContainsKey(size))
            pools[size] = new Stack<GComponent>();
        pools[size].Push(com);
    }
}
