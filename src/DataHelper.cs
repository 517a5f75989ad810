/*
 * Reads each table from Model.Instance.dataModel the first time it is needed and keeps it in that
 * table's field. Single-row lookups return the cached row objects themselves. List lookups copy
 * the rows before sorting, so callers can add or remove entries without touching the cache. Reward
 * pools choose the tier whose numeric condition is the highest not above a given level.
 */
using System.Collections.Generic;
using jalriNor.Excel;

/// <summary>
/// 表格数据：每张表第一次用到时从数据库读一次并缓存；返回列表的方法每次都给新列表
/// </summary>
public class DataHelper : Singleton<DataHelper>
{
    private List<ItemInfo> items;
    private List<PlayerExp> exps;
    private List<Reward> rewards;
    private List<Grass> grasses;
    private List<TaskInfo> tasks;
    private List<TimeCost> timeCosts;
    private List<Tips> tips;
    private List<Offline> offlines;
    private List<LevelInfoNew> miniStages;
    private List<FreeUpgrade> freeUpgrades;
    private List<Bucks> bucks;

    /// <summary>
    /// ref lets one helper fill whichever cache field it is given; if SelectAll returns null, the
    /// field stays null and the next call reads again.
    /// </summary>
    private static List<T> load<T>(ref List<T> cache) where T : new()
    {
        if (cache == null)
            cache = Model.Instance.dataModel.SelectAll<T>();
        return cache;
    }

    /// <summary>
    /// 排好序的新列表
    /// </summary>
    private static List<T> sorted<T>(List<T> rows, System.Comparison<T> by)
    {
        List<T> list = new List<T>(rows);
        // The comparisons in this class subtract the two keys, so smaller values come first.
        list.Sort(by);
        return list;
    }

    #region 刀和升级
    public ItemInfo FindShuriken(int level)
    {
        return findItem("knife", level);
    }

    /// <summary>
    /// 全部刀，按等级排列
    /// </summary>
    public List<ItemInfo> FindAllKnives()
    {
        return sorted(load(ref items).FindAll(i => i.item_type == "knife"), (a, b) => a.item_level - b.item_level);
    }

    /// <summary>
    /// 升级（收益、折扣、离线）：item_price_grow 为该级的总效果；0 级或没有该级时返回 null
    /// </summary>
    public ItemInfo FindEarningUpBuff(int lv)
    {
        return findItem("earnings", lv);
    }

    public ItemInfo FindKnifeDisBuff(int lv)
    {
        return findItem("discount", lv);
    }

    public ItemInfo FindOfflineEarningUpBuff(int lv)
    {
        return findItem("offline", lv);
    }

    private ItemInfo findItem(string type, int level)
    {
        // List.Find gives null when no row matches, which callers such as GetEquipAddition check
        // for.
        return load(ref items).Find(i => i.item_type == type && i.item_level == level);
    }
    #endregion

    #region 玩家等级
    public PlayerExp FindExpData(int level)
    {
        return load(ref exps).Find(e => e.level_num == level);
    }

    public List<PlayerExp> FindAllExpData()
    {
        return sorted(load(ref exps), (a, b) => a.level_num - b.level_num);
    }
    #endregion

    #region 奖励池
    /// <summary>
    /// 免费掉落和宝箱的刀池按最高刀等级取档
    /// </summary>
    public List<Reward> FindFreeDrop(int maxKnifeLevel)
    {
        return findPool("free_drop", maxKnifeLevel);
    }

    public List<Reward> FindDrop(int maxKnifeLevel)
    {
        return findPool("box_drop", maxKnifeLevel);
    }

    /// <summary>
    /// 青草池按玩家等级取档，最后一行是最强的草
    /// </summary>
    public List<Reward> FindReward(int playerLevel)
    {
        return findPool("grass", playerLevel);
    }

    /// <summary>
    /// 转盘的六格，按 sample 排列
    /// </summary>
    public List<Reward> FindSpinReward(string key)
    {
        return findRewards(r => r.reward_key == key);
    }

    /// <summary>
    /// 第 day 天（1..7）的签到奖励
    /// </summary>
    public List<Reward> FindDailyReward(int day)
    {
        // The reward_key test runs first, so condition is parsed only on daily rows.
        return findRewards(r => r.reward_key == "daily" && int.Parse(r.condition) == day);
    }

    /// <summary>
    /// condition 是起用等级：取不超过 level 的最大起用等级那一档
    /// </summary>
    private List<Reward> findPool(string key, int level)
    {
        // Example: pool rows with conditions 1, 10 and 20 and a level of 15 select the 10 tier. If
        // no condition is at or below the level, best stays int.MinValue and the result is
        // normally empty.
        int best = int.MinValue;
        foreach (Reward r in load(ref rewards))
        {
            // Rows with other keys get int.MinValue, which can never raise best, and their
            // condition strings are never parsed.
            int from = r.reward_key == key ? int.Parse(r.condition) : int.MinValue;
            if (from <= level && from > best)
                best = from;
        }
        return findRewards(r => r.reward_key == key && int.Parse(r.condition) == best);
    }

    private List<Reward> findRewards(System.Predicate<Reward> match)
    {
        return sorted(load(ref rewards).FindAll(match), (a, b) => a.sample - b.sample);
    }

    public Grass FindGrass(string id)
    {
        return load(ref grasses).Find(g => g.grass_id == id);
    }
    #endregion

    #region 任务
    /// <summary>
    /// 每日任务，id 即 TaskStatistics.TaskType 的值
    /// </summary>
    public TaskInfo GetTask(int id)
    {
        // Builds the id by appending the number to "Task_0", so 3 gives "Task_03" and 10 gives
        // "Task_010".
        return load(ref tasks).Find(t => t.task_id == "Task_0" + id);
    }

    /// <summary>
    /// 九个每日任务，每次一个新列表（调用方会增删）
    /// </summary>
    public List<TaskInfo> GetAllTasks()
    {
        // Ordinal order compares the ids character by character, not as numbers.
        return sorted(load(ref tasks).FindAll(t => t.task_class == 1), (a, b) => string.CompareOrdinal(a.task_id, b.task_id));
    }

    /// <summary>
    /// 完成任务数的阶段奖励 1..3
    /// </summary>
    public TaskInfo GetTaskRewardInfo(int id)
    {
        return load(ref tasks).Find(t => t.task_id == "Reward_0" + id);
    }
    #endregion

    #region 其他表
    /// <summary>
    /// 时间加速的四档，按小时数排列
    /// </summary>
    public List<TimeCost> FindAllTimeCost()
    {
        return sorted(load(ref timeCosts), (a, b) => a.time_value - b.time_value);
    }

    public List<FreeUpgrade> FindAllFreeGradeData()
    {
        return sorted(load(ref freeUpgrades), (a, b) => a.level_num - b.level_num);
    }

    /// <summary>
    /// 钻石礼包，按钻石数排列
    /// </summary>
    public List<Bucks> FindAllPurchase()
    {
        return sorted(load(ref bucks), (a, b) => a.diamond - b.diamond);
    }

    /// <summary>
    /// 离线收益档位，按起始秒数排列
    /// </summary>
    public List<Offline> FindAllOffline()
    {
        return sorted(load(ref offlines), (a, b) => a.min_time - b.min_time);
    }

    /// <summary>
    /// 小游戏第 miniLevel 关的各个阶段，按 level_id 排列
    /// </summary>
    public List<LevelInfoNew> FindMiniStages(int miniLevel)
    {
        // Filters by level_class before sorting, so only one mini game level's stages come back,
        // ordered by their level_id strings.
        return sorted(load(ref miniStages).FindAll(l => l.level_class == miniLevel), (a, b) => string.CompareOrdinal(a.level_id, b.level_id));
    }

    public Tips FindTips(string id)
    {
        return load(ref tips).Find(t => t.tips_id == id);
    }
    #endregion
}
