/*
 * Runs the merge grid: a FairyGUI list of Slot items holding shuriken data, a trash item at the
 * end and, for VIP players, one extra unlocked slot. The constructor builds every slot component
 * once in initSlot, then RefreshList shows and locks a subset sized by the player's level and
 * places each shuriken by its 1-based Location. A drag starts in dragStart; Update raycasts each
 * frame to set isOnSquare and hit, and dragMove uses them to switch between a 3D preview and
 * dimming the hovered icon. dragEnd resolves the drop as placing on the field, swapping, merging,
 * moving to an empty slot or selling in the trash, while box-opening timers queue in openBoxs and
 * tick in OnShowingUpdate.
 */
using FairyGUI;
using System;
using System.Collections.Generic;
using UnityEngine;
using jalriNor.Excel;

/// <summary>
/// 负责合并管理类
/// </summary>
public class MergeHelper
{
    /// <summary>
    /// VIP解锁的位置(合并体验之前)
    /// </summary>
    public Slot VIPSlot;
    /// <summary>
    /// 垃圾桶(合并体验之前)
    /// </summary>
    public TrashSlot Trash;
    /// <summary>
    /// 施放中的对象
    /// </summary>
    public Slot CurrentDrag;
    /// <summary>
    /// LayoutCounts, ColumnTypes and LineTypes are parallel arrays indexed by layout type, and each
    /// count equals columns times lines: 6 = 3x2, 8 = 4x2, 12 = 4x3, 15 = 5x3.
    /// </summary>
    public int[] LayoutCounts = new int[] { 6, 8, 12, 15 };
    public int[] ColumnTypes = new int[] { 3, 4, 4, 5 };
    public int[] LineTypes = new int[] { 2, 2, 3, 3 };
    /// <summary>
    /// Slots is 0-based, but the slot at position i is created with index i + 1, matching the
    /// 1-based ShurikenData.Location.
    /// </summary>
    public List<Slot> Slots = new List<Slot>();
    /// <summary>
    /// SlotScroll内容
    /// </summary>
    public GList List;
    private Main main;

    private Ray ray;
    private RaycastHit hit;
    /// <summary>
    /// Written by Update while a drag is active; true when the mouse ray's first hit is a collider
    /// on layer 10.
    /// </summary>
    private bool isOnSquare = false;
    /// <summary>
    /// 在拖拽中
    /// </summary>
    public bool isInDrag = false;
    /// <summary>
    /// 正在检测目标的槽格
    /// </summary>
    public Slot CurrentDragOn = null;

    /// <summary>
    /// Order matters here: initSlot needs List, and RefreshList needs the Slots and Trash that
    /// initSlot builds. The saved level (default 1) selects the PlayerExp row that sizes the
    /// layout, and both drag callbacks are attached to the shared drag agent.
    /// </summary>
    public MergeHelper(Main main)
    {
        this.main = main;
        List = main.FindObject("MainSlot").asList;
        int lv = DataManger.Instance.GetInt(DataManger.DataKey.Level, 1, 0);
        PlayerExp data = DataHelper.Instance.FindExpData(lv);
        initSlot();
        RefreshList(data);
        List.childrenRenderOrder = ChildrenRenderOrder.Arch;
        List.apexIndex = 0;
        DragDropManager.inst.dragAgent.onDragEnd.Add(dragEnd);
        DragDropManager.inst.dragAgent.onDragMove.Add(dragMove);
    }

    /// <summary>
    /// Reads the template URL from child 0 before RemoveChildrenToPool empties the list. It then
    /// creates GameParameter.MaxSlot slots with indices 1..MaxSlot, an optional VIP slot, and one
    /// last pooled item.
    /// </summary>
    private void initSlot()
    {
        Slots = new List<Slot>();
        string url = List.GetChildAt(0).resourceURL;
        List.RemoveChildrenToPool();
        for (var i = 0; i < GameParameter.MaxSlot; i++)
        {
            GComponent item = List.AddItemFromPool(url).asCom;

            Slot slot = new Slot(main, item, this, i + 1);
            Slots.Add(slot);
        }
        bool vip = DataManger.Instance.GetBool(DataManger.DataKey.VIP, false);
        if (vip)
        {
            GComponent item = List.AddItemFromPool(url).asCom;
            VIPSlot = new Slot(main, item, this, GameParameter.MaxSlot - 1);
            VIPSlot.SetVip();
        }
        List.AddItemFromPool(url);
        // The trash is the last child added, so GetChildAt(numChildren - 1) picks it up.
        Trash = new TrashSlot(List.GetChildAt(List.numChildren - 1).asCom);
    }

    /// <summary>
    /// 刷新列表
    /// </summary>
    /// <param name="level">当前的玩家经验表格数据</param>
    public void RefreshList(PlayerExp level)
    {
        // The chosen layout must hold the knife_slot slots plus two more items. RefreshList later
        // shows layoutcount - 2 regular slots, one extra slot for VIP, and the trash.
        int kniveSlot = level.knife_slot + 2;
        int type = 0;
        // Scans from the largest layout down and keeps the last index whose count is still at
        // least kniveSlot, giving the smallest layout that fits. Example: knife_slot 5 gives
        // kniveSlot 7; indices 3, 2 and 1 (15, 12, 8) fit, index 0 (6) breaks the loop, so type is
        // 1: 8 items in 4 columns by 2 lines.
        for (int i = LayoutCounts.Length - 1; i >= 0; i--)
        {
            if (kniveSlot > LayoutCounts[i])
                break;
            type = i;
        }
        if (Slots != null && Slots.Count > 0)
            for (int i = 0; i < Slots.Count; i++)
            {
                // Every slot is emptied here; the shuriken placement loop below fills them again
                // from main.Shurikens.
                Slots[i].Clear();
            }
        int layoutcount = LayoutCounts[type];
        // The existing Slot components are re-added with AddChild below, so only the first
        // layoutcount - 2 slots, the VIP extra slot and the trash end up shown.
        List.RemoveChildrenToPool();

        bool vip = DataManger.Instance.GetBool(DataManger.DataKey.VIP, false);

        for (var i = 0; i < layoutcount - 2; i++)
        {
            Slot slot = Slots[i];
            List.AddChild(Slots[i].slot);
            // Slots past the knife_slot count are locked, and VIP unlocks one more. Continuing the
            // example (kniveSlot 7): without VIP, positions 0–4 are open and 5 is locked; with
            // VIP, positions 0–5 are all open.
            slot.SetLock(vip ? i > kniveSlot - 2 : i > kniveSlot - 3);
        }

        if (!vip)
        {

        }
        else
        {
            // Only for VIP is position layoutcount - 2 also shown. In the example that is position
            // 6, which stays locked because 6 > 5.
            List.AddChild(Slots[layoutcount - 2].slot);
            Slots[layoutcount - 2].SetLock(layoutcount - 2 > kniveSlot - 2);
        }
        if (vip)
        {
            // Marks the highest unlocked position with the VIP background. In the example position
            // 6 is locked, so position 5, the one VIP unlocked, gets it.
            for (var i = layoutcount - 2; i >= 0; i--)
            {
                if (!Slots[i].isLock)
                {
                    Slots[i].SetVipBG();
                    break;
                }
            }
        }
        // The trash is appended last so it stays the final item, which dragEnd relies on when it
        // sets apexIndex to numItems - 1.
        List.AddChild(Trash.slot);
        for (int i = 0; i < main.Shurikens.Count; i++)
        {
            // Location 0 means the shuriken is not in a slot. Location N is placed into Slots[N -
            // 1], and the error log runs only after that slot was indexed.
            if (main.Shurikens[i].Location != 0)
            {
                Slots[main.Shurikens[i].Location - 1].SetData(main.Shurikens[i]);
                Slots[main.Shurikens[i].Location - 1].Refresh();
                if (main.Shurikens[i].Location > Main.MaxLocation)
                    Debug.LogError("refresh slot error" + main.Shurikens[i].Location);
            }
        }
        List.columnCount = ColumnTypes[type];
        List.lineCount = LineTypes[type];
        // Any pending box timers are discarded on each refresh.
        openBoxs.Clear();
    }

    public void UpdatePosition()
    {
        FairyGUI.GObject[] slots = List.GetChildren();
        // le counts the items on the partly filled last row; it is 0 when the rows are full, which
        // skips the loop. Each such item, at columnCount * (lineCount - 1) + i, is moved
        // horizontally relative to first-row item i by the x offset between the two items' first
        // children. Example: 7 items in 4 columns and 2 lines gives le 3, so items 4, 5 and 6 are
        // placed against items 0, 1 and 2.
        int le = slots.Length % List.columnCount;
        if (le < List.columnCount)
        {
            for (int i = 0; i < le; i++)
            {
                int index = List.columnCount * (List.lineCount - 1) + i;
                float dis = slots[index].asCom.GetChildAt(0).position.x - slots[i].asCom.GetChildAt(0).position.x;
                slots[index].SetPosition(slots[i].position.x - dis, slots[index].y, slots[index].z);
            }
        }
    }

    public void DebugPosition()
    {
        FairyGUI.GObject[] slots = List.GetChildren();
        for (int i = 0; i < slots.Length; i++)
        {
            Debug.Log(i + " " + slots[i].position);
        }
    }

    public void SetSlotTouchable(int index, bool touch)
    {
        // index is 1-based like the slot indices, so index 1 addresses Slots[0].
        Slots[index - 1].slot.touchable = touch;
    }

    public void DisableTouchAll()
    {
        // Only entries in Slots change; the trash and VIPSlot components keep their touchable
        // state.
        for (int i = 0; i < Slots.Count; i++)
        {
            Slots[i].slot.touchable = false;
        }
    }

    public void EnableTouchAll()
    {
        for (int i = 0; i < Slots.Count; i++)
        {
            Slots[i].slot.touchable = true;
        }
    }



    /// <summary>
    /// 寻找空格
    /// </summary>
    public Slot FindEmpty()
    {
        // Returns the first slot in index order, among the first Main.MaxLocation, that has no
        // data, no running action and SlotLock unset. The i < Slots.Count test keeps the scan in
        // range, and the method returns null when no slot qualifies.
        for (int i = 0; i < Main.MaxLocation; i++)
        {
            if (i < Slots.Count && Slots[i].data == null && Slots[i].isInAction == false && Slots[i].SlotLock == false)
            {

                return Slots[i];
            }
        }
        return null;
    }

    public Slot FindMaxLvSlot()
    {
        int lv = -1;
        int sIndex = -1;
        // Slots whose BoxAction is playing are skipped. The strict > keeps the lowest index on
        // ties, so levels 3, 5, 5 return the slot at position 1; the result is null when no slot
        // holds data.
        for (int i = 0; i < Main.MaxLocation; i++)
        {
            if (i < Slots.Count && Slots[i].data != null && !Slots[i].BoxAction.playing)
            {
                if (Slots[i].data.level > lv)
                {
                    lv = Slots[i].data.level;
                    sIndex = i;
                }
            }
        }
        if (sIndex >= 0)
        {
            return Slots[sIndex];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// 加入开箱子队列
    /// </summary>
    public void AddOpenBox(Slot slot)
    {
        // During tutorial step Basketball2 the box waits three times the normal BoxOpenTime.
        if (SingletonObj<TutorialManger>.Instance.Step == (int)TutorialManger.TutorialSteps.Basketball2)
        {
            openBoxs.Add(new BoxOpen(slot, GameParameter.BoxOpenTime * 3));
        }
        else
        {
            openBoxs.Add(new BoxOpen(slot, GameParameter.BoxOpenTime));
        }

    }

    public void RemoveOpenBox(Slot slot)
    {
        // Removes only the first entry for this slot, then stops.
        for (int i = 0; i < openBoxs.Count; i++)
        {
            if (openBoxs[i].Check(slot))
            {
                openBoxs.RemoveAt(i);
                return;
            }
        }
    }

    public bool CheckEmpty()
    {
        // Unlike FindEmpty, this ignores locks and running actions and has no Slots.Count bound,
        // so Slots must hold at least Main.MaxLocation entries.
        for (int i = 0; i < Main.MaxLocation; i++)
        {
            if (Slots[i].data == null)
                return true;
        }
        return false;
    }

    public void dragStart(Slot slot)
    {
        // CurrentDrag must hold data, because every other slot is given the dragged level through
        // ShowClip. The 0.5 alpha and the trash animation are undone in the drag-end handlers.
        main.StopHandAction();
        CurrentDrag = slot;
        CurrentDrag.Icon.alpha = 0.5f;
        isInDrag = true;
        Trash.PlayScaleAction();
        for (int i = 0; i < Slots.Count; i++)
        {
            if (Slots[i] != CurrentDrag)
            {
                Slots[i].ShowClip(CurrentDrag.data.level);
            }
        }
    }

    public void Update()
    {
        // Only while dragging, this casts a ray from the mouse through the main camera and sets
        // isOnSquare when the first collider hit is on layer 10. dragMove and dragEnd read
        // isOnSquare and hit from here, so this must keep running every frame during a drag.
        if (isInDrag)
        {
            ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            if (Physics.Raycast(ray, out hit))
            {
                GameObject hite = hit.collider.gameObject;
                if (hite != null && hite.layer == 10)
                {
                    isOnSquare = true;
                }
                else
                {
                    isOnSquare = false;
                }
            }
            else
            {
                isOnSquare = false;
            }
        }
    }

    /// <summary>
    /// Pending box timers: ticked by OnShowingUpdate, opened at once by OpenAllBox, and emptied by
    /// RefreshList.
    /// </summary>
    List<BoxOpen> openBoxs = new List<BoxOpen>();

    public void OnShowingUpdate()
    {
        if (openBoxs != null && openBoxs.Count > 0)
        {
            for (int i = 0; i < openBoxs.Count; i++)
            {
                if (openBoxs[i].Timefly())
                {
                    openBoxs.RemoveAt(i);
                    // Stepping i back after RemoveAt keeps the entry that shifted into position i
                    // from being skipped.
                    i--;
                }
            }
        }
    }

    public void OpenAllBox()
    {
        // Opens every queued box without waiting for its timer, then empties the queue.
        if (openBoxs != null && openBoxs.Count > 0)
        {
            for (int i = 0; i < openBoxs.Count; i++)
            {
                openBoxs[i].Open();
            }
            openBoxs.Clear();
        }
    }


    void dragMove(EventContext evt)
    {
        // Runs on every move of the drag agent; the 3D preview object comes from the manager,
        // keyed by the dragged level and Location.
        int level = CurrentDrag.data.level;
        int location = CurrentDrag.data.Location;
        GameObject go = SingletonObj<ShurikenManger>.Instance.GetDragShuriken(level, location);

        //3D处理
        if (isOnSquare)
        {
            isOnSquare = true;
            go.SetActive(true);
            // Over the field, the 3D object follows the ray hit, raised by ShurikenDropHeight, and
            // the 2D agent becomes almost transparent so only the 3D object is seen.
            go.transform.position = hit.point + new UnityEngine.Vector3(0, Shuriken.ShurikenDropHeight, 0);
            DragDropManager.inst.dragAgent.alpha = 0.001f;
        }
        else
        {
            // Off the field, only a visible icon of another slot whose shuriken is not on the
            // field gets dimmed. The previously dimmed slot is restored first, so at most one slot
            // is dimmed at a time.
            GObject obj = GRoot.inst.touchTarget;
            if (obj != null && obj.name.Contains("DartsIcon"))
            {
                Slot slot = findSlot(obj);
                if (slot != null && slot != CurrentDrag)//在正在显示的图标上
                {
                    if (CurrentDragOn != slot && !slot.data.isInSquare)
                    {
                        if (CurrentDragOn != null)
                            CurrentDragOn.Icon.alpha = 1;
                        CurrentDragOn = slot;
                        CurrentDragOn.Icon.alpha = 0.5f;
                    }
                }
                else
                {
                    if (CurrentDragOn != null)
                    {
                        CurrentDragOn.Icon.alpha = 1;
                        CurrentDragOn = null;
                    }
                }
            }
            else
            {
                if (CurrentDragOn != null)
                {
                    CurrentDragOn.Icon.alpha = 1;
                    CurrentDragOn = null;
                }
            }

            // Leaving the field hides the 3D object and makes the 2D agent fully visible again.
            isOnSquare = false;
            go.SetActive(false);
            DragDropManager.inst.dragAgent.alpha = 1;
        }
    }

    void dragEnd(EventContext evt)
    {
        // During forced tutorial steps Merge1, Merge2 and Merge3, the drop is handled by the
        // tutorial handlers, and the normal logic below is skipped.
        if (SingletonObj<TutorialManger>.Instance.IsInForceTech)
        {
            if (SingletonObj<TutorialManger>.Instance.Step == (int)TutorialManger.TutorialSteps.Merge1)
            {
                tutorialMergeDragEnd(evt);
                return;
            }
            else if (SingletonObj<TutorialManger>.Instance.Step == (int)TutorialManger.TutorialSteps.Merge2 ||
              SingletonObj<TutorialManger>.Instance.Step == (int)TutorialManger.TutorialSteps.Merge3)
            {
                tutorialFieldDragEnd(evt);
                return;
            }
        }

        if (CurrentDragOn != null)
        {
            CurrentDragOn.Icon.alpha = 1;
            CurrentDragOn = null;
        }

        Trash.StopScaleAction();
        isInDrag = false;
        if (GRoot.inst.touchTarget != null)
        {
            // A release over the objects named "turn" or "BTMain_UFO_1" counts as a drop onto the
            // field.
            if (GRoot.inst.touchTarget.name == "turn" || GRoot.inst.touchTarget.name == "BTMain_UFO_1")
            {
                // When the ray did not hit layer 10, the 3D object is placed at the fixed point
                // (-0.5, drop height, 0).
                if (!isOnSquare)
                {
                    int level = CurrentDrag.data.level;
                    int location = CurrentDrag.data.Location;
                    GameObject go = SingletonObj<ShurikenManger>.Instance.GetDragShuriken(level, location);
                    go.SetActive(true);
                    go.transform.position = new UnityEngine.Vector3(-0.5f, Shuriken.ShurikenDropHeight, 0);
                }
                // When CheckMax passes, the shuriken stays in its slot but is flagged isInSquare,
                // its icon stops being draggable, and the data is saved. Otherwise a toast reports
                // the limit and the preview is disposed with false.
                if (SingletonObj<ShurikenManger>.Instance.CheckMax())
                {
                    CurrentDrag.data.isInSquare = true;
                    CurrentDrag.Refresh();
                    CurrentDrag.Icon.draggable = false;
                    main.SaveShurikens();
                    main.RefreshSecondGold();
                    SingletonObj<ShurikenManger>.Instance.DisposeDragShuriken();
                    main.BuffHelper.ChangeKnifeCount(true);
                }
                else
                {
                    UIMangerBase<UIManger>.Instance.ShowToast("Maximum Number Of Knives!");
                    SingletonObj<ShurikenManger>.Instance.DisposeDragShuriken(false);
                    CurrentDrag.Icon.alpha = 1;
                }
                for (int i = 0; i < Slots.Count; i++)
                {
                    if (Slots[i] != CurrentDrag)
                    {
                        Slots[i].HideClip();
                    }
                }
                CurrentDrag = null;
                // Returns early because none of the slot targets below apply to a field drop.
                return;
            }
        }
        // Every drop that is not on the field disposes the 3D preview with false.
        SingletonObj<ShurikenManger>.Instance.DisposeDragShuriken(false);

        GObject o = GRoot.inst.touchTarget;
        if (o != null && !string.IsNullOrEmpty(o.name))
        {
            if (o.name.Contains("DartsIcon"))
            {
                Slot slot = findSlot(o);
                if (slot != null && slot != CurrentDrag)
                {
                    ShurikenData foreData = CurrentDrag.data;
                    ShurikenData afterData = slot.data;
                    // Different levels swap places: both Location values are exchanged and each
                    // slot takes the other's data, then everything is saved. Nothing happens if
                    // the target is on the field.
                    if (afterData.level != foreData.level)
                    {
                        if (!afterData.isInSquare)
                        {
                            foreData.Location = slot.index;
                            afterData.Location = CurrentDrag.index;
                            slot.SetData(foreData);
                            CurrentDrag.SetData(afterData);
                            main.SaveShurikens();
                        }
                    }
                    else if (foreData.level != GameParameter.MaxShurikenLV && afterData.level != GameParameter.MaxShurikenLV && !afterData.isInSquare
                        && !main.MergeLock)
                    {
                        // A merge of equal levels needs neither shuriken at
                        // GameParameter.MaxShurikenLV, the target off the field, and
                        // main.MergeLock unset. The dragged shuriken leaves main.Shurikens and its
                        // slot, and the target levels up; PlayMergeAction gets the old level, so
                        // two level 3 knives give level 4 and an action for 3.
                        main.Shurikens.Remove(CurrentDrag.data);
                        CurrentDrag.RemoveData();

                        // apexIndex is the target's 0-based list position, one less than its slot
                        // index.
                        List.apexIndex = slot.index - 1;
                        slot.data.level++;
                        slot.Refresh();
                        slot.PlayMergeAction(slot.data.level - 1);

                        UIMangerBase<UIManger>.Instance.UI<VMission>().AddConut(TaskStatistics.TaskType.BuyKnife, 1);
                        UIMangerBase<UIManger>.Instance.UI<VMission>().AddConut(TaskStatistics.TaskType.Merge, 1);
                        int maxLv = DataManger.Instance.GetInt(DataManger.DataKey.MaxShurikenLevel, 1, 0);
                        // A new highest level stores itself and calls main.LockMerge. It also
                        // shows VUnlock after 0.7 s and refreshes prices, the buy button, the free
                        // knife level and the cutter properties, for example when merging to 4
                        // while the stored max is 3.
                        if (slot.data.level > maxLv)
                        {
                            DataManger.Instance.SetInt(DataManger.DataKey.MaxShurikenLevel, slot.data.level, 0);
                            main.LockMerge();
                            UIMangerBase<UIManger>.Instance.DelayShow<VUnlock>(0.7f);
                            main.InitBestPrice();
                            main.RefreshBuyBtn();
                            SingletonObj<GameClock>.Instance.RefreshFreeKnifeLv();
                            DataManger.Instance.SetBool(DataManger.DataKey.UpgradeShow, true);
                            // The new level is reported through the logger only while checkOutDay1
                            // returns false, that is, within one day of first entry.
                            if (!checkOutDay1())
                            {
                                jalriNor.Cs.SingletonYx<FlurryLogger>.Instance.Day1Knife("knife_" + slot.data.level);
                            }
                            SingletonObj<ShurikenManger>.Instance.SpeedCutter.SetProperty(DataHelper.Instance.FindShuriken(slot.data.level));
                        }

                        // Exp comes from the new level's merge_exp, and the state is saved after
                        // every merge.
                        main.AddExp(DataHelper.Instance.FindShuriken(slot.data.level).merge_exp);
                        main.SaveShurikens();
                    }
                    else if (foreData.level == GameParameter.MaxShurikenLV)
                    {
                        // Dragging a max-level knife onto an equal one only shows a toast. Equal
                        // levels blocked by the field flag or by MergeLock do nothing.
                        UIMangerBase<UIManger>.Instance.ShowToast("New Knife Coming Soon!");
                    }
                }
            }
            // Dropping onto a slot background, other than the trash's, moves the shuriken there.
            // This happens only if that slot is empty, unlocked and not the VIP slot; the data and
            // Location are transferred and the source is cleared.
            if (o.name.Contains("Dartsbg") && o.name != "Dartsbg_trash")
            {
                Slot slot = findSlot(o, true);
                if (slot != null && !slot.IsVip && !slot.isLock)
                {
                    if (slot.data == null)
                    {
                        slot.SetData(CurrentDrag.data);
                        CurrentDrag.data.Location = slot.index;
                        CurrentDrag.RemoveData();
                        main.SaveShurikens();
                    }
                }
            }
            if (o.name == "DartsTrash")
            {
                // Selling points apexIndex at the last item, the trash, and pays the item price
                // divided by 10 as a Delete. The shuriken is removed and saved before the gold
                // animation plays.
                List.apexIndex = List.numItems - 1;
                ItemInfo item = DataHelper.Instance.FindShuriken(CurrentDrag.data.level);
                main.AddGold(new BigNumber().SetNumber(item.item_price, item.price_unit).Division(10), Main.SenderType.Delete);

                main.Shurikens.Remove(CurrentDrag.data);
                CurrentDrag.RemoveData();
                main.SaveShurikens();
                Trash.GoldAction();
            }
        }
        // Shared cleanup for every non-field drop: restores the icon alpha, hides the clips on
        // other slots and clears CurrentDrag.
        CurrentDrag.Icon.alpha = 1;

        for (int i = 0; i < Slots.Count; i++)
        {
            if (Slots[i] != CurrentDrag)
            {
                Slots[i].HideClip();
            }
        }
        CurrentDrag = null;
    }

    /// <summary>
    /// 检查是否超过
    /// </summary>
    /// <returns></returns>
    private bool checkOutDay1()
    {
        // Returns true once at least one UTC day has passed since FirstInTime, and the Day1Out
        // flag then latches so later calls return true without reading the clock. Example: at 0.5
        // days it returns false; at 1.2 days it sets the flag and returns true.
        bool out1 = DataManger.Instance.GetBool(DataManger.DataKey.Day1Out, false);
        if (out1 == false)
        {
            if ((DateTime.UtcNow - DataManger.Instance.GetDateTime(DataManger.DataKey.FirstInTime)).TotalDays >= 1)
            {
                DataManger.Instance.SetBool(DataManger.DataKey.Day1Out, true);
                return true;
            }
            else
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Merge1，直接合并进入下一步
    /// </summary>
    /// <param name="evt"></param>
    void tutorialMergeDragEnd(EventContext evt)
    {
        if (CurrentDragOn != null)
        {
            CurrentDragOn.Icon.alpha = 1;
            CurrentDragOn = null;
        }

        Trash.StopScaleAction();
        isInDrag = false;
        SingletonObj<ShurikenManger>.Instance.DisposeDragShuriken(false);

        GObject o = GRoot.inst.touchTarget;
        // The merge happens only when the dragged shuriken sits at Location 2 and is dropped on
        // another visible icon. Unlike dragEnd, it skips the level, max-level and MergeLock checks
        // and the mission counters, and it calls Next after merging; any other drop just restores
        // the icon.
        if (SingletonObj<TutorialManger>.Instance.Step == (int)TutorialManger.TutorialSteps.Merge1 &&
            CurrentDrag.data.Location == 2 &&
            o != null && !string.IsNullOrEmpty(o.name) && o.name.Contains("DartsIcon"))
        {
            Slot slot = findSlot(o);
            if (slot != null && slot != CurrentDrag)
            {
                {

                    main.Shurikens.Remove(CurrentDrag.data);
                    CurrentDrag.RemoveData();

                    List.apexIndex = slot.index - 1;
                    slot.data.level++;
                    slot.Refresh();
                    slot.PlayMergeAction(slot.data.level - 1);
                    int maxLv = DataManger.Instance.GetInt(DataManger.DataKey.MaxShurikenLevel, 1, 0);
                    // This is the same new-max handling as dragEnd, but without LockMerge, the
                    // logger report or the cutter update.
                    if (slot.data.level > maxLv)
                    {
                        DataManger.Instance.SetInt(DataManger.DataKey.MaxShurikenLevel, slot.data.level, 0);
                        UIMangerBase<UIManger>.Instance.DelayShow<VUnlock>(0.7f);
                        main.InitBestPrice();
                        main.RefreshBuyBtn();
                        SingletonObj<GameClock>.Instance.RefreshFreeKnifeLv();
                        DataManger.Instance.SetBool(DataManger.DataKey.UpgradeShow, true);
                    }

                    main.AddExp(DataHelper.Instance.FindShuriken(slot.data.level).merge_exp);
                    main.SaveShurikens();
                    SingletonObj<TutorialManger>.Instance.Next();
                }

            }
        }

        CurrentDrag.Icon.alpha = 1;

        for (int i = 0; i < Slots.Count; i++)
        {
            if (Slots[i] != CurrentDrag)
            {
                Slots[i].HideClip();
            }
        }
        CurrentDrag = null;
    }

    /// <summary>
    /// 教学中拖到场地上，放置飞镖后进入下一步
    /// </summary>
    /// <param name="evt"></param>
    void tutorialFieldDragEnd(EventContext evt)
    {
        if (CurrentDragOn != null)
        {
            CurrentDragOn.Icon.alpha = 1;
            CurrentDragOn = null;
        }

        Trash.StopScaleAction();
        isInDrag = false;
        // Behaves like the field drop in dragEnd, except that Next is called even when CheckMax
        // fails and no toast is shown. A drop anywhere else only restores the icon without moving
        // any data.
        if (GRoot.inst.touchTarget != null && (GRoot.inst.touchTarget.name == "turn" || GRoot.inst.touchTarget.name == "BTMain_UFO_1"))
        {
            if (!isOnSquare)
            {
                int level = CurrentDrag.data.level;
                int location = CurrentDrag.data.Location;
                GameObject go = SingletonObj<ShurikenManger>.Instance.GetDragShuriken(level, location);
                go.SetActive(true);
                go.transform.position = new UnityEngine.Vector3(-0.5f, Shuriken.ShurikenDropHeight, 0);
            }
            if (SingletonObj<ShurikenManger>.Instance.CheckMax())
            {
                CurrentDrag.data.isInSquare = true;
                CurrentDrag.Refresh();
                CurrentDrag.Icon.draggable = false;
                main.SaveShurikens();
                main.RefreshSecondGold();
                SingletonObj<ShurikenManger>.Instance.DisposeDragShuriken();
                main.BuffHelper.ChangeKnifeCount(true);
            }

            SingletonObj<TutorialManger>.Instance.Next();
        }
        else
        {
            SingletonObj<ShurikenManger>.Instance.DisposeDragShuriken(false);
            CurrentDrag.Icon.alpha = 1;
        }

        for (int i = 0; i < Slots.Count; i++)
        {
            if (Slots[i] != CurrentDrag)
            {
                Slots[i].HideClip();
            }
        }
        CurrentDrag = null;
    }



    protected Slot findSlot(GObject o, bool isFindBg = false)
    {
        // Matches by reference against the visible Icon, or with isFindBg the visible BackGround2,
        // of entries in Slots. VIPSlot and the trash are not searched, and the result is null when
        // nothing matches.
        if (isFindBg)
        {
            for (int i = 0; i < Slots.Count; i++)
            {
                if (Slots[i].BackGround2.visible && Slots[i].BackGround2 == o)
                {
                    return Slots[i];
                }
            }
        }
        else
        {
            for (int i = 0; i < Slots.Count; i++)
            {
                if (Slots[i].Icon.visible && Slots[i].Icon == o)
                {
                    return Slots[i];
                }
            }
        }
        return null;
    }



    /// <summary>
    /// 垃圾桶类
    /// </summary>
    public class TrashSlot
    {
        public GLoader Trash;
        public GGroup Golds;
        public Transition BiggerAction;
        public Transition GoldEruption;

        public GComponent slot;

        public TrashSlot(GComponent slot)
        {
            this.slot = slot;
            init(slot);
        }

        private void init(GComponent slot)
        {
            // The trash reuses the slot template, so every slot element is hidden and only the
            // DartsTrash loader is shown. The n38 group holds the gold shown during t6, and t5 is
            // the scale animation played while dragging.
            slot.GetChild("DartsIcon").asLoader.visible = false;
            slot.GetChild("DartsIcon2").asLoader.visible = false;
            slot.GetChild("DartsBack").asLoader.visible = false;
            slot.GetChild("n10").asMovieClip.visible = false;
            slot.GetChild("DartsBox").asLoader.visible = false;
            slot.GetChild("n24").asGroup.visible = false;
            slot.GetChild("Dartsbg").asLoader.visible = false;
            slot.GetChild("Dartsbg2").asLoader.visible = false;
            slot.GetChild("DartsLock").asLoader.visible = false;

            Trash = slot.GetChild("DartsTrash").asLoader;
            Trash.visible = true;
            Golds = slot.GetChild("n38").asGroup;
            Golds.visible = false;
            BiggerAction = slot.GetTransition("t5");
            GoldEruption = slot.GetTransition("t6");
        }

        public void PlayScaleAction()
        {
            BiggerAction.Play();
        }

        public void StopScaleAction()
        {
            if (BiggerAction.playing)
                BiggerAction.Stop();
            // The scale is set back to one after stopping, so the loader ends at its normal size
            // wherever the animation was.
            Trash.scale = Vector2.one;
        }

        public void GoldAction()
        {
            // A running eruption is stopped so it restarts from the beginning; GoldActionEnd hides
            // the gold again when it completes.
            if (GoldEruption.playing)
                GoldEruption.Stop();
            Golds.visible = true;
            GoldEruption.Play(GoldActionEnd);
        }

        private void GoldActionEnd()
        {
            Golds.visible = false;
        }

        public bool Check(GObject o)
        {
            // Compares by reference with the trash loader.
            return Trash == o;
        }

    }

    /// <summary>
    /// Counts down one slot's box-opening delay.
    /// </summary>
    public class BoxOpen
    {
        Slot slot;
        float time;
        public BoxOpen(Slot slot, float time)
        {
            this.slot = slot;
            this.time = time;
        }

        public bool Timefly()
        {
            // Subtracts frame time, and once the remaining time reaches zero or less, opens the
            // box and returns true so OnShowingUpdate drops the entry. A 3-second timer at 60 fps
            // fires after about 180 calls.
            time -= Time.deltaTime;
            if (time <= 0)
                slot.OpenBox();
            return (time <= 0);
        }

        public void Open()
        {
            // Opens the box at once, whatever time remains.
            slot.OpenBox();
        }

        public bool Check(Slot slot)
        {
            // Matches by reference, which is how RemoveOpenBox finds the entry for a slot.
            return this.slot == slot;
        }
    }
}
