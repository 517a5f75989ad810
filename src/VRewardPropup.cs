/*
 * Shows one reward at a time and grants it when the dialog closes. A caller either sets the
 * current reward with SetReward or queues several with SetRewardList, then shows the dialog.
 * SetContent draws the icon, title and count from the current fields. Close calls GetReward, which
 * pays out by type and then resets the type to Null. After the close animation, delayCheck waits
 * three frames and reopens this same dialog for the next queued cell, or else for one pending
 * upgrade notice, checked in the order discount, earnings, offline, so repeated closes walk
 * through them one by one.
 */
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;

/// <summary>
/// 奖励弹出框界面
/// </summary>
public class VRewardPropup : Dialog
{
    public GLoader Icon;
    public GTextField Count;
    public GTextField Title;
    public GButton Claim;

    /// <summary>
    /// One-shot flag: the next SetContent uses a fixed title in place of TitleText, then clears the
    /// flag.
    /// </summary>
    public bool IsVIPReward;
    /// <summary>
    /// One-shot flag: after the close animation the game switches to AutoCut mode and the flag is
    /// cleared.
    /// </summary>
    public bool NeedJumpToMain;

    /// <summary>
    /// Queued copy of one reward; setRewardCell moves its values into the current fields. It holds
    /// no BigNumber, so a queued cell carries only an int count.
    /// </summary>
    public class RewardCell
    {
        public RewardType Type;
        public string TitleText;
        public string CountText;
        public int Count;
        public Main.SenderType ViewType;
    }

    public enum RewardType
    {
        Gold,
        Diamond,
        Box,
        RewardBox,
        SpeedUp,
        Earings,
        Up_Discount,
        Up_Earnings,
        Up_Offline,
        Null
    }

    private RewardType type;
    private string TitleText;
    private string CountText;
    private int count;
    /// <summary>
    /// Amount for Gold rewards; only the BigNumber overload of SetReward sets it, and GetReward
    /// pays it.
    /// </summary>
    private BigNumber BCount;
    public List<RewardCell> RewardList;

    /// <summary>
    /// Pending upgrade notices; delayCheck shows each one once and then clears its flag.
    /// </summary>
    private bool isNeedShowDiscount;
    private bool isNeedShowEarnings;
    private bool IsNeedShowOffline;

    /// <summary>
    /// Fractions shown with the format "##%", so 0.25 displays as "25%".
    /// </summary>
    private float DiscountCount;
    private float EarningsCount;
    private float OfflineCount;
    private Main.SenderType viewType;
    public override void InitItems()
    {
        base.InitItems();
        Icon = FindObject("n2").asLoader;
        Count = FindObject("T1").asTextField;

     Claim = FindObject("n0").asButton;
        Claim.onClick.Add(()=>
        {
            if (BackLock)
            {
                return;
            }
            UIManger.Instance.GoBack();
        });
        Title = FindObject("T11").asTextField;
        RewardList = new List<RewardCell>();
    }

    public override void SetContent()
    {
        base.SetContent();
        // Types with no case here, such as Null, keep whichever icon was loaded before.
        switch (type)
        {
            case RewardType.Diamond:
                Icon.url = "ui://qf7u6hrxpta756";
                break;
            case RewardType.Gold:
                Icon.url = "ui://qf7u6hrxovei6a";
                break;
            case RewardType.Box:
                Icon.url = "ui://qf7u6hrxpta754";
                break;
            case RewardType.RewardBox:
                Icon.url = "ui://qf7u6hrxpta754";
                break;
            case RewardType.SpeedUp:
                Icon.url = "ui://qf7u6hrxnfe8jw";
                break;
            case RewardType.Earings:
                Icon.url = "ui://qf7u6hrxvi6lff";
                break;
            case RewardType.Up_Earnings:
                Icon.url = "ui://qf7u6hrxvi6lff";
                break;
            case RewardType.Up_Discount:
                Icon.url = "ui://qf7u6hrxhrj33n";
                break;
            case RewardType.Up_Offline:
                Icon.url = "ui://qf7u6hrxkeijj2";
                break;
            default:
                break;
        }
        Count.text = CountText;

        if (IsVIPReward)
        {
            Title.text = "MANAGER REWARDS";
            IsVIPReward = false;
        }
        else
        {
            Title.text = TitleText;
        }
    }

    /// <summary>
    /// Loads the first queued cell into the current fields and removes it from the queue; when the
    /// queue is empty it returns false and leaves the current reward unchanged.
    /// </summary>
    public bool HandleRewardList()
    {
        if (RewardList.Count != 0)
        {
            setRewardCell(RewardList[0]);
            RewardList.RemoveAt(0);
            return true;
        }
        else
        {
            return false;
        }
    }

    private void setRewardCell(RewardCell cell)
    {
        type = cell.Type;
        TitleText = cell.TitleText;
        CountText = cell.CountText;
        count = cell.Count;
        viewType = cell.ViewType;
    }

    /// <summary>
    /// Pays the current reward. Up_Discount, Up_Earnings and Up_Offline have no case here, so those
    /// dialogs only display information.
    /// </summary>
    private void GetReward()
    {
        switch (type)
        {
            case RewardType.Diamond:
                UIManger.Instance.UI<Main>().AddDiamond(count, viewType, 1.5f);

                Vector3 globalVector = Icon.position;
                globalVector = Self.LocalToGlobal(globalVector);
                // The reward size picks the animation: 12 diamonds play the large one, and 5 play
                // the little one.
                if (count >= 10)
                {
                    UIManger.Instance.PlayDiamondAction(globalVector, VGoldAction.ActionSize.large);

                }
                else
                {
                    UIManger.Instance.PlayDiamondAction(globalVector, VGoldAction.ActionSize.little);
                }
                break;
            case RewardType.Gold:
                UIManger.Instance.UI<Main>().AddGold(BCount, viewType);
                Vector3 globalVector3 = Icon.position;
                globalVector3 = Self.LocalToGlobal(globalVector3);
                UIManger.Instance.PlayGoldAction(globalVector3, VGoldAction.ActionSize.large);
                break;
            case RewardType.Box:
                // Box counts add up in stored data; for example, 3 stored plus a reward of 2
                // stores 5. The Main flag asks the main screen to play its box effect.
                int temp = DataManger.Instance.GetInt(DataManger.DataKey.ShurikenBoxCount);
                DataManger.Instance.SetInt(DataManger.DataKey.ShurikenBoxCount, temp + count);
                UIManger.Instance.UI<Main>().isNeedPlayLuckBox = true;
                //先存于数据库，主界面再加到界面减少图标上显示
                break;
            case RewardType.RewardBox:
                // Same as Box, but the main screen flag is not set.
                int temp1 = DataManger.Instance.GetInt(DataManger.DataKey.ShurikenBoxCount);
                DataManger.Instance.SetInt(DataManger.DataKey.ShurikenBoxCount, temp1 + count);
                //先存于数据库，主界面再加到界面减少图标上显示
                break;
            case RewardType.SpeedUp:
                // The same count shown as "+Ns" in the text is added to the speed-up time.
                GameClock.Instance.AddSpeedUpTime(count);
                UIManger.Instance.UI<Main>().isNeedPlaySpeedUp = true;
                //加速时间延长
                //主界面通知图标延长时间
                break;
            case RewardType.Earings:
                GameClock.Instance.AddEaringsUpTime(count);
                UIManger.Instance.UI<Main>().isNeedPlayEaringsUp = true;
                //加速时间延长
                //主界面通知图标延长时间
                break;

        }

        // Clears the type, so a later Close with no new reward set pays nothing.
        type = RewardType.Null;
    }

    /// <summary>
    /// Adds a reward to the end of the queue without changing the current one. Types with no case
    /// here, such as Gold, leave the cell's texts null.
    /// </summary>
    public void SetRewardList(RewardType type,int Count,Main.SenderType viewType)
    {
        RewardCell cell = new RewardCell();
        cell.Type = type;
        switch (type)
        {
            case RewardType.Diamond:
                cell.CountText = "x" + Count.ToString();
                cell.TitleText = "DIAMONDS";
                break;
            case RewardType.Box:
                cell.CountText = "x" + Count;
                cell.TitleText = "LUCKY BOX";
                break;
            case RewardType.RewardBox:
                cell.CountText = "x" + Count;
                cell.TitleText = "LUCKY BOX";
                break;
            case RewardType.SpeedUp:
                cell.TitleText = "SUPER CUT";
                cell.CountText = "+" + Count + "s";
                break;
            case RewardType.Earings:
                cell.CountText = "+" + Count + "s";
                cell.TitleText = "EARNINGS x5";
                break;
            
        }
        cell.Count = Count;
        cell.ViewType = viewType;
        RewardList.Add(cell);
    }

    /// <summary>
    /// Sets the current reward directly; for example, (Diamond, 50) gives "x50" under "DIAMONDS",
    /// and (SpeedUp, 30) gives "+30s" under "SUPER CUT". Gold is not formatted here and needs the
    /// BigNumber overload.
    /// </summary>
    public void SetReward(RewardType type, int Count, Main.SenderType viewType)
    {
        this.type = type;
        switch (type)
        {
            case RewardType.Diamond:
                CountText = "x" + Count.ToString();
                TitleText = "DIAMONDS";
                break;
            case RewardType.Box:
                CountText = "x" + Count;
                TitleText = "LUCKY BOX";
                break;
            case RewardType.RewardBox:
                CountText = "x" + Count;
                TitleText = "LUCKY BOX";
                break;
            case RewardType.SpeedUp:
                TitleText = "SUPER CUT";
                CountText = "+" + Count + "s";
                break;
            case RewardType.Earings:
                CountText = "+" + Count + "s";
                TitleText = "EARNINGS x5";
                break;
            case RewardType.Up_Earnings:
                CountText = "+" + Count + "%";
                TitleText = "TOTAL EARNINGS";
                break;
            case RewardType.Up_Offline:
                CountText = "+" + Count + "%";
                TitleText = "OFFLINE EARNINGS";
                break;
        }
        this.count = Count;
        this.viewType = viewType;
    }

    /// <summary>
    /// The only method that sets BCount, so Gold rewards must come through here; the caller
    /// supplies the title text.
    /// </summary>
    public void SetReward(RewardType type,BigNumber Count, Main.SenderType viewType,string title)
    {
        this.type = type;
        
        CountText = "+" + Count.ToString();
        TitleText = title;
        BCount = Count;
        this.viewType = viewType;
    }


    /// <summary>
    /// 只用作升级红根奖励多货币类型概率升级的处理
    /// </summary>
    public void SetUpgradeReward(RewardType type, float Count)
    {
        // Records a notice that delayCheck shows after the current dialog closes; a second call
        // for the same type before then overwrites the stored value.
        switch (type)
        {
            case RewardType.Up_Discount:
                isNeedShowDiscount = true;
                DiscountCount = Count;
                break;

            case RewardType.Up_Earnings:
                isNeedShowEarnings = true;
                EarningsCount = Count;
                break;

            case RewardType.Up_Offline:
                IsNeedShowOffline = true;
                OfflineCount = Count;
                break;
        }

    }

    public override void Close()
    {
        // Paid before base.Close, so the reward is granted before the close animation ends and
        // before delayCheck loads the next reward into the same fields.
        GetReward();
        base.Close();
    }

    public override void CloseActionEnd()
    {
        base.CloseActionEnd();
        // Advances the tutorial only at step 17 while a tutorial is running.
        if (TutorialManger.Instance.Step == 17 && TutorialManger.Instance.IsInTeching)
        {
            TutorialManger.Instance.Next();
        }
        // Runs before the AutoCut switch, so the next reward check is already scheduled when the
        // mode changes.
        CheckNeed();
        if (NeedJumpToMain)
        {
            NeedJumpToMain = false;
            GameManger.Instance.ChangeGameType(GameManger.GameType.AutoCut);
        }
    }

    public void CheckNeed()
    {
        StartCoroutine(delayCheck());
    }


    private IEnumerator delayCheck()
    {
        // Three frames pass before the next reward is loaded and the dialog is shown again.
        yield return null;
        yield return null;
        yield return null;
        // Queued rewards come before upgrade notices, and only one item is shown per pass; closing
        // that dialog starts the next pass.
        if (HandleRewardList())
        {
            UIManger.Instance.Show<VRewardPropup>();
            yield break;
        }
        if (isNeedShowDiscount)
        {
            TitleText = "KNIVES DISCOUNT";
            // Only the title, type and text are set; GetReward has no case for the Up types, so
            // closing this notice pays nothing.
            type = RewardType.Up_Discount;
            CountText = DiscountCount.ToString("##%");
            UIManger.Instance.Show<VRewardPropup>();
            isNeedShowDiscount = false;
            yield break;
        }

        if (isNeedShowEarnings)
        {
            TitleText = "TOTAL EARNINGS";
            type = RewardType.Up_Earnings;
            CountText = EarningsCount.ToString("##%");
            UIManger.Instance.Show<VRewardPropup>();
            isNeedShowEarnings = false;
            yield break;
        }

        if (IsNeedShowOffline)
        {
            TitleText = "OFFLINE EARNINGS";
            type = RewardType.Up_Offline;
            CountText = OfflineCount.ToString("##%");
            UIManger.Instance.Show<VRewardPropup>();
            IsNeedShowOffline = false;
            yield break;
        }
        yield return null;
    }
}
