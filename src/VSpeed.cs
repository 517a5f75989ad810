/*
 * Sells speed-up time for a video ad or 5 diamonds, gives it free at one tutorial step, and shows
 * a countdown beside a 3D cutter model. InitItems wires the buttons and loads the model once.
 * SetContent sets the price label and the ad button state each time the dialog opens. Update
 * redraws the timer while speed-up runs, and SecondUpdate un-grays the ad button once a video
 * becomes ready. Each reward path adds GameParameter.AllSpeedUpTime to GameClock and sets Main's
 * isNeedPlaySpeedUp flag.
 */
using FairyGUI;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class VSpeed : Dialog
{
    public GButton CloseBtn;

    public GTextField SpeedTime;
    public GTextField DiamondText;
    public GImage TimeProgress;
    public GButton ADBtn;
    public GButton BuyBtn;
    public GGraph Model;
    public RenderImage RenderMode;

    public int lastLv = 0;

    public override void InitItems()
    {
        base.InitItems();
        UIMangerBase<UIManger>.Instance.GDHelper.AddDiamondText(FindObject("SpeedPay").asCom.GetChild("Pay_n").asTextField, true);
        UIMangerBase<UIManger>.Instance.GDHelper.AddGoldText(FindObject("SpeedGold").asCom.GetChild("MainGold_t").asTextField);
        CloseBtn = FindObject("SpeedClose").asButton;
        CloseBtn.onClick.Add(() =>
        {
            if (BackLock)
                return;

            UIMangerBase<UIManger>.Instance.GoBack();
        });

        ADBtn = FindObject("Speed_BT_WatchADS").asButton;
        ADBtn.onClick.Add(PressAD);

        BuyBtn = FindObject("Speed_BT_jewel").asButton;
        BuyBtn.onClick.Add(Buy);

        SpeedTime = FindObject("Speed_bar_t").asTextField;
        SpeedTime.text=FormatTime(0);
        DiamondText = BuyBtn.GetChild("BTSpin_Jewel_t").asTextField;
        // The default label of 5 matches the diamond cost charged in Buy.
        DiamondText.text = 5 + "";

        TimeProgress=FindObject("n39").asCom.GetChild("n11").asImage;
        TimeProgress.fillAmount = 0;

        Model = FindObject("n27").asGraph;
        RenderMode = new RenderImage(Model);
        
        RenderMode.LoadModel("Prefab/Shuriken/Cutter");
        RenderMode.modelRoot.localPosition=new Vector3(0,-0.47f,5);
        RenderMode.modelRoot.localScale = new Vector3(1.5f, 1.5f, 1.5f);
        RenderMode.modelRoot.localRotation = Quaternion.Euler(13, -120, 15);
    }

    public override void SetContent()
    {
        base.SetContent();
        Model.SetScale(0.5f, 0.5f);
        Model.SetPivot(0.5f, 0.5f);
        // The material change is deferred: yield return null resumes the coroutine on the next
        // frame.
        StartCoroutine(delaySetMaterial());
        SingletonObj<SoundManager>.Instance.PlayingSound("popup");

        // The label shows FREE only at tutorial step 10 while teaching. The free grant in Buy
        // checks step 11.
        if (TutorialManger.Instance.Step == 10 && TutorialManger.Instance.IsInTeching)
            DiamondText.text = ("FREE");                                                               
        else 
            DiamondText.text = 5 + "";                                            

        // While the tutorial is teaching, the ad button looks active whatever the ad readiness.
        if (TutorialManger.Instance.IsInTeching)
        {
            setBtnState(false);
        }
        else
            setBtnState(!DoodlePlatform.IsVideoAdsReady());

    }

    public override void Close()
    {
        base.Close();
    }

    IEnumerator delaySetMaterial()
    {
        yield return null;
        RenderMode._image.graphics.material.SetFloat("_BlendSrcFactor", 1f);
    }

    public void Update()
    {
        if(Self.visible && GameClock.Instance.IsSpeedUp)
        {
            SpeedTime.text = FormatTime(GameClock.Instance.speedClockTime);
            // Fill is the remaining time over 999 seconds, the most that FormatTime's three digits
            // show. 333 seconds fills a third.
            TimeProgress.fillAmount = (float)GameClock.Instance.speedClockTime * 1.0f / 999;
        }
    }

    public override void SecondUpdate()
    {
        base.SecondUpdate();
        // This path only un-grays the button. Graying happens in SetContent and in the ad
        // callbacks.
        if (ADBtn.grayed && DoodlePlatform.IsVideoAdsReady())
        {
            setBtnState(false);
        }
    }

    private void setBtnState(bool isGray)
    {
        if(isGray)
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

    /// <summary>
    /// Truncates to whole seconds and pads to three digits, with s copied as a literal. 42.7 gives
    /// 042s.
    /// </summary>
    public string FormatTime(double time)
    {
        //999s
        return ((int)time).ToString("000s");
    }

    public void PressAD()
    {
        if (BackLock)
            return;
        // In the Windows editor the reward is granted at once, with no ad shown.
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            VideoClose("");
        }
        else
        {
            GameManger.Instance.ShowAD(VideoClose, VideoSkip);
        }
        
    }

    public void VideoClose(string type)
    {
        FlurryLogger.Instance.Ad_Video("Speedx2");
        FlurryLogger.Instance.Ad_Video("Total");
        GameClock.Instance.AddSpeedUpTime(GameParameter.AllSpeedUpTime);
        UIMangerBase<UIManger>.Instance.UI<Main>().isNeedPlaySpeedUp = true;
        // Counts one SuperCut mission step, as the diamond purchase does. The tutorial path in Buy
        // does not count.
        UIMangerBase<UIManger>.Instance.UI<VMission>().AddConut(TaskStatistics.TaskType.SuperCut, 1);
        setBtnState(!DoodlePlatform.IsVideoAdsReady());
    }

    public void VideoSkip(string type)
    {
        setBtnState(!DoodlePlatform.IsVideoAdsReady());
    }

    public void Buy()
    {
        if (BackLock)
            return;
        // Tutorial step 11 grants the time without charging diamonds, closes the dialog and
        // advances the tutorial. The return skips the paid path.
        if (TutorialManger.Instance.Step == 11)
        {
            GameClock.Instance.AddSpeedUpTime(GameParameter.AllSpeedUpTime);
            UIMangerBase<UIManger>.Instance.UI<Main>().isNeedPlaySpeedUp = true;
            UIMangerBase<UIManger>.Instance.GoBack();
            TutorialManger.Instance.Next();
            return;
        }                 
        if (UIMangerBase<UIManger>.Instance.UI<Main>().CostDiamond(5,Main.SenderType.SpeedX2))
        {
            GameClock.Instance.AddSpeedUpTime(GameParameter.AllSpeedUpTime);
            UIMangerBase<UIManger>.Instance.UI<Main>().isNeedPlaySpeedUp = true;
            UIMangerBase<UIManger>.Instance.UI<VMission>().AddConut(TaskStatistics.TaskType.SuperCut, 1);
        }
    }
}
