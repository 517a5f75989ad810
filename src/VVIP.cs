/*
 * Subscription dialog. The subscribe button starts a platform purchase and locks the dialog's
 * children for up to five seconds or until a result arrives. Every five seconds SecondUpdate polls
 * DoodlePlatform.GetSubActive and syncs the VIP flag: a new subscription calls BuySuccess, and a
 * lapsed one demotes the player and moves knives. Each VIP change refreshes Main's merge list, its
 * slot count and the buffs. When the close animation ends while VIP is active, a one-time diamond
 * reward popup is shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;using FairyGUI;
using jalriNor;
using jalriNor.Cs;
using jalriNor.Excel;

public class VVIP : Dialog
{
    public GButton CloseBtn;
    public GButton SubscribeBtn;

    private bool isLock;
    /// <summary>
    /// Cached VIP state, compared with the platform state on each poll so that only changes trigger
    /// work.
    /// </summary>
    private bool isVip;
    private bool purBack = false;//false表示还没回调，true表示已经回调了
    public override void InitItems()
    {
        base.InitItems();
        UIMangerBase<UIManger>.Instance.GDHelper.AddDiamondText(this.FindObject("MemberPay").asCom.GetChild("Pay_n").asTextField, true);
        UIMangerBase<UIManger>.Instance.GDHelper.AddGoldText(FindObject("MemberGold").asCom.GetChild("MainGold_t").asTextField);
        CloseBtn = FindObject("MemberClose").asButton;
        CloseBtn.onClick.Add(() =>
        {
            if (this.BackLock) return;
            UIMangerBase<UIManger>.Instance.GoBack();
        });

        SubscribeBtn = FindObject("Member_BT_PER").asButton;
        SubscribeBtn.onClick.Add(Buy);

        // Polls the subscription state every 5 seconds instead of the default 1.
        SecondUpdataTime = 5.0f;

        isVip = DataManger.Instance.GetBool(DataManger.DataKey.VIP);
    }

    public override void SetContent()
    {
        base.SetContent();
        DataManger.Instance.SetBool(DataManger.DataKey.IsDailyShowVip, false);

        // Setting purBack ends any running LockBtn wait early.
        purBack = true;
        SingletonObj<SoundManager>.Instance.PlayingSound("popup");
        if (DataManger.Instance.GetBool(DataManger.DataKey.VIP))
        {
            isLock = true;
            SubscribeBtn.touchable = false;
            SubscribeBtn.grayed = true;
            SubscribeBtn.GetChild("Member_Watch_effbg").visible = false;
        }
        else
        {
            isLock = false;
            SubscribeBtn.touchable = true;
            SubscribeBtn.grayed = false;
            SubscribeBtn.GetChild("Member_Watch_effbg").visible = true;
        }
    }

    public void Update()
    {
    }

    public override void SecondUpdate()
    {
        base.SecondUpdate();
        // Polling is skipped during forced tutorials and in the Windows editor.
        if (SingletonObj<TutorialManger>.Instance.IsInForceTech) return;
        if (Application.platform == RuntimePlatform.WindowsEditor) return;

        // Only states 0 and 1 cause changes, and each only when it differs from isVip.
        int state = DoodlePlatform.GetSubActive();
        if(state == 0 && isVip)//取消订阅
        {
            isVip = false;
            DataManger.Instance.SetBool(DataManger.DataKey.VIP, isVip);
            // Knives are moved before Main refreshes its merge list and slot count.
            rebuildKnife();
            UIMangerBase<UIManger>.Instance.UI<Main>().RefreshMergeList();
            UIMangerBase<UIManger>.Instance.UI<Main>().RefreshMaxSlot();
            BuffManger.Instance.RefreshBuff();
            this.SetContent();
            SingletonYx<FlurryLogger>.Instance.Sub("FALSE");
        }

        if (state == 1 && !isVip)//订阅
        {
            isVip = true;
            BuySuccess();
        }

    }

    //test
    public void test(int state)
    {
        if(state == 0)
        {
            isVip = false;
            DataManger.Instance.SetBool(DataManger.DataKey.VIP, isVip);
            rebuildKnife();
            UIMangerBase<UIManger>.Instance.UI<Main>().RefreshMergeList();
            UIMangerBase<UIManger>.Instance.UI<Main>().RefreshMaxSlot();
            BuffManger.Instance.RefreshBuff();
        }

        if(state == 1)
        {
            isVip = true;
            BuySuccess();
        }
    }

    /// <summary>
    /// After VIP is lost, moves a knife whose location is past the slot count for the current
    /// level. It goes to the first free location from 1 to knife_slot + 1, or, if none is free,
    /// swaps places with the lowest-level knife. Example: with knife_slot 6 and knives at 1, 2, 3,
    /// 5 and 7, the knife at 7 moves to 4. Only the last such knife found is moved.
    /// </summary>
    private void rebuildKnife()
    {
        int level = DataManger.Instance.GetInt(DataManger.DataKey.Level, 1);
        PlayerExp exp = DataHelper.Instance.FindExpData(level);
        int yourSlotMax = exp.knife_slot;

        List<ShurikenData> datas = UIMangerBase<UIManger>.Instance.UI<Main>().Shurikens;

        bool beOver = false;
        // Indexed by location minus one, covering one location past the limit.
        bool[] inSlot = new bool[exp.knife_slot + 1];
        ShurikenData minLvKnife = datas[0];

        ShurikenData overKnife = datas[0];

        for (int i = 0; i < datas.Count; i++)
        {
            if (datas[i].Location > yourSlotMax)
            {
                overKnife = datas[i];
                beOver = true;
            }
            if (datas[i].Location <= (exp.knife_slot + 1))
            {
                inSlot[datas[i].Location - 1] = true;
            }

            if (minLvKnife.level > datas[i].level)
            {
                minLvKnife = datas[i];
            }
        }

        if (beOver)
        {
            for (int i = 0; i < inSlot.Length; i++)
            {
                if (!inSlot[i])
                {
                    overKnife.Location = (i + 1);
                    UIMangerBase<UIManger>.Instance.UI<Main>().SaveShurikens();
                    return;
                }
            }
            {
                int location = overKnife.Location;
                overKnife.Location = minLvKnife.Location;
                minLvKnife.Location = location;
            }
            UIMangerBase<UIManger>.Instance.UI<Main>().SaveShurikens();
        }
    }

    /// <summary>
    /// Greys out the button and disables touch on every child except CloseBtn. It then waits up to
    /// 5 seconds, or until purBack turns true, before re-enabling them.
    /// </summary>
    private IEnumerator LockBtn(GButton button)
    {
        purBack = false;
        button.grayed = true;
        button.touchable = false;
        SubscribeBtn.GetChild("Member_Watch_effbg").visible = false;
        DisableChildrenTouch();
        CloseBtn.touchable = true;
        float time = 5.0f;
        while (time > 0 && purBack == false)
        {
            time -= Time.deltaTime;
            yield return null;
        }
        EnableChildrenTouch();
        SubscribeBtn.GetChild("Member_Watch_effbg").visible = true;
        button.touchable = true;
        button.grayed = false;
    }

    public void Buy()
    {
        if (this.BackLock) return;

        // Purchases need server time; without it a toast is shown and nothing is bought.
        if(!ServerTime.Instance.IsGetTime)
        {
            UIMangerBase<UIManger>.Instance.ShowToast("No Network Connection!");
            return;
        }

        // In the Windows editor the subscription is granted directly, with no platform call.
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            DataManger.Instance.SetBool(DataManger.DataKey.VIP, true);
            UIMangerBase<UIManger>.Instance.UI<Main>().RefreshMergeList();
            UIMangerBase<UIManger>.Instance.UI<Main>().RefreshMaxSlot();
            BuffManger.Instance.RefreshBuff();
            this.SetContent();
        }
        else
        {
            DoodlePlatform.PurchaseSub(0);
            StartCoroutine(LockBtn(SubscribeBtn));
        }
    }

    public void BuySuccess()
    {
        // Stops the LockBtn wait so it cannot later re-enable the subscribe button.
        StopAllCoroutines();
        EnableChildrenTouch();
        SubscribeBtn.grayed = true;
        SubscribeBtn.touchable = false;
        SubscribeBtn.GetChild("Member_Watch_effbg").visible = false;

        DataManger.Instance.SetBool(DataManger.DataKey.VIP, true);
        UIMangerBase<UIManger>.Instance.UI<Main>().RefreshMergeList();
        UIMangerBase<UIManger>.Instance.UI<Main>().RefreshMaxSlot();
        BuffManger.Instance.RefreshBuff();
        this.SetContent();
        SingletonYx<FlurryLogger>.Instance.Sub("TRUE");
    }

    public void BuyFail(int id)
    {
        // Ends the LockBtn wait early so the button unlocks.
        purBack = true;
    }

    public override void CloseActionEnd()
    {
        base.CloseActionEnd();
        bool vip = DataManger.Instance.GetBool(DataManger.DataKey.VIP);

        if(vip)
        {
            // VIPDiamondNeedGet defaults to true, so the first close after subscribing grants
            // GameParameter.VIPDailyDiamond diamonds. The flag is cleared first, so later closes
            // skip the reward until it is set again.
            bool vipDiamond = DataManger.Instance.GetBool(DataManger.DataKey.VIPDiamondNeedGet, true);
            if(vipDiamond)
            {
                DataManger.Instance.SetBool(DataManger.DataKey.VIPDiamondNeedGet, false);
                VRewardPropup rUI = UIMangerBase<UIManger>.Instance.UI<VRewardPropup>();
                rUI.SetReward(VRewardPropup.RewardType.Diamond, GameParameter.VIPDailyDiamond, Main.SenderType.VIP);
                rUI.IsVIPReward = true;
                UIMangerBase<UIManger>.Instance.Show<VRewardPropup>();
            }
        }
    }

}
