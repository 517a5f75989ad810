/*
 * Drives the numbered tutorial. Step is saved through DataManger and is 0 until DataRefresh loads
 * it. Each begin stops running coroutines, recomputes the flags, sets main-screen buttons by step
 * and, below MaxStep, starts one coroutine. That coroutine prepares the step (free shurikens, a
 * gift box, touch locks, tasks), waits the tip's wait time, opens the page the step needs and
 * shows the tip as a toast; steps 1 and 9 then advance on their own. Next increments and saves
 * Step and begins again.
 */
using System.Collections;
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;
using jalriNor.Excel;

/// <summary>
/// 新手引导
/// 1-7 强制引导（主界面只有目标可点）：1 开场提示，2 刀放上场，3 开箱，4 箱里的刀放上场，5 快速购买，6 收回刀，7 合并2号格的刀；
/// 8 关闭解锁界面，9 提示，10 合成3级（第4小步教加速），11 免费加速，12 合成5级（之后开任务），13 免费气球，14 评分，
/// 15 合成8级（之后开转盘），16 免费升级，17 关闭升级界面（之后开升级）
/// </summary>
public class TutorialManger : SingletonObj<TutorialManger>
{
    public enum TutorialSteps
    {
        Merge2 = 2,
        Basketball2 = 3,
        Merge3 = 4,
        Merge1 = 7,
    }

    /// <summary>
    /// Steps 1 to 17 run a coroutine; at 18 begin only sets button states.
    /// </summary>
    public static int MaxStep = 18;

    public int Step;
    public int InternalStep;
    public bool IsInForceTech;
    public bool IsInTeching;
    private List<GObject> locked = new List<GObject>();

    public void Init()
    {
        StopAllCoroutines();
        // Resets only the sub-step and coroutines; Step stays as loaded.
        InternalStep = 0;
    }

    public void DataRefresh()
    {
        Step = DataManger.Instance.GetInt(DataManger.DataKey.TutorialStep, 1);
        refreshState();
    }

    /// <summary>
    /// 加载结束，开始（或继续）当前步骤
    /// </summary>
    public void StartTutorial()
    {
        begin();
    }

    public void Next()
    {
        Step++;
        InternalStep = 0;
        DataManger.Instance.SetInt(DataManger.DataKey.TutorialStep, Step);
        begin();
    }

    public void ShowTutorialTotastUI(string id)
    {
        UIManger.Instance.ShowToast(DataHelper.Instance.FindTips(id).tips_msg);
    }

    public void TotastClose()
    {
        UIManger.Instance.GetComponent<VToast>().Close();
    }

    private void refreshState()
    {
        IsInForceTech = Step < 8;
        // Step 10 counts as teaching only once its fourth sub-step is reached in run.
        IsInTeching = Step == 8 || Step == 11 || Step == 13 || Step == 14 || Step == 16 || Step == 17 || (Step == 10 && InternalStep == 4);
    }

    private void begin()
    {
        StopAllCoroutines();
        refreshState();
        Main main = UIManger.Instance.UI<Main>();
        // Page 1 of c1 is shown through step 12 for missions and through step 17 for upgrades,
        // page 0 afterwards; the spin button shows from step 16.
        main.MissionBtn.GetController("c1").selectedIndex = Step <= 12 ? 1 : 0;
        main.UpgradeBtn.GetController("c1").selectedIndex = Step <= 17 ? 1 : 0;
        main.SpinBtn.visible = Step > 15;
        main.RefreshMiniGameBtn();
        if (Step < MaxStep)
        {
            StartCoroutine(run(main));
        }
    }

    IEnumerator run(Main main)
    {
        MergeHelper helper = main.MergeHelper;
        Tips tip = DataHelper.Instance.FindTips("Tutorial_" + Step);
        // Two level-1 shurikens are given only when none exist yet, so a restart on step 1 does
        // not give them again.
        if (Step == 1 && main.Shurikens.Count == 0)
        {
            helper.Slots[0].SetData(give(main, helper.Slots[0]));
            helper.Slots[1].SetData(give(main, helper.Slots[1]));
        }
        if (Step == (int)TutorialSteps.Basketball2)
        {
            //重启时第3把刀已给过（存成了刀）：不再给，清空格子装回箱子
            Slot slot = main.Shurikens.Count > 2 ? helper.Slots[main.Shurikens[2].Location - 1] : helper.FindEmpty();
            ShurikenData data = slot.data ?? give(main, slot);
            slot.RemoveData();
            slot.SetGift(data);
        }
        if (Step <= 8)
        {
            setTouch(main);
        }
        if (Step == (int)TutorialSteps.Merge2)
        {
            main.StartHandAction();
        }
        if (Step == 12)
        {
            UIManger.Instance.UI<VMission>().RandomAllTask();
        }
        //等提示的等待时间再提示；第10步每小步等一次，到第4小步教加速
        do
        {
            // On step 10, starting with InternalStep 0, the increments give 1, 2, 3 and then 4, so
            // it waits four times and leaves InternalStep at 4. Any other step waits once.
            yield return new WaitForSeconds(tip.tips_wait_time);
        } while (Step == 10 && ++InternalStep < 4);
        refreshState();
        if (Step == 13)
        {
            main.ShowBalloon();
        }
        //这一步要操作的界面没开着就打开
        string page = Step == 8 ? "VUnlock" : Step == 11 ? "VSpeed" : Step == 14 ? "VRate" : Step >= 16 ? "VUpgrade" : null;
        if (page != null && !UIManger.Instance.AllUIs[page].IsShowing)
        {
            UIManger.Instance.Show(page);
        }
        ShowTutorialTotastUI(tip.tips_id);
        if (Step == 1 || Step == 9)
        {
            // Next calls begin, which stops all coroutines, this one included; nothing follows in
            // it.
            Next();
        }
    }

    private ShurikenData give(Main main, Slot slot)
    {
        ShurikenData data = new ShurikenData();
        data.level = 1;
        data.Location = slot.index;
        main.AddShuriken(data, Main.AddKnifeType.FreeDrop);
        return data;
    }

    /// <summary>
    /// 强制引导时主界面只留当前目标可点，之后还原
    /// </summary>
    private void setTouch(Main main)
    {
        // Restores everything the previous call locked first, so locks from earlier steps do not
        // pile up.
        main.Self.touchable = true;
        foreach (GObject o in locked)
            o.touchable = true;
        locked.Clear();
        // Step 5 leaves BuyBtn clickable, steps 2 and 4 the "turn" object, other steps no extra
        // object.
        GObject target = Step == 5 ? main.BuyBtn : Step == (int)TutorialSteps.Merge2 || Step == (int)TutorialSteps.Merge3 ? main.FindObject("turn") : null;
        // Runs only in forced steps. The slot list stays touchable so the loop below can allow
        // single slots.
        for (int i = 0; IsInForceTech && i < main.Self.numChildren; i++)
        {
            GObject o = main.Self.GetChildAt(i);
            if (o.touchable && o != target && o != main.MergeHelper.List)
            {
                o.touchable = false;
                locked.Add(o);
            }
        }
        for (int i = 0; i < main.MergeHelper.Slots.Count; i++)
        {
            Slot slot = main.MergeHelper.Slots[i];
            // Outside forced steps every slot is touchable; inside them only slots isTarget picks.
            slot.slot.touchable = !IsInForceTech || isTarget(slot);
        }
    }

    private bool isTarget(Slot slot)
    {
        if (slot.data == null)
            return false;
        switch (Step)
        {
            case (int)TutorialSteps.Merge2:
            case (int)TutorialSteps.Merge3:
                // An off-field shuriken in any slot except index 2.
                return !slot.data.isInSquare && slot.index != 2;
            case (int)TutorialSteps.Basketball2:
                return slot.isShowBox;
            case 6:
                return slot.data.isInSquare;
            case (int)TutorialSteps.Merge1:
                return !slot.data.isInSquare;
        }
        return false;
    }
}
