/*
 * Popup offering to raise a slot's shuriken level for 5 diamonds or a watched video. Outside code
 * calls ShowFreegrade with a slot, and IsShowUpgrade decides whether to offer and picks the
 * FreeUpgrade entry Current that SetContent and the upgrade then use. An offer needs a max
 * shuriken level of 6 or more, a matching slot level, a won random roll, five minutes since the
 * last show and a result within the level cap. At most five upgrades are taken before a one-day
 * reset, and the last show time is saved whenever an upgrade is applied or the dialog closes.
 */
using FairyGUI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using jalriNor.Cs;
using jalriNor.Excel;

public class VFreeUpgrade : Dialog
{
    public GButton CloseBtn;
    public GButton DiamondBuyBtn;
    public GButton ADBtn;

    public Slot slot;

    /// <summary>
    /// Upgrades taken, kept in storage; at 5 no further offers are made until the reset.
    /// </summary>
    private int earnedTimes;
    private DateTime lastShowFreeUpgradeTime;

    private List<FreeUpgrade> Datas;

    private FreeUpgrade Current;

    public GLoader IconLow;
    public GLoader IconUp;

    private GTextField addText;

    public override void InitItems()
    {
        base.InitItems();
        UIMangerBase<UIManger>.Instance.GDHelper.AddDiamondText(FindObject("FreeUpgradePay", null).asCom.GetChild("Pay_n").asTextField);
        UIMangerBase<UIManger>.Instance.GDHelper.AddGoldText(FindObject("FreeUpgradeGold", null)
            .asCom.GetChild("MainGold_t").asTextField);

        CloseBtn = FindObject("FreeUpgradeClose", null).asButton;
        CloseBtn.onClick.Add(() =>
        {
            if (BackLock)
            {
                return;
            }
            UIMangerBase<UIManger>.Instance.Close<VFreeUpgrade>();
        });

        DiamondBuyBtn = FindObject("FreeUpgrade_BT_jewel", null).asButton;
        DiamondBuyBtn.onClick.Add(Buy);
        // The label reads "5", the same amount Buy spends.
        DiamondBuyBtn.GetChild("BTSpin_Jewel_t").asTextField.text = string.Empty + 5;
        ADBtn = FindObject("FreeUpgrade_BT_WatchADS", null).asButton;
        ADBtn.onClick.Add(AD);

        earnedTimes = DataManger.Instance.GetInt(DataManger.DataKey.FreeUpgradeTimes);
        lastShowFreeUpgradeTime = DataManger.Instance.GetDateTime(DataManger.DataKey.LastFreeUpgradeTime);
        Datas = DataHelper.Instance.FindAllFreeGradeData();

        IconUp = FindObject("n25", null).asLoader;
        IconLow = FindObject("n30", null).asLoader;
        addText = FindObject("FreeUpgradeTitle2", null).asTextField;
    }

    public void SetSlot(Slot slot)
    {
        this.slot = slot;
    }

    public void ShowFreegrade(Slot slot)
    {
        if (slot == null || slot.data == null)
        {
            return;
        }
        // The slot is stored before showing, so SetContent and the upgrade act on it.
        if (IsShowUpgrade(slot.data.level))
        {
            SetSlot(slot);
            UIMangerBase<UIManger>.Instance.Show<VFreeUpgrade>();
        }
    }

    public override void SetContent()
    {
        base.SetContent();
        SingletonObj<SoundManager>.Instance.PlayingSound("popup");
        if (slot != null)
        {
            // Icons show the current level and that level plus add_level, which relies on Current
            // having been set by IsShowUpgrade.
            IconLow.url = "ui://plane/darts_" + slot.data.level;
            IconUp.url = "ui://plane/darts_" + (slot.data.level + Current.add_level);
        }
        setBtnState(!DoodlePlatform.IsVideoAdsReady());
        addText.text = "+" + Current.add_level;
    }

    public bool IsShowUpgrade(int planeLevel)
    {
        // At the cap no offer is made. Once a full day has passed since the last show, the count
        // is reset and saved, but this call still returns false, so only a later call can offer.
        if (earnedTimes >= 5)
        {
            if ((DateTime.UtcNow - lastShowFreeUpgradeTime).Days > 0)
            {
                earnedTimes = 0;
                DataManger.Instance.SetInt(DataManger.DataKey.FreeUpgradeTimes, earnedTimes);
            }
            return false;
        }
        bool show = false;
        int maxLevel = DataManger.Instance.GetInt(DataManger.DataKey.MaxShurikenLevel, 1);
        ItemInfo iteminfo = DataHelper.Instance.FindShuriken(maxLevel);
        int quickBuyNum = iteminfo.quick_buy;
        if (maxLevel >= 6)
        {
            foreach (var item in Datas)
            {
                // The first entry with quick_buy + 2 - level_num equal to the slot level is used.
                // For example, quick_buy 10 and level_num 3 match level 9, and a rate of 30 wins
                // 30% of the time, since Range(0, 100) yields 0..99. Current is set even when the
                // roll fails.
                if ((quickBuyNum + 2 - item.level_num) == planeLevel)
                {
                    show = UnityEngine.Random.Range(0, 100) < item.rate;
                    Current = item;
                    break;
                }
            }
        }
        if (show)
        {
            // At least 300 seconds must have passed since the last upgrade or close.
            show = (new TimeSpan(DateTime.UtcNow.Ticks - lastShowFreeUpgradeTime.Ticks).TotalSeconds) >= 300;
        }
        if (show)
        {
            // The added levels must not go past MaxShurikenLV.
            show = planeLevel + Current.add_level <= GameParameter.MaxShurikenLV;
        }
        return show;
    }

    public override void SecondUpdate()
    {
        base.SecondUpdate();
        if (ADBtn.grayed && DoodlePlatform.IsVideoAdsReady())
        {
            setBtnState(false);
        }
    }

    private void setBtnState(bool isGray)
    {
        if (isGray)
        {
            ADBtn.GetChild("Member_Watch_effbg").visible = false;
            ADBtn.grayed = true;
        }
        else
        {
            ADBtn.GetChild("Member_Watch_effbg").visible = true;
            ADBtn.grayed = false;
        }
    }

    public void UpdateLastShowTime()
    {
        lastShowFreeUpgradeTime = DateTime.UtcNow;
        DataManger.Instance.SetDateTime(DataManger.DataKey.LastFreeUpgradeTime, lastShowFreeUpgradeTime);
    }

    //钻石购买飞镖
    public void Buy()
    {
        if (BackLock)
        {
            return;
        }
        // CostDiamond reports whether the 5 diamonds were spent; on failure only the button sound
        // plays.
        if (UIMangerBase<UIManger>.Instance.UI<Main>().CostDiamond(5, Main.SenderType.FreeUpGrade))
        {
            StartCoroutine(LockBtn());
            UpgradeShuriken();
            SingletonYx<FlurryLogger>.Instance.FreeUpgrade("upgrade_" + Current.add_level + "_diamond");
        }
        else
        {
            SingletonObj<SoundManager>.Instance.PlayingSound("button");
        }
    }

    IEnumerator LockBtn()
    {
        // For 0.5 s only the close button takes input, which blocks repeated taps.
        DisableChildrenTouch();
        CloseBtn.touchable = true;
        var time = 0.5f;
        while (time > 0)
        {
            time -= Time.deltaTime;
            yield return null;
        }
        EnableChildrenTouch();
    }

    public void UpgradeShuriken()
    {
        // The count is saved first, then the slot level is raised by add_level, the slot and the
        // shuriken list are updated, the dialog closes, and the time is stamped.
        earnedTimes++;
        DataManger.Instance.SetInt(DataManger.DataKey.FreeUpgradeTimes, earnedTimes);
        slot.data.level += Current.add_level;
        slot.FreeUpGrade();
        UIMangerBase<UIManger>.Instance.UI<Main>().SaveShurikens();
        UIMangerBase<UIManger>.Instance.GoBack();
        UpdateLastShowTime();
    }

    public void AD()
    {
        if (BackLock)
        {
            return;
        }
        // In the Windows editor the upgrade is granted at once, without the button lock.
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            VideoClose(string.Empty);
        }
        else
        {
            SingletonObj<GameManger>.Instance.ShowAD(VideoClose, VideoSkip);
            StartCoroutine(LockBtn());
        }
    }

    public void VideoClose(string type)
    {
        setBtnState(!DoodlePlatform.IsVideoAdsReady());
        SingletonYx<FlurryLogger>.Instance.Ad_Video("FreeUpgrade");
        SingletonYx<FlurryLogger>.Instance.Ad_Video("Total");
        UpgradeShuriken();
        SingletonYx<FlurryLogger>.Instance.FreeUpgrade("upgrade_" + Current.add_level + "_ad");
    }

    public void VideoSkip(string type)
    {
        // A skipped video only refreshes the button; no upgrade is applied.
        setBtnState(!DoodlePlatform.IsVideoAdsReady());
    }

    public override void Close()
    {
        base.Close();
        // Closing also stamps the time, so the five-minute wait restarts even when the offer is
        // declined.
        UpdateLastShowTime();
    }
}
