/*
 * Sets up and manages the game's UI views on top of UIMangerBase and decides when the platform
 * banner ad is shown. Init runs the startup sequence: tutorial and clock setup, first-launch and
 * per-version saved flags, loading the FairyGUI package, creating the toast, curtain and
 * gold-effect helpers, registering every view, then showing Main and VLoading. Show and Close wrap
 * the base versions so that dialogs are blocked over the mini-game and the banner appears only for
 * views listed in BannerView, outside tutorials and for non-VIP players.
 */
using UnityEngine;
using System.Collections;
using System;
using FairyGUI;
using System.Collections.Generic;
/// <summary>
/// 界面管理
/// </summary>
//界面管理
public class UIManger : UIMangerBase<UIManger>
{
    public GoldAndDiamondHelper GDHelper;
    private VToast toast;
    private VCurtain curtain;
    private VGoldAction goldAction;
    public bool Inited = false;
    public bool IsInLoading = true;
    private string[] BannerView = { "VSpeed", "VOffline", "VLevelUp", "VUnlock","VRewardPropup","VUFO" };
    public static string PackageName = "plane";
    public override void Init()
    {

        base.Init();


        DoodlePlatform.SetTouchable(true);
        SingletonObj<TutorialManger>.Instance.Init();
        SingletonObj<TutorialManger>.Instance.DataRefresh();
        SingletonObj<GameClock>.Instance.InitClock();
        DataManger.Instance.SetBool(DataManger.DataKey.IsRewardAdShow, false);
        // FirstIn defaults to true, so this block runs only on the first launch: it sets the
        // starting gold and the timestamps, then clears the flag.
        if (DataManger.Instance.GetBool(DataManger.DataKey.FirstIn, true))
        {
            DataManger.Instance.SetBigNumber(DataManger.DataKey.Gold, new BigNumber().SetNumber(GameParameter.InitGold));
            DataManger.Instance.SetDateTime(DataManger.DataKey.LTOTime, DateTime.UtcNow);
            DataManger.Instance.SetDateTime(DataManger.DataKey.FirstInTime, DateTime.UtcNow);
            DataManger.Instance.SetBool(DataManger.DataKey.FirstIn, false);
        }
        // The flag key includes GameVersion, so each new version resets task rewards 1 to 3 and
        // reads the test group again, once.
        if (!DataManger.Instance.GetBool(DataManger.DataKey.NewVersion + GameParameter.GameVersion, false))
        {

            DataManger.Instance.SetBool(DataManger.DataKey.TaskReward + "" + 1, false);
            DataManger.Instance.SetBool(DataManger.DataKey.TaskReward + "" + 2, false);
            DataManger.Instance.SetBool(DataManger.DataKey.TaskReward + "" + 3, false);

            DataManger.Instance.SetBool(DataManger.DataKey.IsTestA, DoodlePlatform.IsTestA());
            DataManger.Instance.SetBool(DataManger.DataKey.NewVersion + GameParameter.GameVersion, true);
        }
        
        UIPackage.AddPackage("FairyGUI/plane");
        GDHelper = new GoldAndDiamondHelper();
        // Each helper component is bound to its component name in the package added just above.
        toast = gameObject.AddComponent<VToast>();
        toast.SetComponent("barrage");
        curtain = gameObject.AddComponent<VCurtain>();
        curtain.SetComponent("Main_interlude");
        goldAction = gameObject.AddComponent<VGoldAction>();
        goldAction.SetComponent("EFF_GOT");
        this.AddUI<Main>("Main");
        this.AddUI<VShop>("Shop");
        this.AddUI<VUpgrade>("Upgrade");
        this.AddUI<VOffline>("Offline");
        this.AddUI<VPurchase>("Purchase");
        this.AddUI<VQuit>("Quit");
        this.AddUI<VRate>("Rate");
        this.AddUI<VCareer>("Career");
        this.AddUI<VFreeUpgrade>("FreeUpgrade");
        this.AddUI<VLevelUp>("LevelUp");
        this.AddUI<VMission>("Task");
        this.AddUI<VSpeed>("Speed");
        this.AddUI<VSpin>("Spin");
        this.AddUI<VTimeWarp>("TimeWarp");
        this.AddUI<VUFO>("UFO");
        this.AddUI<VUnlock>("Unlock");
        this.AddUI<VVIP>("Member");
        this.AddUI<VRewardPropup>("Popup");
        this.AddUI<VLoading>("Loading");
        this.AddUI<VDaily>("DailyReward");
        this.AddUI<VGame>("MiniGame");
        this.Show<Main>();
        this.Show<VLoading>();
        GDHelper.RefreshAll();
        Input.multiTouchEnabled = false;
        Inited = true;
        if (SingletonObj<TutorialManger>.Instance.IsInForceTech)
        {
            this.UI<Main>().Self.touchable = false;
        }

       ShurikenPath.GetOnePathDown(8, 7, 2);
    }

    public void ShowToast(string context)
    {
        // The helper is shown first and then given the text, and ShowCurtain and the gold and
        // diamond actions follow the same order.
        toast.Show();
        toast.ShowToast(context);
    }
    public void ShowCurtain()
    {
        curtain.Show();
        curtain.ShowCurtain();
    }

    public void PlayGoldAction(Vector2 start, VGoldAction.ActionSize size)
    {
        goldAction.Show();
        goldAction.PlayGoldAction(start, size);
    }
    public void PlayDiamondAction(Vector2 start, VGoldAction.ActionSize size)
    {
        goldAction.Show();
        goldAction.PlayDiamondAction(start, size);
    }

    public override void Back()
    {
        if (SingletonObj<TutorialManger>.Instance.IsInForceTech || SingletonObj<TutorialManger>.Instance.IsInTeching)
            return;
        // IsInLoading starts as true, so Back does nothing until other code clears it.
        if (IsInLoading)
            return;
        base.Back();
    }
    public override void Show(string name)
    {
        PageBase pb = AllUIs[name];
        // While "VGame" is the last entry in ShowList, every dialog except "VRewardPropup" is
        // refused, and the method returns before base.Show runs.
        if (pb.GetPageType() == "Dialog"&&ShowList[ShowList.Count-1]=="VGame")
        {
            if (name != "VRewardPropup")
            {
                return;
            }
           
        }
        base.Show(name);
        // During tutorials or for VIP players, Show leaves the banner as it is, whereas Close
        // hides it in the same cases.
        if (SingletonObj<TutorialManger>.Instance.IsInForceTech || SingletonObj<TutorialManger>.Instance.IsInTeching)
            return;
        if (DataManger.Instance.GetBool(DataManger.DataKey.VIP, false))
            return;
        if (isShowBannerView(name))
            DoodlePlatform.ShowBanner();
        else
            DoodlePlatform.CloseBanner();
    }
    public override void Close(string name, bool isRestoreDialog = true)
    {
        base.Close(name, isRestoreDialog);
        if (SingletonObj<TutorialManger>.Instance.IsInForceTech || SingletonObj<TutorialManger>.Instance.IsInTeching)
        {
            DoodlePlatform.CloseBanner();
            return;
        }
        if (DataManger.Instance.GetBool(DataManger.DataKey.VIP, false))
        {
            DoodlePlatform.CloseBanner();
            return;
        }
        // After a view closes, the banner follows whichever view base.Close left as current.
        if (isShowBannerView(CurrentView))
            DoodlePlatform.ShowBanner();
        else
            DoodlePlatform.CloseBanner();
    }
    private bool isShowBannerView(string name)
    {
        // Uses an exact, case-sensitive match against the six BannerView names.
        for (int i = 0; i < BannerView.Length; i++)
        {
            if (BannerView[i] == name)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 延迟一帧再返回
    /// </summary>
    public void DelayGoBack()
    {
        StartCoroutine(delayGoBack());
    }
    /// <summary>
    /// Waits one frame so that GoBack runs on the next frame instead of inside the caller.
    /// </summary>
    IEnumerator delayGoBack()
    {
        yield return null;
        GoBack();
    }

}
