/*
 * Computes income from table data and saved upgrades. Base gold per second is the sum of the table
 * damage for each level returned by ShurikenData.GetShurikens. Offline money multiplies that sum
 * by the capped time away, the step's revenue_rate percent and one plus the bonus from
 * GetEquipAddition.
 */
using System;
using System.Collections.Generic;
using jalriNor.Excel;

/// <summary>
/// 收益计算
/// </summary>
public static class CalculateMoneyHelper
{
    /// <summary>
    /// 全部刀的每秒收益（不含加成），每次返回新对象
    /// </summary>
    public static BigNumber GetBaseGoldPerSec()
    {
        BigNumber gold = new BigNumber();
        List<ShurikenData> shurikens = ShurikenData.GetShurikens();
        for (int i = 0; i < shurikens.Count; i++)
        {
            ItemInfo info = DataHelper.Instance.FindShuriken(shurikens[i].level);
            // Add changes gold in place, so the sum builds up without reassigning it.
            gold.Add(new BigNumber().SetNumber(info.item_dmg, info.dmg_unit));
        }
        return gold;
    }

    /// <summary>
    /// 离线时长所在的档位，不足最短档返回 null；超过最长档按最长档算
    /// </summary>
    public static Offline GetOfflineStep(long seconds)
    {
        Offline step = null;
        List<Offline> steps = DataHelper.Instance.FindAllOffline();
        for (int i = 0; i < steps.Count; i++)
        {
            // FindAllOffline sorts by min_time, so the last step whose min_time is reached wins.
            if (seconds >= steps[i].min_time)
                step = steps[i];
        }
        return step;
    }

    public static BigNumber GetOfflineMoney(long seconds)
    {
        Offline step = GetOfflineStep(seconds);
        if (step == null)
            return new BigNumber();
        long time = Math.Min(seconds, step.max_time);
        // Example: 7200 s away with max_time 3600, revenue_rate 50 and bonus 0.2 gives 3600 ·
        // 50/100 · 1.2 = 2160 times the per-second gold.
        return GetBaseGoldPerSec().Times(time * step.revenue_rate / 100.0 * (1 + GetEquipAddition()));
    }

    /// <summary>
    /// 离线收益加成：升级、任务奖励和小游戏奖励
    /// </summary>
    public static float GetEquipAddition()
    {
        ItemInfo buff = DataHelper.Instance.FindOfflineEarningUpBuff(DataManger.Instance.GetInt(DataManger.DataKey.OfflineEaringsUpBuffLv));
        float add = buff == null ? 0 : buff.item_price_grow;
        // The saved task and mini game values are whole percents, so 25 adds 0.25.
        add += DataManger.Instance.GetInt(DataManger.DataKey.TaskRewardOfflineEarnings) / 100f;
        add += DataManger.Instance.GetInt(DataManger.DataKey.MiniOfflineUp) / 100f;
        return add;
    }
}
