/*
 * Seven-day daily reward dialog. DataManger stores DailyDay, the count of days available (default
 * 1), and DailyGet, the count already claimed; RefreshData copies them into fields, and Refresh
 * sets a state on each of the seven list entries. Claim grants the next day's rewards at base
 * amounts, while the ad button grants three times item_min after a video. Both paths write
 * DailyGet plus one, close this dialog and show the reward popup. CheckTip tells outside code
 * whether a claim is pending.
 */
using FairyGUI;
using LitJson;
using System.Collections.Generic;
using UnityEngine;
using jalriNor.Cs;
using jalriNor.Excel;

public class VDaily : Dialog
{
    public GButton CloseBtn;
    public GButton ClaimBtn;
    public GButton ADBtn;

    /// <summary>
    /// One controller per day, taken from the first seven list children in order; the list must
    /// have at least seven children.
    /// </summary>
    public List<Controller> Dailys;

    public GList DailyList;

    private int dailyDay;
    private int dailyGet;

    public override void InitItems()
    {
        base.InitItems();

        CloseBtn = FindObject("Close", null).asButton;
        CloseBtn.onClick.Add(() =>
        {
            if (BackLock)
            {
                return;
            }
            UIMangerBase<UIManger>.Instance.GoBack();
        });
        UIMangerBase<UIManger>.Instance.GDHelper.AddDiamondText(FindObject("CareerPay", null).asCom.GetChild("Pay_n").asTextField);
        UIMangerBase<UIManger>.Instance.GDHelper.AddGoldText(FindObject("CareerGold", null)
            .asCom.GetChild("MainGold_t").asTextField);
        ClaimBtn = FindObject("n44", null).asButton;
        ClaimBtn.onClick.Add(()=>
        {
            if (BackLock)
            {
                return;
            }
            Claim();
        });

        ADBtn = FindObject("n43", null).asButton;
        ADBtn.onClick.Add(() =>
        {
            if (BackLock)
            {
                return;
            }
            DoubleClaim();
        });

        DailyList = FindObject("n45", null).asList;
        Dailys = new List<Controller>();
        for (int i = 0; i < 7; i++)
        {
            Dailys.Add(DailyList.GetChildAt(i).asCom.GetController("c1"));
        }

        // Loaded during init so CheckTip can answer before the dialog is first shown.
        RefreshData();
    }

    public override void SetContent()
    {
        base.SetContent();
        Refresh();
        // The ad button starts grayed whenever no video ad is ready.
        setBtnState(!DoodlePlatform.IsVideoAdsReady());
    }

    public override void SecondUpdateByShowing()
    {
        base.SecondUpdateByShowing();
        // This only ungrays: when an ad becomes ready the button lights up, but it is not grayed
        // again here.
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

    private void DoubleClaim()
    {
        // Nothing happens once every available day is claimed. In the Windows editor the video is
        // skipped and the reward granted at once.
        if (dailyGet < dailyDay)
        {
            if (Application.platform == RuntimePlatform.WindowsEditor)
            {
                VideoClose(string.Empty);
            }
            else
            {
                SingletonObj<GameManger>.Instance.ShowAD(VideoClose, null);
            }
        }
    }

    public void VideoClose(string type)
    {
        SingletonYx<FlurryLogger>.Instance.Ad_Video("DailyDouble");
        SingletonYx<FlurryLogger>.Instance.Ad_Video("Total");
        // Rewards are for day dailyGet + 1, using the fields read before the write below. For
        // example, dailyGet 2 gives day 3, and a Diamond entry with item_min 10 adds 30. The guard
        // is in DoubleClaim, not here.
        List<Reward> rewards = DataHelper.Instance.FindDailyReward(dailyGet + 1);
        VRewardPropup vRewardPropup = UIMangerBase<UIManger>.Instance.UI<VRewardPropup>();
        for (int i = 0; i < rewards.Count; i++)
        {
            if (rewards[i].item_id == "Diamond")
            {
                vRewardPropup.SetRewardList(VRewardPropup.RewardType.Diamond, rewards[i].item_min * 3, Main.SenderType.Daily);
            }
            else
            {
                vRewardPropup.SetRewardList(VRewardPropup.RewardType.RewardBox, rewards[i].item_min * 3, Main.SenderType.Daily);
            }
        }
        // The count is written before RefreshData reloads it, so the fields move on by one.
        DataManger.Instance.SetInt(DataManger.DataKey.DailyGet, dailyGet + 1);
        UIMangerBase<UIManger>.Instance.GoBack();
        // Rewards are queued first, then processed, then the popup is shown; Claim keeps the same
        // order.
        UIMangerBase<UIManger>.Instance.UI<VRewardPropup>().HandleRewardList();
        UIMangerBase<UIManger>.Instance.Show<VRewardPropup>();
        SingletonYx<FlurryLogger>.Instance.DailyRewardAD(dailyGet + 1);
        RefreshData();
    }

    private void Claim()
    {
        if (dailyGet < dailyDay)
        {
            List<Reward> rewards = DataHelper.Instance.FindDailyReward(dailyGet + 1);
            VRewardPropup vRewardPropup = UIMangerBase<UIManger>.Instance.UI<VRewardPropup>();
            for (int i = 0; i < rewards.Count; i++)
            {
                if (rewards[i].item_id == "Diamond")
                {
                    vRewardPropup.SetRewardList(VRewardPropup.RewardType.Diamond, rewards[i].item_min, Main.SenderType.Daily);
                }
                else
                {
                    vRewardPropup.SetRewardList(VRewardPropup.RewardType.RewardBox, rewards[i].item_min, Main.SenderType.Daily);
                }
            }
            DataManger.Instance.SetInt(DataManger.DataKey.DailyGet, dailyGet + 1);
            UIMangerBase<UIManger>.Instance.GoBack();
            UIMangerBase<UIManger>.Instance.UI<VRewardPropup>().HandleRewardList();
            UIMangerBase<UIManger>.Instance.Show<VRewardPropup>();
            SingletonYx<FlurryLogger>.Instance.DailyReward(dailyGet + 1);
            RefreshData();
        }
    }

    public bool CheckTip()
    {
        return dailyGet < dailyDay;
    }

    public void RefreshData()
    {
        dailyDay = DataManger.Instance.GetInt(DataManger.DataKey.DailyDay, 1);
        dailyGet = DataManger.Instance.GetInt(DataManger.DataKey.DailyGet);
    }

    public void Refresh()
    {
        RefreshData();

        // Entries below dailyGet get state 2, entries from dailyGet up to dailyDay get 1, and the
        // rest get 0. For example, dailyGet 2 and dailyDay 4 give 2, 2, 1, 1, 0, 0, 0. This
        // assumes 0 ≤ dailyGet ≤ dailyDay ≤ 7.
        for (int i = 0; i < dailyGet; i++)
        {
            Dailys[i].selectedIndex = 2;
        }

        for (int i = dailyGet; i < dailyDay; i++)
        {
            Dailys[i].selectedIndex = 1;
        }

        for (int i = dailyDay; i < 7; i++)
        {
            Dailys[i].selectedIndex = 0;
        }

        // The dialog's own controller goes to 1 when every available day has been claimed.
        Self.GetController("c1").selectedIndex = dailyGet == dailyDay ? 1 : 0;
    }
}
