/*
 * Upgrade shop dialog with three buff rows: knife discount, earnings and offline earnings. Each
 * row is a Cell that reads its saved level, looks up the current and next buff data, and fills its
 * title, description, price button and level bar. A Cell's Buy spends gold through Main and then
 * stores the new level. SetContent refreshes all rows each time the dialog is shown, Update
 * enables or dims each row's button every frame from the current gold, and CheckCanBuy reports
 * whether any upgrade is affordable. Closing shows an ad outside tutorials, asks the reward popup
 * to check itself, and advances tutorial step 17.
 */
using System;
using System.Collections.Generic;
using jalriNor;
using jalriNor.Cs;
using jalriNor.Excel;
using FairyGUI;
using UnityEngine;

public class VUpgrade : Dialog
{
    public int MaxLv;

    public Cell EarningsUp;
    public Cell OfflineEarningUp;
    public Cell KnifeDiscount;

    public GButton CloseBtn;


    public override void InitItems()
    {
        base.InitItems();
        UIMangerBase<UIManger>.Instance.GDHelper.AddDiamondText(this.FindObject("CareerPay").asCom.GetChild("Pay_n").asTextField, true);
        UIMangerBase<UIManger>.Instance.GDHelper.AddGoldText(this.FindObject("CareerGold").asCom.GetChild("MainGold_t").asTextField);
        this.CloseBtn = FindObject("ShopClose").asButton;
        this.CloseBtn.onClick.Add(() =>
        {
            // Clicks are ignored while the open animation holds BackLock.
            if (this.BackLock) return;

            // Close<VUpgrade> only acts when this dialog is at the top of ShowList.
            UIMangerBase<UIManger>.Instance.Close<VUpgrade>();
        });

        MaxLv = GameParameter.MaxBuffLV;

        // The rows come from children n21, n19 and n20; each Cell constructor already calls
        // Refresh once.
        KnifeDiscount = new Cell(this, FindObject("n21").asCom, Cell.BuffType.Discount);
        EarningsUp = new Cell(this, FindObject("n19").asCom, Cell.BuffType.Earnings);
        OfflineEarningUp = new Cell(this, FindObject("n20").asCom, Cell.BuffType.Offline);
    }

    public override void SetContent()
    {
        base.SetContent();
        // Clears UpgradeShow each time the dialog opens. CheckCanBuy reads this flag with a
        // default of true, so it reports nothing buyable until the flag is set true again.
        DataManger.Instance.SetBool(DataManger.DataKey.UpgradeShow, false);
        if (KnifeDiscount != null) KnifeDiscount.Refresh();
        if (EarningsUp != null) EarningsUp.Refresh();
        if (OfflineEarningUp != null) OfflineEarningUp.Refresh();
    }


    public void Update()
    {
        // Cells are null before InitItems runs, and nothing is updated while the dialog is hidden.
        if (OfflineEarningUp == null && EarningsUp == null && KnifeDiscount == null)
        {
            return;
        }

        if(!this.IsShowing)
        {
            return;
        }

        BigNumber allGold = DataManger.Instance.GetBigNumber(DataManger.DataKey.Gold);
        if (KnifeDiscount != null) KnifeDiscount.RefreshBtn(allGold);
        if (EarningsUp != null)
        {
            // At tutorial step 16 the earnings button is checked against a fixed 1e8 gold instead
            // of the real balance, so its state does not depend on the player's gold.
            if (SingletonObj<TutorialManger>.Instance.Step == 16 && SingletonObj<TutorialManger>.Instance.IsInTeching)
            {
                EarningsUp.RefreshBtn(new BigNumber().SetNumber(1e8));
            }
            else
            {
                EarningsUp.RefreshBtn(allGold);
            }
        } 
        if (OfflineEarningUp != null) OfflineEarningUp.RefreshBtn(allGold);
    }

    public bool CheckCanBuy()
    {
        // Nothing counts as buyable until the tutorial is past step 17.
        if(SingletonObj<TutorialManger>.Instance.Step <= 17)
        {
            return false;
        }

        BigNumber gold = DataManger.Instance.GetBigNumber(DataManger.DataKey.Gold);
        bool upgradeShow = DataManger.Instance.GetBool(DataManger.DataKey.UpgradeShow, true);
        // Any affordable row returns true, but only while UpgradeShow is true or unset.
        if (KnifeDiscount != null && KnifeDiscount.CheckCanBuy(gold) && upgradeShow) return true;
        if (EarningsUp != null && EarningsUp.CheckCanBuy(gold) && upgradeShow) return true;
        if (OfflineEarningUp != null && OfflineEarningUp.CheckCanBuy(gold) && upgradeShow) return true;

        return false;
    }

    public override void Close()
    {
        base.Close();
        // The ad is skipped during tutorials.
        if(!SingletonObj<TutorialManger>.Instance.IsInTeching)
        {
            SingletonObj<GameManger>.Instance.ShowInternalAD();
        }

        UIMangerBase<UIManger>.Instance.UI<VRewardPropup>().CheckNeed();

        // Closing the dialog at tutorial step 17 advances the tutorial.
        if (SingletonObj<TutorialManger>.Instance.Step == 17 && SingletonObj<TutorialManger>.Instance.IsInTeching)
        {
            SingletonObj<TutorialManger>.Instance.Next();
        }
    }

    /// <summary>
    /// One upgrade row bound to a child component. Refresh caches the level, the buff entries and
    /// the price, which RefreshBtn, CheckCanBuy and Buy then reuse.
    /// </summary>
    public class Cell
    {
        public GTextField Title;
        public GTextField Describe;
        public GTextField Additon;
        public GTextField GoldText;
        public GLoader Btn;
        public GLoader Icon;
        public GImage AdditionImage;
        public GComponent Root;
        public GList List;
        private BuffType type;
        /// <summary>
        /// Saved level as read by Refresh; 0 means not bought, and GameParameter.MaxBuffLV means
        /// maxed.
        /// </summary>
        public int BuffLv;

        /// <summary>
        /// Buff data for BuffLv and BuffLv + 1, looked up by type in Refresh.
        /// </summary>
        private ItemInfo Currentbuff;
        private ItemInfo NextBuff;
        private BigNumber price;

        private VUpgrade ui;
        public enum BuffType
        {
            Discount,
            Earnings,
            Offline
        }

        public Cell(VUpgrade ui, GComponent Root, BuffType bType)
        {
            this.Root = Root;
            this.type = bType;
            this.ui = ui;
            Title = Root.GetChild("t1").asTextField;
            Describe = Root.GetChild("t2").asTextField;
            Additon = Root.GetChild("t3").asTextField;
            Btn = Root.GetChild("n9").asLoader;
            Icon = Root.GetChild("n2").asLoader;
            List = Root.GetChild("n8").asList;
            AdditionImage = Root.GetChild("n13").asImage;

            // The icon depends only on the buff type, so it is set once here.
            switch (bType)
            {
                case BuffType.Earnings:
                    Icon.url = "ui://qf7u6hrxvi6lff";
                    break;
                case BuffType.Discount:
                    Icon.url = "ui://qf7u6hrxhrj33n";
                    break;
                case BuffType.Offline:
                    Icon.url = "ui://qf7u6hrxkeijj2";
                    break;
            }

            Refresh();
        }


        public void Refresh()
        {
            // Removes old click handlers first, because every Refresh adds Buy again; without
            // this, one click would run Buy several times.
            if (Btn.component != null) Btn.component.asButton.onClick.Clear();

            switch (type)
            {
                case BuffType.Earnings:
                    BuffLv = DataManger.Instance.GetInt(DataManger.DataKey.EaringsUpBuffLv);
                    Currentbuff = DataHelper.Instance.FindEarningUpBuff(BuffLv);
                    NextBuff = DataHelper.Instance.FindEarningUpBuff(BuffLv + 1);
                    break;
                case BuffType.Discount:
                    BuffLv = DataManger.Instance.GetInt(DataManger.DataKey.KnifeDiscountBuffLv);
                    Currentbuff = DataHelper.Instance.FindKnifeDisBuff(BuffLv);
                    NextBuff = DataHelper.Instance.FindKnifeDisBuff(BuffLv + 1);
                    break;
                case BuffType.Offline:
                    BuffLv = DataManger.Instance.GetInt(DataManger.DataKey.OfflineEaringsUpBuffLv);
                    Currentbuff = DataHelper.Instance.FindOfflineEarningUpBuff(BuffLv);
                    NextBuff = DataHelper.Instance.FindOfflineEarningUpBuff(BuffLv + 1);
                    break;
            }

            switch (type)
            {
                case BuffType.Earnings:
                    Title.text = BuffLv == 0 ? "EARNINGS" : "EARNINGS LV." + BuffLv;
                    // ToString("##%") multiplies by 100, so 0.25 shows as 25%; a null Currentbuff
                    // shows 0%.
                    Describe.text = "Earnings Increase " + (Currentbuff == null ? "0%" : Currentbuff.item_price_grow.ToString("##%"));
                    break;
                case BuffType.Discount:
                    Title.text = BuffLv == 0 ? "DISCOUNT" : "DISCOUNT LV." + BuffLv;
                    Describe.text = "Knives Discount " + (Currentbuff == null ? "0%" : Currentbuff.item_price_grow.ToString("##%"));
                    break;
                case BuffType.Offline:
                    Title.text = BuffLv == 0 ? "OFFLINE" : "OFFLINE LV." + BuffLv;
                    Describe.text = "Offline Earnings " + (Currentbuff == null ? "0%" : Currentbuff.item_price_grow.ToString("##%"));
                    break;
            }


            // Below max level the button shows the next level's price and buys it. At max level
            // the loader switches to a different resource, and no price or handler is set;
            // RefreshBtn and CheckCanBuy return early for maxed rows.
            if (BuffLv < GameParameter.MaxBuffLV)
            {
                price = new BigNumber();
                price.SetNumber(NextBuff.item_price, NextBuff.price_unit);
                Btn.url = "ui://qf7u6hrxhrj342";
                // Looked up after the url is set, so the text belongs to the button the loader now
                // shows.
                GoldText = Btn.component.GetChild("15off_t").asTextField;
                GoldText.text = price.To3LengthString(); ;
                Btn.component.asButton.onClick.Add(this.Buy);

                AdditionImage.visible = true;
                Additon.visible = true;
                if (BuffLv == 0)
                {
                    // At level 0 the label shows the full next value. At higher levels it shows
                    // the gain between levels, e.g. grows of 0.10 and 0.15 give +5%.
                    Additon.text = "+" + Convert.ToInt32(100 * NextBuff.item_price_grow) + "%";
                }
                else
                {
                    Additon.text = "+" + Convert.ToInt32(100 * (NextBuff.item_price_grow - Currentbuff.item_price_grow)) + "%";
                }
            }
            else
            {
                Btn.url = "ui://qf7u6hrxj2huc4";
                AdditionImage.visible = false;
                Additon.visible = false;
            }

            // Rebuilds the level bar: BuffLv items from one resource, then the rest up to
            // MaxBuffLV from another. For example, level 2 of 5 gives 2 of the first and 3 of the
            // second.
            List.RemoveChildrenToPool();

            int j = 0;
            for (j = 0; j < BuffLv; j++)
            {
                List.AddItemFromPool("ui://qf7u6hrxj2huc2");
            }
            for (; j < GameParameter.MaxBuffLV; j++)
            {
                List.AddItemFromPool("ui://qf7u6hrxj2huc3");
            }
        }

        public void RefreshBtn(BigNumber allGold)
        {
            // Maxed rows keep the button that Refresh set.
            if (BuffLv >= GameParameter.MaxBuffLV) return;

            // The button is clickable only when gold IsBiggerThan the price; otherwise it is
            // dimmed to 0.7 alpha and ignores touches.
            if (allGold.IsBiggerThan(price))
            {
                Btn.alpha = 1;
                Btn.touchable = true;
            }
            else
            {
                Btn.alpha = 0.7f;
                Btn.touchable = false;
            }
        }

        public bool CheckCanBuy(BigNumber allGold)
        {
            // Same rule as RefreshBtn: not maxed, and gold IsBiggerThan the cached price.
            return BuffLv < GameParameter.MaxBuffLV && allGold.IsBiggerThan(price);
        }

        public void Buy()
        {
            if (ui.BackLock) return;

            // Tutorial step 16 grants earnings level 1 without spending gold, refreshes the rows,
            // shows the reward and advances the tutorial.
            if(type == BuffType.Earnings && SingletonObj<TutorialManger>.Instance.Step == 16 && SingletonObj<TutorialManger>.Instance.IsInTeching)
            {
                DataManger.Instance.SetInt(DataManger.DataKey.EaringsUpBuffLv, 1);

                ui.SetContent();
                
                BuffManger.Instance.RefreshBuff();

                // Currentbuff is read after SetContent has refreshed this row, so it holds the
                // entry for the level just reached.
                UIMangerBase<UIManger>.Instance.UI<VRewardPropup>().SetUpgradeReward(VRewardPropup.RewardType.Up_Earnings, Currentbuff.item_price_grow);

                SingletonObj<TutorialManger>.Instance.Next();

                SingletonObj<SoundManager>.Instance.PlayingSound("buy");

                SingletonYx<FlurryLogger>.Instance.ItemUpgrade(type.ToString() + 0 + "_1", type.ToString());
                return;
            }

            if (NextBuff != null)
            {
                // The price is rebuilt from NextBuff rather than taken from the cached field, and
                // nothing changes unless Main.CostGold returns true.
                BigNumber price = new BigNumber();
                price.SetNumber(NextBuff.item_price, NextBuff.price_unit);
                if (UIMangerBase<UIManger>.Instance.UI<Main>().CostGold(price, Main.SenderType.Shop))
                {
                    switch (type)
                    {
                        case BuffType.Earnings:
                            DataManger.Instance.SetInt(DataManger.DataKey.EaringsUpBuffLv, BuffLv + 1);
                            break;
                        case BuffType.Discount:
                            DataManger.Instance.SetInt(DataManger.DataKey.KnifeDiscountBuffLv, BuffLv + 1);
                            break;
                        case BuffType.Offline:
                            DataManger.Instance.SetInt(DataManger.DataKey.OfflineEaringsUpBuffLv, BuffLv + 1);
                            break;
                    }

                    // BuffLv still holds the old level here, so the log key reads as type, old
                    // level, underscore, new level, e.g. Earnings3_4.
                    SingletonYx<FlurryLogger>.Instance.ItemUpgrade(type.ToString() + BuffLv + "_" +  (BuffLv + 1) , type.ToString() );
                    
                    // SetContent re-reads the saved levels, so every row updates, including this
                    // one.
                    ui.SetContent();
                    
                    BuffManger.Instance.RefreshBuff();

                    switch (type)
                    {
                        case BuffType.Earnings:
                            UIMangerBase<UIManger>.Instance.UI<VRewardPropup>().SetUpgradeReward(VRewardPropup.RewardType.Up_Earnings, Currentbuff.item_price_grow);
                            break;
                        case BuffType.Discount:
                            UIMangerBase<UIManger>.Instance.UI<VRewardPropup>().SetUpgradeReward(VRewardPropup.RewardType.Up_Discount, Currentbuff.item_price_grow);
                            break;
                        case BuffType.Offline:
                            UIMangerBase<UIManger>.Instance.UI<VRewardPropup>().SetUpgradeReward(VRewardPropup.RewardType.Up_Offline, Currentbuff.item_price_grow);
                            break;
                    }
                }
            }
        }
    }
}
