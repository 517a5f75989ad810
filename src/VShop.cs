/*
 * Runs the shop dialog: it lists one cell per shuriken level, sells levels for gold, diamonds or a
 * watched video ad, and shows a rotating 3D preview of a chosen level. InitItems builds each Cell
 * once from the knife table and orders them in the list. SetContent and SecondUpdateByShowing then
 * re-run Refresh and RefreshGoldBtn so each cell's button matches the current quick-buy level,
 * highest owned level and gold. Each Cell's click handlers depend on the button kind its last
 * Refresh chose. Purchases go through the Main UI, which places the new shuriken into an empty
 * merge slot.
 */
using System.Collections.Generic;
using FairyGUI;
using LitJson;
using jalriNor.Cs;
using jalriNor.Excel;
using UnityEngine;

public class VShop : Dialog
{
    public GButton CloseBtn;
    /// <summary>
    /// Cells are stored in the order of AllKnives, which is not their display order in List; see
    /// the two addChild loops.
    /// </summary>
    public List<Cell> KnifeCells = new List<Cell>();
    public GList List;
    /// <summary>
    /// Number of shop cells. AllKnives must hold at least this many entries, or the loop in
    /// InitItems indexes past its end.
    /// </summary>
    public int MaxLv;
    /// <summary>
    /// Levels up to this one are sold for gold, and the two levels above it are sold for diamonds.
    /// It comes from can_buy_level of the player's highest shuriken.
    /// </summary>
    public int QuickBuyLv;
    /// <summary>
    /// Highest level the player has reached, stored under MaxShurikenLevel with default 1. Cells
    /// above it hide the preview tip.
    /// </summary>
    public int MaxShurikenLv;
    public List<ItemInfo> AllKnives;

    public GGroup ModelShowGroup;
    public GGraph ModelShowImage;
    public RenderImage RenderMode;

    /// <summary>
    /// Level whose model is loaded in RenderMode. -1 means none is loaded, so the first ShowModel
    /// always loads one.
    /// </summary>
    private int currentModel = -1;

    public override void InitItems()
    {
        base.InitItems();
        UIMangerBase<UIManger>.Instance.GDHelper.AddDiamondText(FindObject("CareerPay").asCom.GetChild("Pay_n").asTextField, true);
        UIMangerBase<UIManger>.Instance.GDHelper.AddGoldText(FindObject("CareerGold").asCom.GetChild("MainGold_t").asTextField);
        CloseBtn = FindObject("ShopClose").asButton;
        CloseBtn.onClick.Add(() =>
        {
            if (BackLock)
                return;

            UIMangerBase<UIManger>.Instance.Close<VShop>(true);
        });
        MaxLv = GameParameter.MaxShurikenLV;
        List = FindObject("Shop_List").asList;
        List.RemoveChildrenToPool();
        AllKnives = DataHelper.Instance.FindAllKnives();
        // Each cell takes a pooled item. The items are detached just below and re-added in display
        // order through addChild, while the Cell objects keep their Root references.
        for (var i = 0; i < MaxLv; i++)
        {
            var cell = List.AddItemFromPool("ui://qf7u6hrxlklt9r").asCom;

            var knifeCell = new Cell(this, cell, AllKnives[i]);
            KnifeCells.Add(knifeCell);
        }

        List.RemoveChildren();
        List.scrollItemToViewOnClick = false;
        List.RemoveChildren();
        // QuickBuyLv must be known before addChild, because addChild runs Refresh on every cell.
        var maxShurikenLevel = DataManger.Instance.GetInt(DataManger.DataKey.MaxShurikenLevel, 1, 0);
        var info = DataHelper.Instance.FindShuriken(maxShurikenLevel);
        QuickBuyLv = info.can_buy_level;

        // Cells for odd levels are appended first, then cells for even levels. With MaxLv = 6 the
        // child order is 1,3,5,2,4,6.
        for (var i = 1; i <= MaxLv; i = i + 2)
        {
            addChild(KnifeCells[i - 1]);
        }

        for (var i = 2; i <= MaxLv; i = i + 2)
        {
            addChild(KnifeCells[i - 1]);
        }

        // The ceiling of half of MaxLv equals the count of odd levels. For MaxLv = 7 it is 4.
        List.lineCount = Mathf.CeilToInt(MaxLv/2.0f);

        ModelShowGroup = FindObject("n25").asGroup;
        ModelShowGroup.visible = false;
        ModelShowImage = FindObject("n24").asGraph;

        var btn = FindObject("n23").asGraph;
        btn.onClick.Add(() =>
        {
            HIdeModel();
        });

        // The pivot is reset to the corner before the RenderImage wraps the graph. ShowModel later
        // moves it to the centre.
        ModelShowImage.SetPivot(0, 0);
        RenderMode = new RenderImage(ModelShowImage);
    }

    /// <summary>
    /// The prefab is reloaded only when lv differs from the loaded level, so reopening the same
    /// level keeps the model and its rotation. The group is made visible either way.
    /// </summary>
    public void ShowModel(int lv)
    {
        if (lv != currentModel)
        {
            ModelShowImage.SetScale(0.666f, 0.666f);
            // Passing true makes the centre pivot an anchor, so the 0.666 scale shrinks the graph
            // around its middle.
            ModelShowImage.SetPivot(0.5f, 0.5f, true);

            RenderMode.UnloadModel();
            RenderMode.LoadModel("Prefab/Shuriken/Shuriken_"+lv);
            RenderMode.modelRoot.localPosition=new Vector3(0,0,15);
            RenderMode.modelRoot.localScale = new Vector3(0.6f, 0.6f, 0.6f);
            RenderMode.modelRoot.localRotation = Quaternion.Euler(22, 134, -72);
            // A child named tuowei is hidden only if the prefab has one.
            var tuowei = RenderMode._model.FindChild("tuowei");
            if (tuowei != null)
                tuowei.gameObject.SetActive(false);
            RenderMode._image.graphics.material.SetFloat("_BlendSrcFactor", 1f);
            // currentModel is recorded here, so a repeat call for the same lv skips this whole
            // block.
            currentModel = lv;
            RenderMode.StartRotate(-120);
        }

        ModelShowGroup.visible = true;
    }

    public void HIdeModel()
    {
        ModelShowGroup.visible = false;
    }

    /// <summary>
    /// Runs on each show: it re-reads the highest level and QuickBuyLv, scrolls the list, then
    /// refreshes every cell.
    /// </summary>
    public override void SetContent()
    {
        base.SetContent();
        SingletonObj<SoundManager>.Instance.PlayingSound("popup");
        MaxShurikenLv = DataManger.Instance.GetInt(DataManger.DataKey.MaxShurikenLevel, 1, 0);
        var info = DataHelper.Instance.FindShuriken(MaxShurikenLv);
        QuickBuyLv = info.can_buy_level;
        // The list first scrolls to the top, then to the free-ad level or to QuickBuyLv. The
        // target child index is the level halved with integer division, so level 7 gives index 3.
        List.ScrollToView(0, false);
        if (GameClock.Instance.IsFreeKnife)        
            List.ScrollToView(GameClock.Instance.FreeKnifeLv/2, false);                
        else
            List.ScrollToView(QuickBuyLv/2, false);

        for (var i = 0; i < KnifeCells.Count; i++)
        {
            KnifeCells[i].Refresh(QuickBuyLv, MaxShurikenLv);
        }
    }

    public override void Close()
    {
        base.Close();
        GameManger.Instance.ShowInternalAD();
        HIdeModel();
    }

    public override void CloseActionEnd()
    {
        base.CloseActionEnd();
    }

    /// <summary>
    /// Returns the 1-based position in AllKnives of the first entry whose can_buy_level + 2 reaches
    /// lv, or 0 if none does. For example, if entry 3 is the first with can_buy_level 2, then lv 4
    /// returns 3. PressLock shows this value as the level required to unlock.
    /// </summary>
    public int FindUnlockLv(int lv)
    {
        for (var i = 0; i < AllKnives.Count; i++)
        {
            var info = AllKnives[i];
            if (lv <= info.can_buy_level + 2)
            {
                return i + 1;
            }
        }

        return 0;
    }

    /// <summary>
    /// True only while a free knife is on offer and a video ad is ready. Refresh uses the same test
    /// plus a level match.
    /// </summary>
    public bool CheckFreeKnife()
    {
        return GameClock.Instance.IsFreeKnife && DoodlePlatform.IsVideoAdsReady();
    }

    public void RefreshCells()
    {
        for (var i = 0; i < KnifeCells.Count; i++)
        {
            KnifeCells[i].Refresh(QuickBuyLv, MaxShurikenLv);
        }
    }

    public override void SecondUpdateByShowing()
    {
        base.SecondUpdateByShowing();
        RefreshGoldBtns();
    }

    public void RefreshGoldBtns()
    {
        // Gold is read once and passed to every cell, instead of each cell reading it.
        var allGold = DataManger.Instance.GetBigNumber(DataManger.DataKey.Gold);
        for (var i = 0; i < KnifeCells.Count; i++)
        {
            KnifeCells[i].RefreshGoldBtn(allGold);
        }
    }

    /// <summary>
    /// sortingOrder becomes the child count after adding, so later cells get higher values. The
    /// immediate Refresh gives the cell a button before SetContent ever runs.
    /// </summary>
    private void addChild(Cell cell)
    {
        List.AddChild(cell.Root);
        cell.Root.sortingOrder = List.numChildren;
        cell.Refresh(QuickBuyLv, MaxShurikenLv);
    }

    /// <summary>
    /// One shop entry bound to a list item. Its id is the knife level, and Refresh uses it to
    /// choose the button.
    /// </summary>
    public class Cell
    {
        /// <summary>
        /// Records the button Refresh installed last. RefreshGoldBtn does nothing unless this is
        /// Gold.
        /// </summary>
        private enum BtnType
        {
            Ad,
            Gold,
            Diamond,
            Lock,

        }

        public GTextField SecondGoldText;
        public GTextField GoldText;
        public GTextField ScaleText;
        public GComponent Sale;
        private ItemInfo Info;
        public GLoader Btn;
        public GLoader Icon;
        public GTextField DiamondCountText;
        public GComponent DiamondUpRoot;
        public Transition DiamondUpAction;
        public GComponent Root;
        private BigNumber SecondEarning;
        /// <summary>
        /// Set in the Diamond branch of Refresh and charged by BuyWitchDiamond.
        /// </summary>
        private int diamondPrice;
        private VShop ui;
        private BigNumber price = new BigNumber();
        private int id;
        private GButton tip;
        private int unlockLv;
        private BtnType type;
        /// <summary>
        /// Slot reserved by WatchAd while the video plays. VideoClose or VideoSkip releases it.
        /// </summary>
        private Slot LockSlot;

        public Cell(VShop ui, GComponent Root, ItemInfo info)
        {
            this.Root = Root;
            Info = info;
            this.ui = ui;
            id = info.item_level;
            // times is how many of this level were bought before, and the price is base ×
            // grow^times. With base 100, grow 1.1 and times 2 the price is 121. No discount is
            // applied here; RefreshGoldBtn adds it.
            var times = DataManger.Instance.GetInt(DataManger.DataKey.BuyShuriken, 0, Info.item_level);

            price.SetNumber(Info.item_price, Info.price_unit);
            price = BigNumber.Times(price, Mathf.Pow(Info.item_price_grow, times));

            SecondEarning = new BigNumber();
            SecondEarning.SetNumber(Info.item_dmg, Info.dmg_unit);

            SecondGoldText = Root.GetChild("t1").asTextField;
            SecondGoldText.text = SecondEarning + "/sec";

            Btn = Root.GetChild("n9").asLoader;
            Icon = Root.GetChild("n7").asLoader;
            Sale = Root.GetChild("n12").asCom;
            Sale.visible = false;

            ScaleText = Sale.GetChild("T1").asTextField;

            DiamondUpAction = Root.GetTransition("t0");
            DiamondUpAction.invalidateBatchingEveryFrame = true;

            DiamondUpRoot = Root.GetChild("n16").asCom;
            DiamondCountText = DiamondUpRoot.GetChild("15off_t").asTextField;
            DiamondUpRoot.visible = false;

            tip = Root.GetChild("n17").asButton;
            // The tip opens the 3D preview of this level. Refresh hides it for levels above the
            // highest owned.
            tip.onClick.Add(() =>
            {
                ui.ShowModel(id);
            });
        }

        /// <summary>
        /// lv is the quick-buy level and maxLv is the highest owned. The branch order sets
        /// priority: a free ad offer first, then gold for id &lt;= lv, diamonds for the next two
        /// levels, and locked otherwise. With lv 5, ids 1-5 are gold, ids 6-7 are diamond, and 8
        /// and above are locked.
        /// </summary>
        public void Refresh(int lv, int maxLv)
        {
            if (DiamondUpAction != null)
            {
                DiamondUpAction.Stop();
            }

            if(id>maxLv)
                tip.visible=false;   
            else
                tip.visible=true;
            // A GLoader keeps its component when the url is unchanged. Without this clear, every
            // Refresh would add another handler to the same button.
            if (Btn.component != null)
            {
                Btn.component.asButton.onClick.Clear();//更新前复位
            }

            // The ad offer applies only to the level named by GameClock and only while a video is
            // ready. Otherwise the level falls through to its normal branch.
            if (GameClock.Instance.IsFreeKnife && GameClock.Instance.FreeKnifeLv == id &&
                DoodlePlatform.IsVideoAdsReady())
            {
                Btn.url = "ui://qf7u6hrxlklt9u";
                Btn.component.asButton.onClick.Add(WatchAd);
                Icon.url = "ui://plane/darts_" + id;
                type = BtnType.Ad;
                Btn.alpha = 1;
                Btn.touchable = true;
            }
            else if (id <= lv)
            {
                type = BtnType.Gold;
                Btn.url = "ui://qf7u6hrxhrj342";
                Btn.component.asButton.onClick.Add(BuyWitchGold);
                GoldText = Btn.component.GetChild("15off_t").asTextField;
                GoldText.text = price + "";

                Icon.url = "ui://plane/darts_" + id;

                // KnifeDiscount is a price multiplier, and the badge shows the percent off. A
                // multiplier of 0.8 shows 20.
                var discount = (1-BuffManger.Instance.KnifeDiscount)*100;

                if (discount > 0)
                {
                    Sale.visible = true;
                    ScaleText.text = discount < 10 ? discount.ToString("#0") : discount.ToString("#00");
                }
                else
                {
                    Sale.visible = false;
                }

                // type is already Gold here, which RefreshGoldBtn requires. It also rewrites
                // GoldText with the discounted price.
                RefreshGoldBtn();

            }
            else if (id > lv && id <= lv + 2)
            {
                type = BtnType.Diamond;
                Icon.url = "ui://plane/darts_" + id;
                Btn.url = "ui://qf7u6hrxlklt9s";
                diamondPrice = Info.item_diamond_price;
                Btn.component.GetChild("15off_t").asTextField.text = diamondPrice + "";
                DiamondCountText.text = "-" + diamondPrice;
                Btn.component.asButton.onClick.Add(BuyWitchDiamond);

            }
            else
            {
                type = BtnType.Lock;

                // Locked levels at or below the highest owned show their own icon. Higher ones
                // load a wrapper icon whose n0 loader gets the level art.
                if (id <= maxLv)
                {
                    unlockLv = ui.FindUnlockLv(id);
                    Btn.url = "ui://qf7u6hrxhrj344";
                    Btn.component.GetChild("ShopList_title").asTextField.text = unlockLv + "";
                    Icon.url = "ui://plane/darts_" + id;
                    Btn.component.asButton.onClick.Add(PressLock);
                }
                else
                {
                    unlockLv = ui.FindUnlockLv(id);
                    Btn.url = "ui://qf7u6hrxhrj344";
                    Btn.component.GetChild("ShopList_title").asTextField.text = unlockLv + "";
                    Icon.url = "ui://qf7u6hrxhjmn9z";

                    Icon.component.GetChild("n0").asLoader.url = "ui://plane/darts_" + id;

                    Btn.component.asButton.onClick.Add(PressLock);
                }
            }
        }

        /// <summary>
        /// Recomputes the price from the purchase count each time, then multiplies it by the
        /// discount when that is below 1. When allGold is null, the method reads gold itself.
        /// </summary>
        public void RefreshGoldBtn(BigNumber allGold = null)
        {
            if (type != BtnType.Gold)
                return;
            if (allGold == null)
                allGold = DataManger.Instance.GetBigNumber(DataManger.DataKey.Gold);

            var times = DataManger.Instance.GetInt(DataManger.DataKey.BuyShuriken, 0, Info.item_level);
            
            price.SetNumber(Info.item_price, Info.price_unit);
            price = BigNumber.Times(price, Mathf.Pow(Info.item_price_grow, times));

            if (BuffManger.Instance.KnifeDiscount < 1)
                price = BigNumber.Times(price, BuffManger.Instance.KnifeDiscount);
            
            GoldText.text = price + "";

            // An unaffordable button is dimmed and made untouchable, so BuyWitchGold cannot fire
            // from it.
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


        public void BuyWitchGold()
        {
            if (ui.BackLock)
                return;
            var main = UIMangerBase<UIManger>.Instance.UI<Main>();

            // Main performs the purchase and reports success. Only then are all gold buttons
            // refreshed and the buy logged.
            if (main.BuyShurikenWithGold(Info))
            {
                ui.RefreshGoldBtns();
                FlurryLogger.Instance.Knife(Info.item_id + "_coin", "coin");
            }
        }

        public void PressLock()
        {
            if (ui.BackLock)
                return;

            UIMangerBase<UIManger>.Instance.ShowToast("Require Knife Level " + unlockLv + "\nTo Unlock!");
        }

        /// <summary>
        /// An empty slot is reserved before the video, so the reward has somewhere to go. The lock
        /// is released if ShowAD returns false, in VideoSkip, or in VideoClose. In the Windows
        /// editor the reward is granted at once.
        /// </summary>
        public void WatchAd()
        {
            if (ui.BackLock || !GameManger.Instance.CanShowAD)
                return;

            var main = UIMangerBase<UIManger>.Instance.UI<Main>();
            
            LockSlot = main.MergeHelper.FindEmpty();

            if (LockSlot == null)
            {
                UIMangerBase<UIManger>.Instance.ShowToast("No Empty Knife Slot!");
                return;
            }

            LockSlot.SlotLock = true;

            if (Application.platform == RuntimePlatform.WindowsEditor)
            {
                VideoClose("");
            }
            else
            {
                if(!GameManger.Instance.ShowAD(VideoClose,VideoSkip))
                    LockSlot.SlotLock = false;
            }
        }

        /// <summary>
        /// Depends on LockSlot having been set by WatchAd. It places this level in that slot,
        /// unlocks the slot, resets the free-knife offer, and refreshes this cell with the dialog's
        /// stored levels.
        /// </summary>
        public void VideoClose(string type)
        {
            var main = UIMangerBase<UIManger>.Instance.UI<Main>();
            
            var shuriken = new ShurikenData();
            shuriken.level = Info.item_level;
            shuriken.Location = LockSlot.index;
            shuriken.isInSquare = false;
            main.AddShuriken(shuriken, Main.AddKnifeType.AdFree);
            LockSlot.BuyShuriken(shuriken);
            LockSlot.SlotLock = false;
            GameClock.Instance.InitFreeKnife();
            Refresh(ui.QuickBuyLv, ui.MaxShurikenLv);
            FlurryLogger.Instance.Ad_Video("Buyknife");
            FlurryLogger.Instance.Ad_Video("Total");
            FlurryLogger.Instance.Knife(Info.item_id + "_ad", "ad");
        }

        public void VideoSkip(string type)
        {
            if (LockSlot != null)
                LockSlot.SlotLock = false;
        }


        /// <summary>
        /// The empty-slot check comes before CostDiamond, so diamonds are not charged when there is
        /// nowhere to place the knife.
        /// </summary>
        public void BuyWitchDiamond()
        {
            if (ui.BackLock)
                return;

            var main = UIMangerBase<UIManger>.Instance.UI<Main>();
            var slot = main.MergeHelper.FindEmpty();

            if (slot == null)
            {
                UIMangerBase<UIManger>.Instance.ShowToast("No Empty Knife Slot!");
                return;
            }

            if (main.CostDiamond(diamondPrice, Main.SenderType.Shop))
            {
                DiamondUpRoot.visible = true;
                // Stop before Play restarts the spent-diamond animation from the beginning on
                // every purchase.
                DiamondUpAction.Stop();
                DiamondUpAction.Play();
                var shuriken = new ShurikenData();
                shuriken.level = Info.item_level;
                shuriken.Location = slot.index;
                shuriken.isInSquare = false;
                main.AddShuriken(shuriken, Main.AddKnifeType.Buy);
                slot.BuyShuriken(shuriken);
                FlurryLogger.Instance.Knife(Info.item_id + "_diamond", "diamond");
            }
        }
    }
}
