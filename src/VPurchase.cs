/*
 * Sells six diamond packs and one time-limited offer. InitItems gives the six pack buttons the
 * values 1 to 6 as data. DiamodBuy turns that value into a 0-based index for the platform
 * purchase, for Diamonds and for Icons. Outside the Windows editor, a purchase starts LockBtn,
 * which blocks input until purBack becomes true or five seconds pass. BuySuccess, BuyFail,
 * BuyLtoSuccess and SetContent each set purBack. Update counts the offer down and hides it at
 * zero, and the controller page (0 shown, 1 hidden) follows isShowLto.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;
using jalriNor.Cs;
using jalriNor.Excel;

/// <summary>
/// 购买钻石界面
/// </summary>
public class VPurchase : Dialog
{
    public GButton CloseBtn;
    public GTextField[] GoldTexts;
    /// <summary>
    /// Diamond amounts granted by pack index 0 to 5; for example, BuySuccess(2) adds 560.
    /// </summary>
    public int[] Diamonds = {80, 240, 560, 1280, 3400, 7600};
    private List<Bucks> Infos;
    private List<GButton> DiamondBuy;

    public Controller controller;
    public GTextField LtoTime;
    public GButton BuyLtoBtn;

    public GComponent LtoRoot;
    public GImage[] Icons;

    /// <summary>
    /// Becomes true on any purchase result or when the dialog reopens; LockBtn polls it to end its
    /// wait.
    /// </summary>
    private bool purBack;
    private bool isShowLto;

    public override void InitItems()
    {	
        base.InitItems();

        UIMangerBase<UIManger>.Instance.GDHelper.AddDiamondText(FindObject("n60").asCom.GetChild("Pay_n").asTextField, false);
        UIMangerBase<UIManger>.Instance.GDHelper.AddGoldText(FindObject("PurchaseGold").asCom.GetChild("MainGold_t").asTextField);
        
        CloseBtn = FindObject("Purchase_Close").asButton;
        CloseBtn.onClick.Add(()=>
        {
            if (BackLock)
            {
                return;
            }
            UIManger.Instance.GoBack();
        });

         GoldTexts = new GTextField[6];
         Icons = new GImage[6];
         for (int i = 0; i < 6; i++)
         {
            GComponent item = FindObject("Pur_pay" + (i + 1)).asButton;
            GoldTexts[i] = item.GetChild("Pur_buy" + (i + 1) + "_t2").asTextField;
             // The first five packs take their animation anchor from child "Pur_buyN_bg4", and the
             // sixth uses child "n24".
             if (i < 5)
             {
                 Icons[i] = item.GetChild("Pur_buy" + (i + 1) + "_bg4").asImage;
             }
             else
             {
                 Icons[i] = item.GetChild("n24").asImage;
             }
         }

        LtoRoot = FindObject("n28").asCom;
         LtoTime = LtoRoot.GetChild("Purchase_t3").asTextField;
	    BuyLtoBtn = LtoRoot.GetChild("Purchase_BT_up").asButton;
        BuyLtoBtn.onClick.Add(BuyLto);
        controller = Self.GetController("c1");

        DiamondBuy = new List<GButton>();
        for (int i = 0; i < 6; i++)
        {
            GButton btn = FindObject("Pur_pay" + (i + 1)).asButton;
            DiamondBuy.Add(btn);
            btn.onClick.Add(DiamodBuy);
            // Stored 1-based, and DiamodBuy subtracts one, so the third button (data 3) buys pack
            // index 2.
            btn.data = i + 1;
        }
    }

    private void DiamodBuy(EventContext context)
    {
        if (BackLock)
        {
            return;
        }
        int id = int.Parse(((GObject)context.sender).data.ToString());
        // In the Windows editor the pack is granted at once, with no platform purchase and no
        // input lock.
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            BuySuccess(id - 1);
        }
        else
        {
            DoodlePlatform.Purchase(id - 1);
            StartCoroutine(LockBtn(DiamondBuy[id - 1]));
            
        }
        
    }

    IEnumerator LockBtn(GButton button)
    {
           // Cleared at the start, so only a result that arrives after this point ends the wait.
           purBack = false;
           button.grayed = true;
           button.touchable = false;

           DisableChildrenTouch();
           // Close stays usable while the rest of the dialog is blocked.
           CloseBtn.touchable = true;

           
           // Upper bound on the wait: after five seconds input comes back even if no result has
           // arrived.
           float time = 5f;
           while (time > 0 && !purBack)
           {
            time -= Time.deltaTime;
               yield return null;
           }

           EnableChildrenTouch();

           button.touchable = true;
           button.grayed = false;
           
    }

    public void BuySuccess(int id)
    {
        purBack = true;

        UIManger.Instance.UI<Main>().AddDiamond(Diamonds[id], Main.SenderType.Purchase);
        FlurryLogger.Instance.Purchased("diamond" + (id + 1));
        // The diamonds are added and the purchase logged even during loading; only the fly
        // animation is skipped.
        if (UIManger.Instance.IsInLoading)
        {
            return;
        }
        // The animation starts at the centre of the bought pack's icon, converted to global
        // coordinates.
        Vector2 globals = Icons[id].LocalToGlobal(new Vector2(Icons[id].width/2f, Icons[id].height/2f));
        UIManger.Instance.PlayDiamondAction(globals, VGoldAction.ActionSize.large);
    }

    public void BuyFail(int id)
    {
        purBack = true;
    }

    public override void SetContent()
    {
        base.SetContent();
        // Ends any LockBtn wait left over from an earlier opening.
        purBack = true;
        SoundManager.Instance.PlayingSound("popup");

        if (Infos == null)
        {
            Infos = DataHelper.Instance.FindAllPurchase();
        }
        // Defaults to true when nothing is stored yet.
        isShowLto = DataManger.Instance.GetBool(DataManger.DataKey.IsShowLTO, true);
        controller.selectedIndex = isShowLto ? 0 : 1;
    }

    public void Update()
    {
        if (isShowLto)
        {

	        LtoTime.text = GameClock.Instance.GetLTOTimeString();

            // Once the remaining time truncates to zero or below, the hidden state is stored so
            // the offer stays hidden on later openings too.
            if ((int) GameClock.Instance.LtoLeftTime <= 0)
            {
                DataManger.Instance.SetBool(DataManger.DataKey.IsShowLTO, false);
                isShowLto = false;
                controller.selectedIndex = isShowLto ? 0 : 1;
            }
        }
    }

    public void BuyLto()
    {
        if (BackLock)
        {
            return;
        }
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            BuyLtoSuccess();
        }
        else
        {
            StartCoroutine(LockBtn(BuyLtoBtn));
            // Product index 6 comes right after the six diamond packs (0 to 5).
            DoodlePlatform.Purchase(6);

        }

    }

    public void BuyLtoSuccess()
    {
        purBack = true;
        // Resets the offer: it is hidden, its time type is set to 0 and its timer is stamped with
        // the current UTC time before GameClock recalculates.
        DataManger.Instance.SetBool(DataManger.DataKey.IsShowLTO, false);
        DataManger.Instance.SetInt(DataManger.DataKey.LTOTimeType, 0);
        DataManger.Instance.SetDateTime(DataManger.DataKey.LTOTime, DateTime.UtcNow);
        GameClock.Instance.RefreshLtoTime();
        controller.selectedIndex = 1;
        UIManger.Instance.UI<Main>().AddDiamond(180, Main.SenderType.Offer);

        BigNumber goldPerSec = CalculateMoneyHelper.GetBaseGoldPerSec();	    
        VRewardPropup propup = UIManger.Instance.UI<VRewardPropup>();
	    // 172800 seconds is 48 hours, so the gold reward equals 48 hours of base gold income,
	    // matching the title text.
	    propup.SetReward(VRewardPropup.RewardType.Gold, BigNumber.Times(goldPerSec, 172800), Main.SenderType.Offer, "48 HOURS EARNINGS");

        // Closes this dialog before showing the reward popup set up above.
        UIManger.Instance.GoBack();
        UIManger.Instance.Show<VRewardPropup>();
        FlurryLogger.Instance.Purchased("Offer");
        if (UIManger.Instance.IsInLoading)
        {
            return;
        }
        Vector2 globals = LtoRoot.LocalToGlobal(new Vector2(LtoRoot.width / 2f, LtoRoot.height / 2f));
        UIManger.Instance.PlayDiamondAction(globals, VGoldAction.ActionSize.large);
    }
}
