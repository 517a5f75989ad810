/*
 * Shows the level-up dialog. SetContent builds up to three reward rows from the new level's
 * PlayerExp row and shows the previous level number. When the show animation ends, the experience
 * bar fills once, then refills to the share of experience already held, and the label transition
 * swaps in the new level through its hook. Claim goes back while BackLock allows it. Close pays
 * out diamond rewards with a flying diamond effect and stops the gold rain. CloseActionEnd changes
 * the square if CheckNeedChangeSquare found a new background name.
 */
using UnityEngine;
using System.Collections;
using FairyGUI;
using System.Collections.Generic;
using jalriNor;
using jalriNor.Excel;

public class VLevelUp : Dialog {
    public GButton CloseBtn;
    public GButton ClaimBtn;


    public GComponent LevelTextPanel;

    public GTextField LevelText;

    public GList List;

    private List<NewItem> newItems;

    public GImage LevelBar;

    private Transition lvAction;

    public override void InitItems() {
        base.InitItems();
        Layer = 1;

        LevelTextPanel = FindObject("n46").asCom;
        // LevelText sits inside the transition panel, so the transition's hook can rewrite it
        // mid-animation.
        LevelText = LevelTextPanel.GetChild("grade_n").asTextField;

        ClaimBtn = FindObject("LevelUp_Claim").asButton;
        // Claim is ignored while BackLock is set; ShowActionEnd sets it before the bar animation
        // starts.
        ClaimBtn.onClick.Add(() => {
            if (BackLock) {
                return;
            }
            UIManger.Instance.GoBack();
        });

        List = FindObject("n36").asList;
        LevelBar = (FindObject("n44").asCom).GetChild("n9").asImage;

        lvAction = LevelTextPanel.GetTransition("t0");
        // The b1 hook of transition t0 is the point at which the label changes to the stored
        // level.
        lvAction.SetHook("b1", changeLv);
    }

    /// <summary>
    /// 经验条动画
    /// </summary>
    private IEnumerator expAction() {
        float start = 0;
        float end = 1;
        float t = 0;

        // The first pass eases the bar from empty to full over about one second.
        while (t <= 1) {
            t += Time.deltaTime;

            LevelBar.fillAmount = BezierCurve.easeOutQuad(start, end, t / 1f);

            yield return null;
        }

        t = 0;
        start = 0;
        int lv = DataManger.Instance.GetInt(DataManger.DataKey.Level, 1);
        PlayerExp info = DataHelper.Instance.FindExpData(lv);
        int exp = DataManger.Instance.GetInt(DataManger.DataKey.Exp, 0);
        // The bar then eases from empty to the share of experience held over 0.2 seconds: 30 of
        // 120 gives 0.25.
        LevelBar.fillAmount = exp * 1f / info.level_exp;
        end = exp * 1f / info.level_exp;
        while (t <= 0.2f) {
            t += Time.deltaTime;

            LevelBar.fillAmount = BezierCurve.easeOutQuad(start, end, t / 0.2f);

            yield return null;
        }
        // The level transition starts only after both passes, so the new number appears last.
        lvAction.Play();
    }

    private void changeLv() {
        int lv = DataManger.Instance.GetInt(DataManger.DataKey.Level, 1);
        LevelText.text = "" + lv;
    }
    public override void ShowActionEnd() {
        BackLock = true;
        base.ShowActionEnd();

        StartCoroutine(expAction());
        // The label shows the stored level minus one until the b1 hook runs.
        int lv = DataManger.Instance.GetInt(DataManger.DataKey.Level, 1) - 1;
        LevelText.text = "" + lv;

        GoldRain.Instance.PlayLevelUp();
    }

    public override void Close() {
        base.Close();
        // Rewards are paid out when the dialog closes, not when Claim is pressed.
        GetReward();
        GoldRain.Instance.StopLevelUp();

    }

    public override void CloseActionEnd() {
        base.CloseActionEnd();
        // The square changes only after the close animation, and the flag is then cleared for the
        // next level-up.
        if (isNeedSquareDiaappear) {
            SingletonObj<SquareManger>.Instance.ChangeSquare();
        }
        isNeedSquareDiaappear = false;
    }
    public bool isNeedSquareDiaappear;


    public void CheckNeedChangeSquare() {
        int lv = DataManger.Instance.GetInt(DataManger.DataKey.Level, 1);

        // Level 1 has no earlier level to compare with.
        if (lv <= 1) {
            return;
        }

        // Bg_Names is indexed from 0, so lv - 1 is this level and lv - 2 the one before. Level 5,
        // for example, compares entries 4 and 3.
        if (Main.Bg_Names[lv - 1] != Main.Bg_Names[lv - 2]) {
            isNeedSquareDiaappear = true;
        }
    }

    public void GetReward() {
        for (int i = 0; i < newItems.Count; i++) {
            // Only Diamond_01 rows pay out here. Each adds its Count to Main and flies diamonds
            // from the dialog's centre.
            if (newItems[i].RewardType == "Diamond_01") {
                UIManger.Instance.UI<Main>().AddDiamond(newItems[i].Count, Main.SenderType.LevelUp);
                Vector3 end = Self.LocalToGlobal(new Vector2(Self.width / 2f, Self.height / 2f));
                UIManger.Instance.PlayDiamondAction(end, VGoldAction.ActionSize.little);
            }
        }
    }
    public override void SetContent() {
        base.SetContent();

        SingletonObj<GrassManger>.Instance.UseCurrentMaxLv = true;

        SoundManager.Instance.PlayingSound("levelup");
        // Any drag in progress is cancelled when the dialog opens.
        if (DragDropManager.inst.dragging) {
            DragDropManager.inst.Cancel();
        }

        newItems = new List<NewItem>();
        int lv = DataManger.Instance.GetInt(DataManger.DataKey.Level, 1);
        LevelText.text = "" + (lv - 1);
        // The first row's resource URL is read before all rows go back to the pool, so the list
        // must hold at least one row.
        string ListItemUrl = List.GetChildAt(0).resourceURL;
        List.RemoveChildrenToPool(0, List.numChildren - 1);

        PlayerExp info = DataHelper.Instance.FindExpData(lv);

        if (info != null) {
            // A reward column holding "0.0" is an empty slot and gets no row.
            if (info.levelup_reward1 != "0.0") {
                GComponent c = List.AddItemFromPool(ListItemUrl).asCom;
                NewItem it = new NewItem(c, info.reward_count1, info.levelup_reward1);
                newItems.Add(it);
            }

            if (info.levelup_reward2 != "0.0") {
                GComponent c = List.AddItemFromPool(ListItemUrl).asCom;
                NewItem it = new NewItem(c, info.reward_count2, info.levelup_reward2);
                newItems.Add(it);
            }

            if (info.levelup_reward3 != "0.0") {
                GComponent c = List.AddItemFromPool(ListItemUrl).asCom;
                NewItem it = new NewItem(c, info.reward_count3, info.levelup_reward3);
                newItems.Add(it);
            }
        }

        // The bar is emptied and the level transition stopped, so every showing starts from the
        // same state.
        LevelBar.fillAmount = 0;

        UIManger.Instance.UI<Main>().RefreshMergeList();

        lvAction.Stop();
    }


    public class NewItem {

        public GTextField Name;
        public GLoader Icon;
        public int Count;
        public string RewardType;

        public NewItem(GComponent com, int count, string rewardType) {
            Name = com.GetChild("n4").asTextField;
            Icon = com.GetChild("n1").asLoader;
            Count = count;
            RewardType = rewardType;
            // Known reward types get fixed label text and icons, and the labels do not use Count.
            // Unknown types keep the pooled row's previous text and icon.
            switch (rewardType) {
                case "Knife_Slot":
                    Name.text = "Knife Slot +1";
                    Icon.url = "ui://qf7u6hrxovei6r";
                    break;

                case "New_Plant":
                    Name.text = "New Plant +1";
                    Icon.url = "ui://qf7u6hrxovei6u";
                    break;

                case "Diamond_01":

                    Name.text = "Diamond x5";
                    Icon.url = "ui://qf7u6hrxovei6w";
                    break;

                case "Max_Knife":
                    Name.text = "Max Knife +1";
                    Icon.url = "ui://qf7u6hrxovei6v";
                    break;

                case "Max_Square":
                    Name.text = "Max Square +1";
                    Icon.url = "ui://qf7u6hrxovei6s";
                    break;
            }
        }
    }
}
