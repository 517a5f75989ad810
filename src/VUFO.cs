/*
 * Sells one randomly chosen bonus, either extra earnings-up time or four lucky boxes, for a video
 * ad or for diamonds. SetContent picks the bonus type and sets the ad button's state. Both buy
 * paths go through getReward, leave the dialog, and record analytics and a mission count. At
 * tutorial step 13 the bonus is fixed to boxes, and the ad button grants it without an ad and
 * advances the tutorial. LockBtn briefly blocks repeated clicks while leaving the close button
 * usable.
 */
using System;
using FairyGUI;
using yX.Cs;
using System.Collections;
using UnityEngine;

public class VUFO : Dialog
{

	public GButton CloseBtn;

	public GComponent EeringsUp;
	public GComponent KnifeBox;

	public GButton BuyWithADBtn;
	public GButton BuyBtn;



	/// <summary>
	/// Bonus picked in SetContent; getReward and the analytics labels read it.
	/// </summary>
	private RewardType type;

	public enum RewardType{
		EaringsUp,
		Box
	}
    public override void InitItems()
    {
        base.InitItems();

		UIMangerBase<UIManger>.Instance.GDHelper.AddDiamondText(FindObject("UFOPay").asCom.GetChild("Pay_n").asTextField, true);
		UIMangerBase<UIManger>.Instance.GDHelper.AddGoldText(FindObject("UFOGold").asCom.GetChild("MainGold_t").asTextField);

		CloseBtn = FindObject("UFOClose").asButton;
		CloseBtn.onClick.Add(() => { if (BackLock)return; UIMangerBase<UIManger>.Instance.GoBack(); });

		EeringsUp = FindObject("UFO_EaringCoins").asCom;
		KnifeBox = FindObject("UFO_EaringBox").asCom;

		BuyWithADBtn = FindObject("UFO_BT_WatchADS").asButton;
		BuyWithADBtn.onClick.Add(BuyWithAD);

		BuyBtn = FindObject("UFO_BT_jewel").asButton;
		BuyBtn.onClick.Add(Buy);

		BuyBtn.GetChild("BTSpin_Jewel_t").asTextField.text = string.Empty + GameParameter.UFODiamondPrice;
    }

	public void BuyWithAD()
	{
		if (BackLock)
			return;
		
		// At tutorial step 13 no real ad is shown; the reward is granted directly and the tutorial
		// moves on.
		if (SingletonObj<TutorialManger>.Instance.Step == 13)
		{
			VideoClose(string.Empty);
			SingletonObj<TutorialManger>.Instance.Next();
			StartCoroutine(LockBtn());
			return;
		}

		if (Application.platform == RuntimePlatform.WindowsEditor)
			VideoClose(string.Empty);
		else
		{
			SingletonObj<GameManger>.Instance.ShowAD(VideoClose,VideoSkip);
			StartCoroutine(LockBtn());
		}

	}

	public override void SecondUpdate()
	{
		base.SecondUpdate();
		// Polls while the ad button is gray so that it lights up again once an ad becomes ready.
		if(BuyWithADBtn.grayed)
		{
			if(DoodlePlatform.IsVideoAdsReady()){
				setBtnState(false);
			}
		}
	}

	private void setBtnState(bool isGray)
	{
		if (isGray)
		{
			
			BuyWithADBtn.GetChild("Member_Watch_effbg").visible = false;
			BuyWithADBtn.grayed = true;
		}else{
			
			BuyWithADBtn.GetChild("Member_Watch_effbg").visible = true;
			BuyWithADBtn.grayed = false;
		}

	}
	public void VideoClose(string t)
	{
		// Runs after the ad finishes: updates the button, grants the bonus, leaves the dialog and
		// logs it.
		setBtnState(!DoodlePlatform.IsVideoAdsReady());
		getReward();
		UIMangerBase<UIManger>.Instance.GoBack();
		SingletonYx<FlurryLogger>.Instance.Balloon(type + "_ad");
		SingletonYx<FlurryLogger>.Instance.Ad_Video("Balloon");
		SingletonYx<FlurryLogger>.Instance.Ad_Video("Total");
		UIMangerBase<UIManger>.Instance.UI<VMission>().AddConut(TaskStatistics.TaskType.Balloon,1);
	}

	public void VideoSkip(string type)
	{
		setBtnState(!DoodlePlatform.IsVideoAdsReady());
	}
	
	public void Buy()
	{
		if (BackLock)
			return;
		if (UIMangerBase<UIManger>.Instance.UI<Main>().CostDiamond(GameParameter.UFODiamondPrice, Main.SenderType.Balloon))
		{
			StartCoroutine(LockBtn());
			UIMangerBase<UIManger>.Instance.UI<VMission>().AddConut(TaskStatistics.TaskType.Balloon,1);
			// The diamond button stays untouchable until the next SetContent.
			BuyBtn.touchable = false;

			getReward();

			UIMangerBase<UIManger>.Instance.GoBack();
			SingletonYx<FlurryLogger>.Instance.Balloon(type + "_diamond");
		}

	}


	/// <summary>
	/// Disables every child for about half a second of frame time, keeping only the close button
	/// usable.
	/// </summary>
	private IEnumerator LockBtn(){
		
		DisableChildrenTouch();
		CloseBtn.touchable = true;
		float time = 0.5f;
		while(time > 0){
			time -= Time.deltaTime;
			yield return null;
		}
		EnableChildrenTouch();
	}
	
	private void getReward()
	{
		switch (type)
		{
			case RewardType.Box:
				int boxCount = DataManger.Instance.GetInt(DataManger.DataKey.ShurikenBoxCount, 0);
				// Adds four boxes to the stored count and flags the main screen to play its box
				// effect.
				DataManger.Instance.SetInt(DataManger.DataKey.ShurikenBoxCount, boxCount + 4);
				UIMangerBase<UIManger>.Instance.UI<Main>().isNeedPlayLuckBox = true;
				break;
			case RewardType.EaringsUp:
				// Adds 60 to the earnings-up time and flags the main screen to play its effect.
				SingletonObj<GameClock>.Instance.AddEaringsUpTime(60);
				UIMangerBase<UIManger>.Instance.UI<Main>().isNeedPlayEaringsUp = true;
				break;
		}
	}

    public override void SetContent()
    {
        base.SetContent();
		EnableChildrenTouch();
		SingletonObj<SoundManager>.Instance.PlayingSound("popup");
		// Range(0, 2) excludes 2, so the cast gives EaringsUp or Box with equal chance; tutorial
		// step 13 forces Box.
		type = SingletonObj<TutorialManger>.Instance.Step == 13 ? RewardType.Box : (RewardType)UnityEngine.Random.Range(0, 2);
		EeringsUp.visible = type == RewardType.EaringsUp;
		KnifeBox.visible = type == RewardType.Box;

		if (SingletonObj<TutorialManger>.Instance.Step == 13)
		{
			// The tutorial uses controller page 1 and an active button; otherwise page 0 is used,
			// with the gray state based on ad readiness.
			BuyWithADBtn.GetController("c1").selectedIndex = 1;
			setBtnState(false);
		}
		else
		{
			BuyWithADBtn.GetController("c1").selectedIndex = 0;
			setBtnState(!DoodlePlatform.IsVideoAdsReady());
		}
		BuyBtn.touchable = true;

    }


}
