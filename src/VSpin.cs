/*
 * Runs a six-cell looping reward wheel, drawn as a horizontally scrolling virtual list, that the
 * player pays for with a video ad or with diamonds. Ad draws are limited by a stored
 * remaining-draw count. Both payment paths pick a weighted reward with GetRwardIndex, keep it in
 * CurrentReward, work out a scroll distance from the current stop Index, and start the Spin
 * coroutine. Spin locks input and back navigation while it eases the list and the light
 * transition. It then snaps to the winning cell and hands CurrentReward to GetReward, which fills
 * and shows the reward popup and clears the pending reward.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;
using yX.Cs;

public class VSpin : Dialog
{

	public GButton CloseBtn;
	public GButton WatchADBtn;
	public GButton DiamondBuyBtn;
	public GTextField DiamondPriceText;

	/// <summary>
	/// Reward tables for the two payment paths, loaded on first use and reused for every later
	/// spin.
	/// </summary>
	private List<jalriNor.Excel.Reward> AdRewards;
	private List<jalriNor.Excel.Reward> DiamondRewards;


	private GList spinList;
	/// <summary>
	/// Reward picked by the last draw; set before Spin starts and cleared by GetReward once the
	/// popup is shown, so null means nothing is pending.
	/// </summary>
	private jalriNor.Excel.Reward CurrentReward;

	private Controller controller;

	private GTextField AdCountText;


	/// <summary>
	/// Length in seconds of the scrolling phase of Spin.
	/// </summary>
	private static float SpinTime = 6f;
	/// <summary>
	/// Loader URLs for the six cells, indexed by list item index in RenderListItem; the length must
	/// match the six items set on the list.
	/// </summary>
	public static string[] urls = new string[]{ "ui://qf7u6hrxk5tefx", "ui://qf7u6hrxk5tefv", "ui://qf7u6hrxk5tefu", "ui://qf7u6hrxk5teft", "ui://qf7u6hrxk5tefz", "ui://qf7u6hrxk5tefy" };

	/// <summary>
	/// Scroll position that puts cell 1 at the stop point; computed once in SetContent and used as
	/// the base for every snap at the end of Spin.
	/// </summary>
	public float InitPos;
	public float PerCellWidth;

	private Transition lightAction;
	/// <summary>
	/// 1-based cell the wheel rests on; reset to 1 on every SetContent and used to work out how far
	/// the next spin must scroll.
	/// </summary>
	public int Index = 1;
	private int i = 1;

	/// <summary>
	/// True while Spin runs; close, WatchAD and BuySpin all return early on it, so a second spin
	/// cannot start.
	/// </summary>
	private bool isInSpinning;

    public override void InitItems()
    {
        base.InitItems();

		UIMangerBase<UIManger>.Instance.GDHelper.AddDiamondText(FindObject("SpinPay").asCom.GetChild("Pay_n").asTextField, true);
		UIMangerBase<UIManger>.Instance.GDHelper.AddGoldText(FindObject("SpinGold").asCom.GetChild("MainGold_t").asTextField);

		CloseBtn = FindObject("SpinClose").asButton;
		// Closing is ignored while back navigation is locked or a spin is running.
		CloseBtn.onClick.Add(() => { if (BackLock)return; if(!isInSpinning)UIMangerBase<UIManger>.Instance.GoBack(); });

		WatchADBtn = FindObject("SpinBTWatchADS").asButton;
		WatchADBtn.onClick.Add(WatchAD);
		AdCountText = WatchADBtn.GetChild("BTSpin_WatchADS_t").asTextField;

		DiamondBuyBtn = FindObject("SpinBTJewel").asButton;
		DiamondBuyBtn.onClick.Add(BuySpin);

		spinList = FindObject("n12").asList;
		// The looping virtual list repeats its content every six cells, so the wheel can keep
		// scrolling past the last cell; the spin distances depend on this.
		spinList.SetVirtualAndLoop();
		// Only code moves the wheel; the player cannot drag it.
		spinList.touchable = false;
		spinList.itemRenderer = RenderListItem;

		spinList.numItems = 6;

		DiamondPriceText = DiamondBuyBtn.GetChild("BTSpin_Jewel_t").asTextField;
		DiamondPriceText.text = string.Empty + GameParameter.SpinDiamondPrice;

		controller = Self.GetController("c1");
		lightAction = Self.GetTransition("t2");
		lightAction.timeScale = 2f;
		// The light transition starts paused here; Spin later drives its speed through timeScale.
		lightAction.SetPaused(true);


    }

	private void RenderListItem(int index, GObject obj)
	{
		obj.SetPivot(0.5f, 0.5f);
		obj.asCom.GetChild("n4").asLoader.url = urls[index];
	}


	public void Update()
	{
		// A applies the same offset used to derive InitPos (65 is half of the 130-unit cell), and
		// D advances one cell plus the column gap.
		if (Input.GetKeyDown(KeyCode.A))
		{
			spinList.scrollPane.SetPosX(spinList.scrollPane.posX - spinList.viewWidth / 2f + 65, false);
		}
		if (Input.GetKeyDown(KeyCode.D))
		{
			spinList.scrollPane.SetPosX(spinList.scrollPane.posX + 130 + spinList.columnGap, false);
		}
	}

	public override void SecondUpdateByShowing()
	{
		base.SecondUpdateByShowing();
	}

    public override void SetContent()
    {
        base.SetContent();

		// Re-enables all children in case a spin left them disabled, then keeps the list
		// untouchable.
		EnableChildrenTouch();

		spinList.touchable = false;

		lightAction.timeScale = 1f;

		SingletonObj<SoundManager>.Instance.PlayingSound("popup");

		// Waits one frame, then grants a reward that GetReward skipped earlier because the dialog
		// was not visible; if nothing is pending, GetReward does nothing.
		StartCoroutine(DelayGetReward());

		WatchADBtn.grayed = false;
		WatchADBtn.touchable = true;

		// Controller page 0 is used in the Windows editor or when a video ad is ready, and page 1
		// otherwise; page 1 is also forced below when no ad draws remain.
		if(Application.platform == RuntimePlatform.WindowsEditor){
			controller.selectedIndex = 0;
		}else{
			controller.selectedIndex = DoodlePlatform.IsVideoAdsReady() ? 0 : 1;
		}

		// Remaining ad draws, which default to the maximum when never stored; VideoClose counts
		// them down.
		int adCount = DataManger.Instance.GetInt(DataManger.DataKey.SpinAdTimes, GameParameter.SpinADMaxCount);

		if (adCount <= 0)
		{
			controller.selectedIndex = 1;
		}
		else
		{
			AdCountText.text = "DRAW (" + adCount + "/" + GameParameter.SpinADMaxCount + ")";
		}

		// Runs only while InitPos is still 0. The modulo keeps the value within one six-cell
		// cycle: with a gap of 10 a cycle is 840, so a raw 900 becomes 60.
		if (InitPos == 0f)
		{
			PerCellWidth = 130 + spinList.columnGap;
			InitPos = spinList.scrollPane.posX - spinList.viewWidth / 2f + 65;
			InitPos = (int)InitPos % (int)(PerCellWidth * 6);
		}
		// Every show starts at cell 1, matching Index.
		spinList.scrollPane.SetPosX(InitPos,false);
		Index = 1;
	}

	/// <summary>
	/// Repeats the ad-button and draw-count part of SetContent without moving the wheel.
	/// </summary>
	public void Refresh()
	{
		WatchADBtn.grayed = false;
		WatchADBtn.touchable = true;

		if(Application.platform == RuntimePlatform.WindowsEditor){
			controller.selectedIndex = 0;
		}else{
			controller.selectedIndex = DoodlePlatform.IsVideoAdsReady() ? 0 : 1;
		}

		int adCount = DataManger.Instance.GetInt(DataManger.DataKey.SpinAdTimes, GameParameter.SpinADMaxCount);

		if (adCount <= 0)
		{
			controller.selectedIndex = 1;
		}
		else
		{
			AdCountText.text = "DRAW (" + adCount + "/" + GameParameter.SpinADMaxCount + ")";
		}
	}

	public void WatchAD()
	{
		if (BackLock)
			return;

		if (isInSpinning)
			return;
		int adCount = DataManger.Instance.GetInt(DataManger.DataKey.SpinAdTimes, GameParameter.SpinADMaxCount);

		// No draws left means the click is ignored; in the Windows editor the ad is skipped and
		// the reward path runs at once.
		if (adCount <= 0)
		{
			return;
		}
		if (Application.platform == RuntimePlatform.WindowsEditor)
			VideoClose(string.Empty);
		else
			SingletonObj<GameManger>.Instance.ShowAD(VideoClose,VideoSkip);
	}

	/// <summary>
	/// Runs after the ad finishes: logs the view, draws a weighted reward, spends one ad draw and
	/// starts the spin.
	/// </summary>
	public void VideoClose(string type)
	{
		SingletonYx<FlurryLogger>.Instance.Ad_Video("Spin");
		SingletonYx<FlurryLogger>.Instance.Ad_Video("Total");
		if (AdRewards == null)
			AdRewards = DataHelper.Instance.FindSpinReward("ad_slot");

		// GetRwardIndex returns a 0-based index; adding 1 turns it into the 1-based cell numbering
		// used by Index and by the snap in Spin.
		int rewardIndex = GetRwardIndex(AdRewards) + 1;

		CurrentReward = AdRewards[rewardIndex - 1];

		// Distance in cells from the current cell to the target plus one full turn, so it is
		// always positive: from Index 5 to cell 2 gives 2+6-5=3 cells.
		float offset = (rewardIndex + 6 - Index) * PerCellWidth;
		Index = rewardIndex;

		int adCount = DataManger.Instance.GetInt(DataManger.DataKey.SpinAdTimes, GameParameter.SpinADMaxCount);

		adCount--;


		// The count is saved before the spin starts, so the draw is spent even if the spin is
		// interrupted.
		DataManger.Instance.SetInt(DataManger.DataKey.SpinAdTimes, adCount);

		// At zero the button stays gray and untouchable; otherwise it is gray only while no new ad
		// is ready.
		if (adCount <= 0)
		{
			setBtnState(true);
			WatchADBtn.touchable = false;
		}else
		{
			setBtnState(!DoodlePlatform.IsVideoAdsReady());
		}

		AdCountText.text = "DRAW (" + adCount + "/" + GameParameter.SpinADMaxCount + ")";

		StartCoroutine(Spin(offset));

		UIMangerBase<UIManger>.Instance.UI<VMission>().AddConut(TaskStatistics.TaskType.Spin, 1);
		SingletonYx<FlurryLogger>.Instance.Spin("spin_ad");
	}

	public void VideoSkip(string type)
	{
		setBtnState(!DoodlePlatform.IsVideoAdsReady());
	}

	public void BuySpin()
	{
		if (BackLock)
			return;
		// Also refused while the close transition plays. The reward is drawn only after
		// CostDiamond reports that the diamonds were taken.
		if (CloseAction.playing)
			return;

		if (isInSpinning)
			return;

		if (UIMangerBase<UIManger>.Instance.UI<Main>().CostDiamond(GameParameter.SpinDiamondPrice, Main.SenderType.Spin))
		{
			if (DiamondRewards == null)
				DiamondRewards = DataHelper.Instance.FindSpinReward("diamond_slot");
			
			int rewardIndex = GetRwardIndex(DiamondRewards) + 1;

			CurrentReward = DiamondRewards[rewardIndex - 1];

			// Same cell-distance rule as the ad path.
			float offset = (rewardIndex + 6 - Index) * PerCellWidth;
			Index = rewardIndex;

			StartCoroutine(Spin(offset));
			SingletonYx<FlurryLogger>.Instance.Spin("spin_diamond");
			UIMangerBase<UIManger>.Instance.UI<VMission>().AddConut(TaskStatistics.TaskType.Spin, 1);
		}
	}


	/// <summary>
	/// length is the scroll distance to the target cell. Three extra six-cell turns are added, so
	/// with a 140-unit cell a 3-cell length gives 420 + 2520 = 2940 units of travel.
	/// </summary>
	public IEnumerator Spin(float length)
	{
		if(CloseAction.playing)
			yield break;
		DisableChildrenTouch();
		isInSpinning = true;
		BackLock = true;
		float start = spinList.scrollPane.posX;
		float end = start + length + 6 * PerCellWidth * 3;

		// The light transition speeds up from 1 to 10 over the first half of SpinTime and slows
		// back to 1 over the second half.
		float actionstart = 1;
		float actionEnd = 10;
		double time = 0;
		float timeScale = 0;
		float x = 0;

		SingletonObj<SoundManager>.Instance.PlayingSoundLoop("spin");

		// time accumulates deltaTime each frame, and the position follows an ease-in-out curve
		// from start to end.
		while (time < SpinTime)
		{
			time += Time.deltaTime;
			x = BezierCurve.easeInOutQuad(start, end, (float)time / SpinTime);
			spinList.scrollPane.SetPosX(x, false);

			if (time < SpinTime / 2f)
				timeScale = BezierCurve.easeInOutExpo(actionstart, actionEnd, (float)time * 2f / SpinTime);
			else
				timeScale = BezierCurve.easeInOutExpo(actionEnd, actionstart, (float)time * 2f / SpinTime - 1);


			lightAction.timeScale = timeScale;
			yield return null;
		}

		// Snaps to the exact position of cell Index measured from InitPos, so the eased loop
		// cannot leave the wheel between cells; the looping list shows the same cell there.
		spinList.scrollPane.SetPosX(InitPos + (Index - 1) * PerCellWidth, false);
		SingletonObj<SoundManager>.Instance.StopSoundLoop("spin");
		// Half-second pauses before the popup and again before input returns; the lock is held
		// over both.
		yield return new WaitForSeconds(0.5f);

		GetReward();
		lightAction.timeScale = 1f;
		yield return new WaitForSeconds(0.5f);

		isInSpinning = false;
		BackLock = false;
		EnableChildrenTouch();
		spinList.touchable = false;
	}


	private IEnumerator DelayGetReward()
	{
		yield return null;
		GetReward();
	}
	public void GetReward()
	{
		// Nothing is granted when no reward is pending or the dialog is hidden; in the hidden case
		// CurrentReward stays set for DelayGetReward on the next show.
		if (CurrentReward == null || !Self.visible)
			return;
		
		VRewardPropup dialog = UIMangerBase<UIManger>.Instance.UI<VRewardPropup>();



		switch (CurrentReward.item_id)
		{
			// Booster rewards pay base gold per second times a duration: 14400 s is 4 hours, and
			// Booster_02 uses 86400 s for 24 hours; the other cases pass item_min.
			case "Booster_01":
				BigNumber number = CalculateMoneyHelper.GetBaseGoldPerSec();
				dialog.SetReward(VRewardPropup.RewardType.Gold, number.Times(14400d), Main.SenderType.Spin,
								 "4 HOUR EARNINGS");
				break;
			case "Lucky_Box":
				dialog.SetReward(VRewardPropup.RewardType.Box, CurrentReward.item_min, Main.SenderType.Spin);
				break;
			case "Diamond":
				dialog.SetReward(VRewardPropup.RewardType.Diamond, CurrentReward.item_min, Main.SenderType.Spin);
				break;
			case "Profit_01":
				dialog.SetReward(VRewardPropup.RewardType.Earings, CurrentReward.item_min, Main.SenderType.Spin);
				break;
			case "Booster_02":
				BigNumber number1 = CalculateMoneyHelper.GetBaseGoldPerSec();
				dialog.SetReward(VRewardPropup.RewardType.Gold, number1.Times(86400d), Main.SenderType.Spin,
								 "24 HOUR EARNINGS");
				break;
			case "Speed_Up":
				dialog.SetReward(VRewardPropup.RewardType.SpeedUp, CurrentReward.item_min, Main.SenderType.Spin);
				break;
		}
		UIMangerBase<UIManger>.Instance.Show<VRewardPropup>();
		CurrentReward = null;
	}

	/// <summary>
	/// Gray also hides the button's glow effect child.
	/// </summary>
	private void setBtnState(bool isGray)
	{
		if (isGray)
		{
			
			WatchADBtn.GetChild("Member_Watch_effbg").visible = false;
			WatchADBtn.grayed = true;
		}else{
			
			WatchADBtn.GetChild("Member_Watch_effbg").visible = true;
			WatchADBtn.grayed = false;
		}

	}

	/// <summary>
	/// Weighted random pick: an entry with a larger weight gets a proportionally wider range of the
	/// random number.
	/// </summary>
	public int GetRwardIndex(List<jalriNor.Excel.Reward> Rewards){
		int totalWeight = 0;
		for (int i = 0; i < Rewards.Count; i++)
		{
			totalWeight += Rewards[i].weight;
		}
		// random lies in 0..totalWeight-1, and subtracting each weight in turn finds the range
		// that holds it. With weights 5, 3, 2 and random 6: 6-5=1, then 1-3=-2, so index 1.
		int random = UnityEngine.Random.Range(0, totalWeight);
		int index = 0;
		for (index = 0; index < Rewards.Count; index++)
		{
			random -= Rewards[index].weight;
			if (random < 0)
				break;
		}
		return index;
	}
}
