/*
 * Shows the offline-earnings popup and credits the gold when it closes. The caller must set the
 * elapsed interval with SetInterval, and may set a multiplier with SetMulti (default 2), before
 * SetContent computes the gold. A watched video multiplies the held amount and goes back. Close
 * credits whatever golds holds, so closing without an ad pays the base amount. After the close
 * animation, a VIP player past the tutorial gets the pending VIP diamond popup.
 */
using UnityEngine;
using jalriNor.Cs;
using FairyGUI;

/// <summary>
/// 离线视图类
/// </summary>
public class VOffline : Dialog
{
    public GTextField GoldText;
    public GTextField BtnGoldText;
    public GTextField MultiText;
    public GTextField OfflineText;

    public GButton ADBtn;
    public GButton BuyVIPBtn;
    public GButton CloseBtn;


    /// <summary>
    /// The interval is truncated to long when it is passed to GetOfflineMoney.
    /// </summary>
    double timeInterval;

    private GImage goldBg;
    private BigNumber golds;
    private Controller controller;


    /// <summary>
    /// Multiplier for the video bonus; it appears in the button text and is applied in VideoClose.
    /// </summary>
    float multi = 2f;
    public VOffline() : base()
    {
        
    }

    public override void InitItems()
    {
        base.InitItems();

        UIManger.Instance.GDHelper.AddDiamondText(this.FindObject("OffinePay").asCom.GetChild("Pay_n").asTextField, true);
        UIManger.Instance.GDHelper.AddGoldText(this.FindObject("OffineGold").asCom.GetChild("MainGold_t").asTextField);

        this.GoldText = FindObject("Offine_t_n").asTextField;
        this.ADBtn = FindObject("Offine_BT_WatchADS").asButton;
        ADBtn.onClick.Add(this.WatchVedio);
        this.BtnGoldText = ADBtn.GetChild("BTOfflineWatchADS_t").asTextField;
        this.goldBg = this.FindObject("n30").asImage;
        this.OfflineText = this.FindObject("Offine_t_n2").asTextField;
        this.BuyVIPBtn = this.FindObject("Offine_BT_JoinNow").asButton;
        this.BuyVIPBtn.visible = false;
        this.MultiText = FindObject("Offine_BT_WatchADS").asCom.GetChild("n9").asTextField;
        this.CloseBtn = FindObject("OffineClose").asButton;
        this.CloseBtn.onClick.Add(() => 
        {

            if (BackLock)
                return;

            UIManger.Instance.GoBack();
        });
        this.controller = this.Self.GetController("c1");

        // Hides the VIP-related elements and the Join Now button in every state.
        var bgs = this.FindAllObjects("Offine_bg4");
        for (var i=0;i<bgs.Count;i++)
        {
            bgs[i].visible = false;
        }

        this.FindObject("n25").visible = false;
        this.FindObject("n34").visible = false;
        this.FindObject("Offine_t_vip1").visible = false;
        this.FindObject("Offine_t_vip2").visible = false;
        this.FindObject("Offine_BT_JoinNow").visible = false;
        this.FindObject("OffineMask").SetPosition(0, 0, 0);
    }

    public void SetInterval(double interval)
    {
        timeInterval = interval;
    }

    public void SetMulti(float m)
    {
        multi = m;
    }

    public override void SetContent()
    {
        base.SetContent();

        SoundManager.Instance.PlayingSound("popup");


        // Recomputed on every SetContent, which resets any earlier multiplied value.
        golds = CalculateMoneyHelper.GetOfflineMoney((long)this.timeInterval);
        var equipAdd = CalculateMoneyHelper.GetEquipAddition();
        if (equipAdd != 0)
            this.OfflineText.text = "OFFLINE EARNINGS +" + equipAdd.ToString("###%");
        else
            this.OfflineText.text = "OFFLINE EARNINGS";

        this.GoldText.text = "+" + golds.ToString();

        // The button previews the video payout, which is golds multiplied by multi.
        this.BtnGoldText.text = "+" + BigNumber.Times(golds, multi).ToString();

        var isVIP = DataManger.Instance.GetBool(DataManger.DataKey.VIP);
        controller.selectedIndex = isVIP ? 1 : 0;

        // The "##.0" format always keeps one decimal, so 2 shows as "x2.0".
        this.MultiText.text = "x" + multi.ToString("##.0");


        this.setBtnState(!DoodlePlatform.IsVideoAdsReady());
    }

    public override void SecondUpdate()
    {
        base.SecondUpdate();
        if (ADBtn.grayed && DoodlePlatform.IsVideoAdsReady()) 
        {
            this.setBtnState(false);
        }
    }

    private void setBtnState(bool isGray)
    {
        if (isGray)
        {
            ADBtn.GetChild("Member_Watch_effbg").visible = false;
            this.ADBtn.grayed = true;
        }
        else
        {
            ADBtn.GetChild("Member_Watch_effbg").visible = true;
            this.ADBtn.grayed = false;
        }
    }

    public void WatchVedio()
    {

        if (BackLock)
            return;

        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            VideoClose(string.Empty);
            return;
        }
        // The flag is set only when a real ad is requested, not on the editor shortcut.
        DataManger.Instance.SetBool(DataManger.DataKey.IsRewardAdShow, true);
        //播放广告


        GameManger.Instance.ShowAD(VideoClose, VideoSkip);//看完广告的触发函数
    }

    public void VideoClose(string type)
    {
        FlurryLogger.Instance.Ad_Video("Offline");
        FlurryLogger.Instance.Ad_Video("Total");


        // Close pays out golds, so this multiplied value is the amount credited.
        golds = golds.Times(multi);
        UIManger.Instance.GoBack();
    }

    public void VideoSkip(string type)
    {
        this.setBtnState(!DoodlePlatform.IsVideoAdsReady());
    }

    public override void Close()
    {
        base.Close();

        getReward(golds);
    }

    private void getReward(BigNumber golds)
    {

        UIManger.Instance.UI<Main>().AddGold(golds, Main.SenderType.Offline);

        Vector3 pos = goldBg.position;
        pos = Self.LocalToGlobal(pos);

        UIManger.Instance.PlayGoldAction(pos, VGoldAction.ActionSize.large);
    }

    public void BuyVip()
    {
        if (BackLock)
            return;
        UIManger.Instance.Show<VVIP>();
    }

    public override void CloseActionEnd()
    {
        base.CloseActionEnd();

        // The VIP diamond check is skipped until the tutorial reaches MaxStep.
        if (TutorialManger.Instance.Step < TutorialManger.MaxStep)
            return;

        var vip = DataManger.Instance.GetBool(DataManger.DataKey.VIP);
        //获得v钻石
        if (vip)
        {
            // The flag defaults to true when unset. It is cleared before the popup is shown, so
            // the popup appears once until the flag is set again.
            var needGetDiamond = DataManger.Instance.GetBool(DataManger.DataKey.VIPDiamondNeedGet, true);
            if (needGetDiamond)
            {
                DataManger.Instance.SetBool(DataManger.DataKey.VIPDiamondNeedGet, false);
                var reward = UIManger.Instance.UI<VRewardPropup>();
                reward.SetReward(VRewardPropup.RewardType.Diamond, GameParameter.VIPDailyDiamond, Main.SenderType.VIP);
                reward.IsVIPReward = true;
                UIManger.Instance.Show<VRewardPropup>();
            }
        }

    }
}
