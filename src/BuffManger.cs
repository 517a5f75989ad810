/*
 * Works out the player's multipliers: knife price discount, earnings multiplier, speed multiplier
 * and VIP state. It reads them from saved data and game clock state. RefreshBuff recomputes all of
 * them and marks the component dirty. LateUpdate then raises OnAllRefresh at most once per frame.
 * The earnings and speed refreshes also fire their own callbacks right away.
 */
using UnityEngine;
/// <summary>
/// Buff管理
/// </summary>
public class BuffManger : MonoBehaviour
{
    //委托
    public delegate void OnRefresh();

    /// <summary>
    /// Set in Awake; the last instance to wake wins.
    /// </summary>
    public static BuffManger Instance;

    public OnRefresh OnSpeedUpRefresh;

    public OnRefresh OnEaringsUpRefresh;

    public OnRefresh OnAllRefresh;

    //刀的折扣
    public float KnifeDiscount = 0;
    //额外的金钱增幅
    public float EarningsUp = 0;
    //加速倍数，1表示不加速
    public float SpeedUp = 0;
    //是否是VIP
    public bool IsVIP;

    /// <summary>
    /// Only RefreshBuff sets this flag. Calling a single Refresh method does not trigger
    /// OnAllRefresh.
    /// </summary>
    public bool isDirty;

    public void Awake()
    {
        Instance = this;
    }

    public void Start()
    {
        RefreshBuff();
    }

    public void RefreshBuff()
    {
        // IsVIP has to be read before the discount and earnings refreshes, because both use it.
        IsVIP = DataManger.Instance.GetBool(DataManger.DataKey.VIP, false);
        RefreshKnifeDiscount();
        RefreshEaringUp();
        RefreshSpeedUp();
        isDirty = true;
    }


    /// <summary>
    /// Several RefreshBuff calls in one frame produce a single OnAllRefresh.
    /// </summary>
    public void LateUpdate()
    {
        if (isDirty)
        {
            if (OnAllRefresh != null)
                OnAllRefresh.Invoke();
        }
        isDirty = false;
    }

    public void RefreshSpeedUp()
    {
        // The result is either 1 or 2.
        SpeedUp = 1;
        if (GameClock.Instance.IsSpeedUp)
        {
            SpeedUp *= 2;
        }
        if (OnSpeedUpRefresh != null)
        {
            OnSpeedUpRefresh.Invoke();
        }
    }

    /// <summary>
    /// Example: an item grow of 0.5 with VIP, a task bonus of 10 and a mini bonus of 5 gives
    /// 1.5+0.2+0.1+0.05 = 1.85. That total is then multiplied if the earnings boost is active.
    /// </summary>
    public void RefreshEaringUp()
    {
        int lv = DataManger.Instance.GetInt(DataManger.DataKey.EaringsUpBuffLv);
        var item = DataHelper.Instance.FindEarningUpBuff(lv);
        if (item == null)
        {
            EarningsUp = 1;
        }
        else
        {
            EarningsUp = 1 + item.item_price_grow;
        }
        if (IsVIP)
        {
            EarningsUp += 0.2f;
        }

        var earningBonus = DataManger.Instance.GetInt(DataManger.DataKey.TaskRewardEarnings);
        EarningsUp += earningBonus / 100f;

        var miniEarningsBonus = DataManger.Instance.GetInt(DataManger.DataKey.MiniEarningsUp);
        EarningsUp += miniEarningsBonus / 100f;

        if (GameClock.Instance.IsEaringsUp)
        {
            EarningsUp *= GameParameter.EaringsUpMultiply;
        }
        if (OnEaringsUpRefresh != null)
        {
            OnEaringsUpRefresh.Invoke();
        }
    }

    /// <summary>
    /// This is a price factor, not an amount taken off. A grow of 0.2 gives 0.8, and VIP lowers it
    /// to 0.7. This refresh has no callback of its own.
    /// </summary>
    public void RefreshKnifeDiscount()
    {
        int lv = DataManger.Instance.GetInt(DataManger.DataKey.KnifeDiscountBuffLv);
        var item = DataHelper.Instance.FindKnifeDisBuff(lv);
        if (item == null)
        {
            KnifeDiscount = 1;
        }
        else
        {
            KnifeDiscount = 1 - item.item_price_grow;
        }
        if (IsVIP)
        {
            KnifeDiscount -= 0.1f;
        }
    }
}
