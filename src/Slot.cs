/*
 * Drives one merge-grid cell: it loads its FairyGUI children and transitions once, then shows a
 * ShurikenData as an icon, a closed box, a lock or an empty background. Gifts and purchases first
 * show a box that is registered with MergeHelper; clicking it plays BoxAction, then
 * OpenBoxEndAction, and only then reveals the icon. Dragging an icon hands the slot to
 * MergeHelper, and clicking one that sits in the square takes it back and saves the roster. Locked
 * slots ignore every data change until SetLock(false).
 */
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;
using jalriNor.Excel;
public class Slot
{
	/// <summary>
	/// Chooses the box art in SetBox; FreeUpGrade and BuyShuriken both use Buy.
	/// </summary>
	public enum BoxType
	{
		Nromal,
		HeighLv,
		Buy
	}

	public GLoader Icon;

	public GLoader Icon2;

	public GLoader Back;

	public GLoader Box;

	public GLoader BackGround;

	public GMovieClip Clip;

	public GLoader Trash;

	public GLoader BackGround2;

	public GGroup ActionGroup;

	public GGroup Golds;

	public GLoader Lock;

	public GTextField LockText;

	public Transition DropOff;

	public Transition BoxAction;

	public Transition MergeAction;

	public Transition BuyAction;

	public Transition OpenBoxEndAction;

	public ShurikenData data;

	public int index;

	private Main main;

	public GComponent slot;

	public MergeHelper helper;

	public bool isLock;

	public bool IsVip;

	public bool isInAction;

	public bool SlotLock;

	private Vector3 bgSize;

	/// <summary>
	/// Hiding the box sets its alpha to 0.001, not its visibility, so this 0.1 threshold is the
	/// only thing that tells a shown box from a hidden one.
	/// </summary>
	public bool isShowBox
	{
		get
		{
			return Box.alpha > 0.1f;
		}
	}

	/// <summary>
	/// World position of the background image, used as the spot for merge particles; it is zero
	/// until Icon has been loaded by init.
	/// </summary>
	public Vector3 Pos
	{
		get
		{
			if (Icon == null)
			{
				return Vector3.zero;
			}
			if (bgSize.magnitude == 0f)
			{
				bgSize = BackGround.image.gameObject.GetComponent<MeshRenderer>().bounds.size;
			}
			return BackGround.image.gameObject.transform.position;
		}
	}

	public Slot(Main main, GComponent slot, MergeHelper helper, int index)
	{
		this.index = index;
		this.main = main;
		this.slot = slot;
		this.helper = helper;
		init(main, slot, index);
		// Only an icon that has data and is not in the square can be dragged: the loader's own
		// drag is cancelled and a 0.8-scale agent is dragged with the touch id from context.data
		// instead.
		Icon.onDragStart.Add(delegate (EventContext context)
		{
			if (data != null && !data.isInSquare)
			{
				context.PreventDefault();
				DragDropManager.inst.dragAgent.scale = new Vector2(0.8f, 0.8f);
				DragDropManager.inst.StartDrag(Icon, Icon.icon, Icon.icon, (int)context.data);
				this.helper.dragStart(this);
			}
		});
		Icon.onClick.Add(BackShuriken);
		Back.onClick.Add(BackShuriken);
		// Opens the box only after its drop-in animation ends, and removes the slot from
		// MergeHelper's list of unopened boxes; SetVip replaces this handler.
		BackGround2.onClick.Add(delegate
		{
			if (isShowBox && !DropOff.playing)
			{
				ClickBox();
				main.MergeHelper.RemoveOpenBox(this);
			}
		});
	}

	public Vector2 GetPos()
	{
		return Icon.LocalToGlobal(new Vector2(Icon.width / 2f, Icon.height / 2f));
	}

	public void ClickBox()
	{
		if (!BoxAction.playing)
		{
			OpenBox();
		}
	}

	/// <summary>
	/// BoxActionEnd runs when the transition completes, so the icon stays hidden while the box is
	/// animating.
	/// </summary>
	public void OpenBox()
	{
		if (!BoxAction.playing && !DropOff.playing)
		{
			BoxAction.Play(BoxActionEnd);
			if (SingletonObj<TutorialManger>.Instance.Step == (int)TutorialManger.TutorialSteps.Basketball2)
			{
				SingletonObj<TutorialManger>.Instance.Next();
			}
		}
	}

	/// <summary>
	/// Swaps box for icon and plays the follow-up transition, whose end hides ActionGroup again;
	/// the sound plays only while the main view is current.
	/// </summary>
	public void BoxActionEnd()
	{
		Icon.visible = true;
		Box.alpha = 0.001f;
		BackGround2.visible = false;
		BackGround.visible = true;
		ActionGroup.visible = true;
		OpenBoxEndAction.Play(OpenBoxEndActionEnd);
		if (UIMangerBase<UIManger>.Instance.CurrentView == "Main")
		{
			SingletonObj<SoundManager>.Instance.PlayingSound("openbox");
		}
	}

	public void OpenBoxEndActionEnd()
	{
		ActionGroup.visible = false;
	}

	/// <summary>
	/// Stops all five transitions and hides the box through alpha, so isShowBox is false
	/// afterwards; data is left as it is.
	/// </summary>
	public void Clear()
	{
		DropOff.Stop();
		BoxAction.Stop();
		MergeAction.Stop();
		BuyAction.Stop();
		OpenBoxEndAction.Stop();
		HideClip();
		Box.alpha = 0.001f;
		BackGround2.url = "ui://qf7u6hrxhrj331";
	}

	/// <summary>
	/// Takes a shuriken out of the square: the icon goes back to full opacity and becomes
	/// draggable, the manager entry for this slot index is deleted, and gold, the saved roster and
	/// the knife count are refreshed.
	/// </summary>
	public void BackShuriken(EventContext context)
	{
		if (data != null && data.isInSquare)
		{
			data.isInSquare = false;
			Refresh();
			SingletonObj<ShurikenManger>.Instance.DeleteShuriken(index);
			main.RefreshSecondGold();
			ShurikenData.SaveShurikens(main.Shurikens);
			main.BuffHelper.ChangeKnifeCount(true);
			if (SingletonObj<TutorialManger>.Instance.Step == 6)
			{
				SingletonObj<TutorialManger>.Instance.Next();
			}
		}
	}

	/// <summary>
	/// Locked slots never change; null data resets to the empty look, and a shuriken in the square
	/// is shown at half opacity with its back visible and no dragging.
	/// </summary>
	public void Refresh()
	{
		if (isLock)
		{
			return;
		}
		if (data == null)
		{
			RemoveData();
			return;
		}
		Icon.url = "ui://plane/darts_" + data.level;
		Icon.visible = true;
		Back.visible = data.isInSquare;
		Icon.alpha = (data.isInSquare ? 0.5f : 1f);
		Icon.draggable = !data.isInSquare;
	}

	/// <summary>
	/// Leaves data untouched but hides it behind a Buy box that must be opened.
	/// </summary>
	public void FreeUpGrade()
	{
		Refresh();
		Icon.visible = false;
		BackGround2.visible = true;
		BackGround.visible = false;
		SetBox(BoxType.Buy);
		main.MergeHelper.AddOpenBox(this);
	}

	/// <summary>
	/// The plain open-box handler is cleared, so on a VIP slot this background shows a toast during
	/// the tutorial and otherwise opens VOffline.
	/// </summary>
	public void SetVip()
	{
		IsVip = true;
		BackGround2.onClick.Clear();
		BackGround2.url = "ui://qf7u6hrxhjmna0";
		BackGround2.onClick.Add(delegate
		{
			if (SingletonObj<TutorialManger>.Instance.IsInTeching || SingletonObj<TutorialManger>.Instance.IsInForceTech)
			{
				UIMangerBase<UIManger>.Instance.ShowToast("Require Member Unlock");
			}
			else
			{
				UIMangerBase<UIManger>.Instance.Show<VOffline>();
			}
		});
		Lock.visible = false;
	}

	public void SetVipBG()
	{
		BackGround2.url = "ui://qf7u6hrxplbpm4";
	}

	public void SetData(ShurikenData data)
	{
		if (isLock)
		{
			return;
		}
		BackGround2.visible = false;
		BackGround.visible = true;
		this.data = data;
		Refresh();
	}

	/// <summary>
	/// Both icons show the merged level while the transition runs; the hook set in init refreshes
	/// the real icon partway through, and the end handler hides the copy and clears isInAction.
	/// </summary>
	public void PlayMergeAction(int level)
	{
		SingletonObj<SoundManager>.Instance.PlayingSound("merge");
		if (MergeAction.playing)
		{
			MergeAction.Stop();
		}
		Icon.url = "ui://plane/darts_" + level;
		Icon.visible = true;
		Icon2.url = "ui://plane/darts_" + level;
		Icon2.visible = true;
		ActionGroup.visible = true;
		MergeAction.Play(mergeActionEnd);
	}

	private void mergeActionMiddle()
	{
		Refresh();
		main.PlayParticleAction(Pos);
	}

	private void mergeActionEnd()
	{
		isInAction = false;
		ActionGroup.visible = false;
		Icon2.visible = false;
	}

	/// <summary>
	/// Same as SetAdvancedGift apart from the box art: the icon stays hidden under a box that drops
	/// in and waits in MergeHelper to be opened.
	/// </summary>
	public void SetGift(ShurikenData data)
	{
		if (!isLock)
		{
			this.data = data;
			Refresh();
			Icon.visible = false;
			SetBox(BoxType.Nromal);
			DropOff.invalidateBatchingEveryFrame = true;
			DropOff.Play(dropEnd);
			main.MergeHelper.AddOpenBox(this);
		}
	}

	public void SetAdvancedGift(ShurikenData data)
	{
		if (!isLock)
		{
			this.data = data;
			Refresh();
			Icon.visible = false;
			SetBox(BoxType.HeighLv);
			DropOff.invalidateBatchingEveryFrame = true;
			DropOff.Play(dropEnd);
			main.MergeHelper.AddOpenBox(this);
		}
	}

	/// <summary>
	/// Unlike the gifts there is no drop-in animation, so the box can be opened at once.
	/// </summary>
	public void BuyShuriken(ShurikenData data)
	{
		if (!isLock)
		{
			this.data = data;
			Refresh();
			Icon.visible = false;
			SetBox(BoxType.Buy);
			main.MergeHelper.AddOpenBox(this);
		}
	}

	/// <summary>
	/// Skips the box: the icon is shown at once and only BuyAction plays.
	/// </summary>
	public void QuickBuyShuriken(ShurikenData data)
	{
		if (!isLock)
		{
			BackGround2.visible = false;
			BackGround.visible = true;
			this.data = data;
			Refresh();
			Icon.visible = true;
			BuyAction.Play();
		}
	}

	private void SetBox(BoxType type)
	{
		switch (type)
		{
		case BoxType.Nromal:
			Box.url = "ui://qf7u6hrxse1q2g";
			break;
		case BoxType.HeighLv:
			Box.url = "ui://qf7u6hrxj2hubq";
			break;
		case BoxType.Buy:
			Box.url = "ui://qf7u6hrxj2hubr";
			break;
		}
		Box.alpha = 1f;
		Box.visible = true;
	}

	private void dropEnd()
	{
	}

	/// <summary>
	/// Shows the empty background in place of the icon; the lock state is left alone.
	/// </summary>
	public void RemoveData()
	{
		data = null;
		Icon.visible = false;
		Back.visible = false;
		BackGround2.visible = true;
		BackGround.visible = false;
	}

	/// <summary>
	/// Looks up each child by name and hides it; Box ignores touches, so box clicks reach the
	/// BackGround2 handler instead.
	/// </summary>
	private void init(Main main, GComponent slot, int index)
	{
		Icon = slot.GetChild("DartsIcon").asLoader;
		Icon.visible = false;
		Icon2 = slot.GetChild("DartsIcon2").asLoader;
		Icon2.visible = false;
		Back = slot.GetChild("DartsBack").asLoader;
		Back.visible = false;
		Clip = slot.GetChild("n10").asMovieClip;
		Clip.visible = false;
		Box = slot.GetChild("DartsBox").asLoader;
		Box.touchable = false;
		Box.alpha = 0.001f;
		Trash = slot.GetChild("DartsTrash").asLoader;
		Trash.visible = false;
		BackGround = slot.GetChild("Dartsbg").asLoader;
		BackGround.visible = false;
		BackGround2 = slot.GetChild("Dartsbg2").asLoader;
		BackGround2.visible = true;
		ActionGroup = slot.GetChild("n24").asGroup;
		ActionGroup.visible = false;
		DropOff = slot.GetTransition("t0");
		BoxAction = slot.GetTransition("t1");
		MergeAction = slot.GetTransition("t2");
		BuyAction = slot.GetTransition("t3");
		OpenBoxEndAction = slot.GetTransition("t4");
		// Calls mergeActionMiddle at the "d1" label of the merge transition.
		MergeAction.SetHook("d1", mergeActionMiddle);
		Lock = slot.GetChild("DartsLock").asLoader;
		LockText = Lock.component.GetChild("useknife_n").asTextField;
		LockText.text = "LV." + findUnlockLv();
		Golds = slot.GetChild("n38").asGroup;
		Golds.visible = false;
	}

	/// <summary>
	/// Locking also drops the slot's data; unlocking only hides the lock and brings nothing back.
	/// </summary>
	public void SetLock(bool isLock)
	{
		this.isLock = isLock;
		Lock.visible = isLock;
		if (isLock)
		{
			LockText.text = "LV." + findUnlockLv();
			RemoveData();
		}
	}

	/// <summary>
	/// Returns the 1-based player level whose knife_slot first reaches this slot's index, minus one
	/// for VIP players. E.g. non-VIP index 3 and first match at list position 4 gives "LV.5"; with
	/// no match it returns the table's size.
	/// </summary>
	private int findUnlockLv()
	{
		List<PlayerExp> list = DataHelper.Instance.FindAllExpData();
		int count = list.Count;
		bool isVIP = DataManger.Instance.GetBool(DataManger.DataKey.VIP, defaultValue: false);
		int neededSlots = ((!isVIP) ? index : (index - 1));
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i].knife_slot >= neededSlots)
			{
				return i + 1;
			}
		}
		return count;
	}

	/// <summary>
	/// Lights the clip only for a loose, unboxed shuriken of the given level; in every other case
	/// the clip keeps its current state.
	/// </summary>
	public void ShowClip(int level)
	{
		if (data != null && !data.isInSquare && !isShowBox)
		{
			Clip.visible = level == data.level;
		}
	}

	public void HideClip()
	{
		Clip.visible = false;
	}
}
