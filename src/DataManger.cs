/*
 * Wraps PlayerPrefs with typed get and set calls keyed by DataKey names. Ints can take an index
 * that adds a suffix, which gives each item its own stored value. Doubles and BigNumbers are
 * stored as invariant-culture round-trip strings, and DateTimes as tick counts. Save calls
 * PlayerPrefs.Save to write pending changes to storage.
 */
using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// 存档管理，存于 PlayerPrefs；index 非 0 时每项单独存一个值
/// </summary>
public class DataManger : Singleton<DataManger>
{
    /// <summary>
    /// Values are stored under the member's name, so renaming a member loses its saved value, while
    /// reordering members does not.
    /// </summary>
    public enum DataKey
    {
        Gold,
        TotalGold,
        Diamond,
        Level,
        Exp,
        Shurikens,
        MaxShurikenLevel,
        BuyShuriken,
        VIP,
        VIPDiamondNeedGet,
        IsDailyShowVip,
        FirstIn,
        FirstInTime,
        FirstInTimeWarp,
        NewVersion,
        IsTestA,
        IsRewardAdShow,
        LastOnlineTime,
        Day1Out,
        SpeedUpBuff,
        EarningsBuff,
        EaringsUpBuffLv,
        KnifeDiscountBuffLv,
        OfflineEaringsUpBuffLv,
        UpgradeShow,
        FreeUpgradeTimes,
        LastFreeUpgradeTime,
        ShurikenBoxCount,
        SpinAdTimes,
        DailyTime,
        DailyDay,
        DailyGet,
        LTOTime,
        LTOTimeType,
        IsShowLTO,
        SoundSwitch,
        MusicSwitch,
        MiniLevel,
        MiniEarningsUp,
        MiniOfflineUp,
        TaskType,
        TaskProgress,
        TaskGet,
        TaskNew,
        TaskReward,
        TaskRewardProgress,
        TaskRewardRefreshCount,
        TaskRewardDiamond,
        TaskRewardEarnings,
        TaskRewardOfflineEarnings,
        TaskAdRefreshCount,
        TaskGoldSecondEarning,
        TutorialStep,
    }

    private static string name(DataKey key, int index)
    {
        // Example: TaskType with index 3 is stored as "TaskType_3"; index 0 uses the plain name,
        // the same slot used when no index is given.
        return index == 0 ? key.ToString() : key + "_" + index;
    }

    public int GetInt(DataKey key, int defaultValue = 0, int index = 0)
    {
        return PlayerPrefs.GetInt(name(key, index), defaultValue);
    }

    public void SetInt(DataKey key, int value, int index = 0)
    {
        PlayerPrefs.SetInt(name(key, index), value);
    }

    public bool GetBool(DataKey key, bool defaultValue = false)
    {
        return GetBool(key.ToString(), defaultValue);
    }

    public bool GetBool(string key, bool defaultValue = false)
    {
        // Bools are stored as 1 or 0, and any nonzero int reads back as true.
        return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;
    }

    public void SetBool(DataKey key, bool b)
    {
        SetBool(key.ToString(), b);
    }

    public void SetBool(string key, bool b)
    {
        PlayerPrefs.SetInt(key, b ? 1 : 0);
    }

    public string GetString(DataKey key, string defaultValue = "")
    {
        return PlayerPrefs.GetString(key.ToString(), defaultValue);
    }

    public void SetString(DataKey key, string value)
    {
        PlayerPrefs.SetString(key.ToString(), value);
    }

    public double GetDouble(string key, double defaultValue = 0)
    {
        string s = PlayerPrefs.GetString(key, null);
        // A missing key returns the default; invariant culture makes "1.5" parse the same on every
        // device locale.
        return s == null ? defaultValue : double.Parse(s, CultureInfo.InvariantCulture);
    }

    public void SetDouble(string key, double value)
    {
        // The "R" format writes enough digits for the exact double to parse back.
        PlayerPrefs.SetString(key, value.ToString("R", CultureInfo.InvariantCulture));
    }

    public BigNumber GetBigNumber(DataKey key)
    {
        string s = PlayerPrefs.GetString(key.ToString(), null);
        if (s == null)
            return new BigNumber();
        string[] parts = s.Split('|');
        // The stored form is "number|units", so "1.5|2" loads as 1.5M, normalized through
        // SetNumber.
        return new BigNumber().SetNumber(double.Parse(parts[0], CultureInfo.InvariantCulture), int.Parse(parts[1]));
    }

    public void SetBigNumber(DataKey key, BigNumber value)
    {
        PlayerPrefs.SetString(key.ToString(), value.number.ToString("R", CultureInfo.InvariantCulture) + "|" + value.units);
    }

    public DateTime GetDateTime(DataKey key)
    {
        // A missing key parses as 0 ticks, and GameManger.Start treats a Ticks value of 0 as
        // nothing saved.
        return new DateTime(long.Parse(PlayerPrefs.GetString(key.ToString(), "0")));
    }

    public void SetDateTime(DataKey key, DateTime value)
    {
        PlayerPrefs.SetString(key.ToString(), value.Ticks.ToString());
    }

    public void Save()
    {
        PlayerPrefs.Save();
    }
}
