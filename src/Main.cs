/*
 * Runs the main merge screen. It wires FairyGUI buttons to their panels, keeps the gold and
 * diamond balances, buys knives into empty slots, and animates feedback such as experience bars,
 * particles, a hint hand and flash banners. InitItems must run first: it looks up the widgets,
 * loads the knife list and creates the merge, drag, buff and top-bar helpers that Update and the
 * other methods use. Gold earned by knives piles up frame by frame in NeedAddGold during Update,
 * and AddGoldForCut moves it into the balance. LateUpdate saves the balance about once a second.
 * Purchases use the price list built by InitBestPrice and shown by RefreshBuyBtn, and SecondUpdate
 * refreshes the tip markers and button states.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FairyGUI;
using jalriNor;
using jalriNor.Cs;
using jalriNor.Excel;

public class Main : View
{
	[HideInInspector]
	public MergeHelper MergeHelper;
	[HideInInspector]
	public DragHelper DragHelper;
	[HideInInspector]
	public BuffHelper BuffHelper;
	[HideInInspector]
	public TopBar TopBar;
	/// <summary>
	/// The knife list loaded in InitItems. AddShuriken appends to it, SaveShurikens persists it,
	/// and RefreshSecondGold and RefreshMergeProgress read it.
	/// </summary>
	[HideInInspector]
	public List<ShurikenData> Shurikens;

	public GButton BuyBtn;
	public GButton SpeedUpBtn;
	public GButton ShopBtn;
	public GButton UpgradeBtn;
	public GButton DiamondBtn;
	public GButton PlayGameBtn;
	public GButton BalloonBtn;
	public GButton SpinBtn;
	public GButton VIPBtn;
	public GButton DailyBtn;
	public GButton MiniGameBtn;
	public GButton TimeWarpBtn;
    public GButton MissionBtn;

    GImage FreeTip;
	GImage UpGradeTip;
    GImage MissionTip;
	GImage SpinFreeTip;
	GImage DailyTip;
	GComponent SuperCutTip;
	public GTextField SecondGoldText;
	public GTextField SuperCutTimeText;

	public GLoader BuyBtnIcon;
	public GTextField BuyBtnNum;

	/// <summary>
	/// Candidate purchase offers. InitBestPrice fills this list and getBestPrice2 picks currentBest
	/// from it, which the buy button shows and charges.
	/// </summary>
	List<BestPrice> bestPrices;
	BestPrice currentBest;

	public BigNumber SecondGold = new BigNumber();
	/// <summary>
	/// The spendable gold balance. TotalGold grows with every gain but is never reduced by
	/// spending.
	/// </summary>
	BigNumber allGold = new BigNumber();
	public BigNumber TotalGold = new BigNumber();

	Transition goldAction;

	Transition BalloonAction;
	
	Transition MiniGameBtnAction;

	GComponent flashRoot;
	GGroup speedUp;
	GGroup earningUp;
	GGroup luckBox;
	public bool isNeedPlaySpeedUp;
	public bool isNeedPlayEaringsUp;
	public bool isNeedPlayLuckBox;
	Transition flashAction;
	Transition flashAction2;

	GGroup mergeProgressGroup;
	GLoader currentknifeIcon;
	GLoader nextKnifeIcon;
	GTextField mergeProgress;
	GProgressBar mergeProgressBar;

	GGraph ParticleGraph;
	Vector3 particleEndPos;
	Vector3 IconSize;
	ParticleSystem[] particles;
	float particleActionTime = 0.5f;

	/// <summary>
	/// Gold earned but not yet credited. Update adds a per-frame share to it, and AddGoldForCut
	/// moves it into the balance and resets it.
	/// </summary>
	public BigNumber NeedAddGold = new BigNumber();
	public BigNumber NeedAddGoldPerFrame = new BigNumber();
	GObject expRoot;
	GObject turn;
	GImage hand;
	Controller VIPController;

	GLoader background;

	public bool MergeLock;
	#region Action Value
	/// <summary>
	/// Holds the running experience-bar animation and its target fill, so a new call can finish the
	/// old one first.
	/// </summary>
	Coroutine expActionCoroutine;
	float expEnd;
	int particleIndex;
	#endregion
	/// <summary>
	/// Tags the source of a gold or diamond change. AddDiamond and AddDiamondSample log its name,
	/// and AddDiamond and CostDiamond pass it to the logger as a string.
	/// </summary>
	public enum SenderType
	{
		GrassCut,
		Achievement,
		BuyTime,
		LevelUp,
		Offline,
		Purchase,
		Spin,
		SpeedX2,
		Shop,
		VIP,
		FreeUpGrade,
		Balloon,
        Delete,
		FreeDrop,
		BoxDrop,
		Offer,
		BuyKnife,
		Daily,
		MiniGame,
	}
	/// <summary>
	/// How a knife was obtained. AddShuriken treats only FreeDrop differently: it skips the mission
	/// count.
	/// </summary>
	public enum AddKnifeType
	{
		Buy,
		FreeDrop,
		BoxDrop,
		AdFree,
	}

	/// <summary>
	/// Number of usable knife slots. It starts from GameParameter.MaxSlot and RefreshMaxSlot
	/// recomputes it from the player's level and VIP state.
	/// </summary>
	public static int MaxLocation = GameParameter.MaxSlot;
	int balloonPlayCount = 0;
	Coroutine diamondScroll;
	int startDiamond;
	int endDiamond;
	float diaScrollTime = 0.5f;


    /// <summary>
    /// Background image per player level, indexed by level minus one (level 1 is bg3, level 5 is
    /// bg3_2). The 60 entries cover levels 1 to 60.
    /// </summary>
    public static string[] Bg_Names =
    {
        "bg3","bg3","bg3","bg3",
        "bg3_2", "bg3_2", "bg3_2", "bg3_2",
        "bg3_3", "bg3_3", "bg3_3",
		"bg3_4", "bg3_4",  "bg3_4",
		"bg3_5", "bg3_5", "bg3_5_2", "bg3_5_2",
		"bg3_6","bg3_6","bg3_6_2","bg3_6_2","bg3_6_3","bg3_6_3",
        "bg3_7", "bg3_7", "bg3_7", "bg3_7", "bg3_7_2", "bg3_7_2","bg3_7_2",
        "bg3_7_2","bg3_7_2","bg3_7_2","bg3_7_2","bg3_7_2","bg3_7_2","bg3_7_2",
        "bg3_7_2","bg3_7_2","bg3_7_2","bg3_7_2","bg3_7_2","bg3_7_2","bg3_7_2",
        "bg3_7_2","bg3_7_2","bg3_7_2","bg3_7_2","bg3_7_2","bg3_7_2","bg3_7_2",
        "bg3_7_2","bg3_7_2","bg3_7_2","bg3_7_2","bg3_7_2","bg3_7_2","bg3_7_2",
        "bg3_7_2"
    };

	/// <summary>
	/// Looks up the widgets and hooks up the button handlers. RefreshMergeProgress is called only
	/// after Shurikens and the progress widgets are assigned, because it reads both.
	/// </summary>
	public override void InitItems()
	{
		turn = FindObject("turn");
		hand = FindObject("n355").asImage;
		hand.visible = false;
		Shurikens = ShurikenData.GetShurikens();
		MergeHelper = new MergeHelper(this);
		// Cancelling first keeps a repeated call from queuing two slot-position updates. The 0.1
		// second delay lets the helpers finish before positions are computed.
		CancelInvoke("UpdateSlotList");
		Invoke("UpdateSlotList", 0.1f);
		BuffHelper = new BuffHelper(this);
		DragHelper = new DragHelper(this);
		TopBar = new TopBar(this);
		allGold = new BigNumber();
		TotalGold = new BigNumber();
		BuyBtn = FindObject("BTBuyDarts").asButton;
		BuyBtn.onClick.Add(BuyShuriken);

		BuyBtnIcon = BuyBtn.GetChild("BuyDarts_D").asLoader;
		BuyBtnNum = BuyBtn.GetChild("BuyDarts_n").asTextField;
		mergeProgress = FindObject("knifebar_t").asTextField;
		mergeProgressGroup = FindObject("n328").asGroup;
		currentknifeIcon = FindObject("n326").asLoader;
		nextKnifeIcon = FindObject("n327").asLoader;
		mergeProgressBar = FindObject("n325").asProgress;
		RefreshMergeProgress();

		flashRoot = FindObject("n307").asCom;
		flashRoot.visible = false;
		speedUp = flashRoot.GetChild("n11").asGroup;
		earningUp = flashRoot.GetChild("n19").asGroup;
		luckBox = flashRoot.GetChild("n14").asGroup;
		flashAction = flashRoot.GetTransition("t0");
		flashAction.Stop();
		flashAction2 = Self.GetTransition("speedx2_2");
		flashAction2.Stop();
		SpeedUpBtn = FindObject("BTSpeed").asButton;
		SpeedUpBtn.onClick.Add(delegate{
			UIMangerBase<UIManger>.Instance.Show<VSpeed>();
			SingletonYx<FlurryLogger>.Instance.Button("Speed");
			// During tutorial step 10, internal step 4, opening the speed panel advances the
			// tutorial.
			if(SingletonObj<TutorialManger>.Instance.Step == 10 && SingletonObj<TutorialManger>.Instance.InternalStep == 4)
			{
				SingletonObj<TutorialManger>.Instance.Next();
			}
		});
		SuperCutTip = SpeedUpBtn.GetChild("n14").asCom;
		SuperCutTimeText = SuperCutTip.GetChild("n4").asTextField;
					
		BalloonBtn = FindObject("Main_BT_ufo").asButton;
		BalloonBtn.onClick.Add(delegate{
			HideBalloon();
			UIMangerBase<UIManger>.Instance.Show<VUFO>();
			SingletonYx<FlurryLogger>.Instance.Button("Balloon");
		});
		BalloonBtn.visible = false;
		BalloonAction = Self.GetTransition("Eff_MainUFO");

		ShopBtn = FindObject("BTShop").asButton;
		ShopBtn.onClick.Add(delegate {
			UIMangerBase<UIManger>.Instance.Show<VShop>();
			SingletonYx<FlurryLogger>.Instance.Button("Shop");
		});
		FreeTip = ShopBtn.GetChild("dial_free").asImage;
		FreeTip.visible = false;

		UpgradeBtn = FindObject("n339").asButton;
        UpgradeBtn.onClick.Add(delegate {
			// Upgrade, spin and mission buttons do nothing until the tutorial passes steps 17, 15
			// and 12 respectively. Their controllers or visibility are set to match below.
			if(SingletonObj<TutorialManger>.Instance.Step <= 17)
			{
				return;
			}
			UIMangerBase<UIManger>.Instance.Show<VUpgrade>(); 
			SingletonYx<FlurryLogger>.Instance.Button("Upgrade");
		});
		if(SingletonObj<TutorialManger>.Instance.Step <= 17)
		{
			UpgradeBtn.GetController("c1").selectedIndex = 1;
		}
        UpGradeTip = UpgradeBtn.GetChild("n6").asImage;
        UpGradeTip.visible = false;

		SpinBtn = FindObject("dial").asButton;
        SpinBtn.onClick.Add(delegate {
			if(SingletonObj<TutorialManger>.Instance.Step <= 15)
			{
				return;
			}
			SingletonYx<FlurryLogger>.Instance.Button("Spin");
            UIMangerBase<UIManger>.Instance.Show<VSpin>(); 
        });
		if(SingletonObj<TutorialManger>.Instance.Step <= 15)
		{
			SpinBtn.visible = false;
		}
		SpinFreeTip = SpinBtn.GetChild("dial_free").asImage;

		VIPBtn = FindObject("vip").asButton;
		VIPBtn.alpha = 0;
		VIPBtn.onClick.Add(delegate { });
		VIPController = VIPBtn.GetController("c1");
		TimeWarpBtn = FindObject("timeup").asButton;
		TimeWarpBtn.onClick.Add(delegate {
			SingletonYx<FlurryLogger>.Instance.Button("TimeWarp");
			UIMangerBase<UIManger>.Instance.Show<VTimeWarp>();
		});

		MissionBtn = FindObject("n254").asButton;
		MissionBtn.onClick.Add(delegate {
			if(SingletonObj<TutorialManger>.Instance.Step <= 12)
			{
				return;
			}
			SingletonYx<FlurryLogger>.Instance.Button("Quest");
			UIMangerBase<UIManger>.Instance.Show<VMission>(); 
		});
		if(SingletonObj<TutorialManger>.Instance.Step <= 12)
		{
			MissionBtn.GetController("c1").selectedIndex = 1;
		}
        MissionTip = MissionBtn.GetChild("n2").asImage;
        MissionTip.visible = false;

		DailyBtn = FindObject("n357").asButton;
		DailyBtn.onClick.Add(delegate{
			UIMangerBase<UIManger>.Instance.Show<VDaily>();
			SingletonYx<FlurryLogger>.Instance.Button("Daily");
		});
		DailyBtn.visible = false;
		DailyTip = DailyBtn.GetChild("n2").asImage;
		DailyTip.visible = false;

		MiniGameBtn = FindObject("MiniGamePlay").asButton;
		MiniGameBtn.alpha = 0;
		MiniGameBtn.onClick.Add(delegate{
		});
		RefreshMiniGameBtn();
		MiniGameBtn.visible = false;
		// The mini-game button is revealed after three seconds only when the IsTestA flag is not
		// set.
		if(!DataManger.Instance.GetBool(DataManger.DataKey.IsTestA))
		{
			StartCoroutine(delayShowMiniBtn());
		}
		MiniGameBtnAction = Self.GetTransition("t6");

		SecondGoldText = FindObject("gold_n2").asTextField;
		SecondGoldText.text = SecondGold.ToString() + "/s";
		goldAction = Self.GetTransition("gold_nt");

		UIMangerBase<UIManger>.Instance.GDHelper.AddDiamondText(FindObject("Main_Pay").asCom.GetChild("Pay_n").asTextField, true);
		UIMangerBase<UIManger>.Instance.GDHelper.AddGoldText(FindObject("gold_n").asTextField);

		// Balances are read from saved data into the existing BigNumber instances, so other code
		// holding these references sees the same objects.
		allGold.SetNumber(DataManger.Instance.GetBigNumber(DataManger.DataKey.Gold));
		TotalGold.SetNumber(DataManger.Instance.GetBigNumber(DataManger.DataKey.TotalGold));
		UIMangerBase<UIManger>.Instance.GDHelper.RefreshAllGoldTexts(allGold);

		// Buff changes alter earnings per second, so these events recompute it.
		BuffManger.Instance.OnEaringsUpRefresh += RefreshSecondGold;
		BuffManger.Instance.OnSpeedUpRefresh += RefreshSecondGold;

		ParticleGraph = FindObject("n336").asGraph;
		particles = new ParticleSystem[3];
		// The loaded effect prefab's children become the pooled particle systems used round-robin
		// by PlayParticleAction. They start inactive.
		UnityEngine.Object o = Resources.Load("Prefab/Particle/Eff_exp");
		GameObject p = (GameObject)Instantiate(o);
		p.transform.localPosition = new Vector3(0,0,0);
		ParticleGraph.SetNativeObject(new GoWrapper(p));
		expRoot = FindObject("n337");
		for (int i = 0; i < p.transform.childCount; i++)
		{
			particles[i] = p.transform.GetChild(i).particleSystem;
			particles[i].gameObject.SetActiveRecursively(false);
		}
		BuffManger.Instance.OnAllRefresh += RefreshBuyBtn;
	}
    void UpdateSlotList()
    {
        MergeHelper.UpdatePosition();
    }
	/// <summary>
	/// Sets MergeLock for one second. Each call starts its own coroutine, and the first one to
	/// finish clears the flag.
	/// </summary>
	public void LockMerge()
	{
		StartCoroutine(lockMerge());
	}
	System.Collections.IEnumerator lockMerge()
	{
		MergeLock = true;
		yield return new WaitForSeconds(1);
		MergeLock = false;
	}
	System.Collections.IEnumerator delayShowMiniBtn()
	{
		yield return new WaitForSeconds(3);
		MiniGameBtn.visible = true;
	}
	/// <summary>
	/// Controller index 0 applies before tutorial step 14, internal step 2. After that, index 1
	/// applies.
	/// </summary>
	public void RefreshMiniGameBtn()
	{
		if(SingletonObj<TutorialManger>.Instance.Step < 14 || (SingletonObj<TutorialManger>.Instance.Step == 14 && SingletonObj<TutorialManger>.Instance.InternalStep < 2))
		{
			MiniGameBtn.GetController("c1").selectedIndex = 0;
		}
		else
		{
			MiniGameBtn.GetController("c1").selectedIndex = 1;
		}
	}
	/// <summary>
	/// If an earlier animation is still running, the image is first snapped to that animation's
	/// target. The new animation therefore starts from a finished value instead of a half-filled
	/// one.
	/// </summary>
	public void PlayExpAction(GImage image, float value, float time = 0.5f)
	{
		if(expActionCoroutine != null)
		{
			image.fillAmount = expEnd;
			StopCoroutine(expActionCoroutine);
		}
		expEnd = value;
		expActionCoroutine = StartCoroutine(expAction(image,value,time));
	}

	public void StopExpAction()
	{
		if(expActionCoroutine != null)
		{
			StopCoroutine(expActionCoroutine);
			expActionCoroutine = null;
		}
	}

	/// <summary>
	/// Waits one second, then eases the fill from its current value to the target over the given
	/// time. For example, with time 0.5 the fill reaches the target once t passes 0.5.
	/// </summary>
	IEnumerator expAction(GImage image,float value,float time)
	{
		yield return new WaitForSeconds(1);
		float start = image.fillAmount;
		float end = value;
		float t = 0;
		while(t <= time)
		{
			t += Time.deltaTime;
			image.fillAmount = BezierCurve.easeOutQuad(start, end, t / time);
			yield return null;
		}
		expActionCoroutine = null;
	}

	/// <summary>
	/// Cycles through the three pooled systems (indices 0, 1, 2, then back to 0). Each one is
	/// deactivated, stopped, moved and cleared before reuse, so a system still flying from an
	/// earlier call is restarted.
	/// </summary>
	public void PlayParticleAction(Vector3 startPos)
	{
		ParticleSystem p = particles[particleIndex];
		particleIndex ++;
		if(particleIndex == 3)
		{
			particleIndex = 0;
		}
		p.gameObject.SetActiveRecursively(false);
		p.Stop(true);
		p.transform.position = startPos;
		p.Clear(true);
		p.gameObject.SetActiveRecursively(true);
		StartCoroutine(particleAction(p, startPos));
	}
	/// <summary>
	/// Moves the particle in a straight line from the start to the experience icon's world position
	/// over particleActionTime (0.5 s), facing the target, then stops it there.
	/// </summary>
	IEnumerator particleAction(ParticleSystem p, Vector3 start)
	{
		if(particleEndPos.sqrMagnitude == 0)
		{
			Vector2 screenPos = GRoot.inst.LocalToGlobal(expRoot.position);
			screenPos.y = Screen.height - screenPos.y;
			particleEndPos = Camera.main.ScreenToWorldPoint(screenPos);
		}
		particleEndPos = expRoot.displayObject.gameObject.transform.position;
		p.transform.LookAt(particleEndPos);
		float time = 0;
		p.Play(true);
		while(time < particleActionTime)
		{

			time += Time.deltaTime;
			p.transform.position = Vector3.Lerp(start, particleEndPos, time / particleActionTime);
			yield return null;
		}
		p.transform.position = particleEndPos;
		p.Stop(true);
	}
	public void StopAllParticle()
	{
		for (int i = 0; i < particles.Length; i ++ )
		{
			particles[i].Stop(true);
			particles[i].gameObject.SetActiveRecursively(false);
		}
	}
	/// <summary>
	/// Builds the price list before RefreshBuyBtn reads it, then computes earnings per second.
	/// </summary>
	public override void SetContent()
	{
		base.SetContent();
		InitBestPrice();
		RefreshBuyBtn();
		RefreshSecondGold();
	}

	/// <summary>
	/// Rebuilds the merge slots from the current level's experience data. It rearms the delayed
	/// slot-position update in the same way as InitItems.
	/// </summary>
	public void RefreshMergeList()
	{
		SingletonObj<ShurikenManger>.Instance.DisposeDragShuriken(false);
		int playerLevel = DataManger.Instance.GetInt(DataManger.DataKey.Level, 1, 0);
		PlayerExp expInfo = DataHelper.Instance.FindExpData(playerLevel);
		MergeHelper.RefreshList(expInfo);
		CancelInvoke("UpdateSlotList");
		Invoke("UpdateSlotList", 0.1f);
	}

	public void RefreshMaxSlot()
	{
		int playerLevel = DataManger.Instance.GetInt(DataManger.DataKey.Level, 1, 0);
		PlayerExp expInfo = DataHelper.Instance.FindExpData(playerLevel);
		bool isVIP = DataManger.Instance.GetBool(DataManger.DataKey.VIP, false);
		ShurikenManger.MaxShurikenCut = expInfo.max_knife;
		// VIP players get one extra slot. For example, knife_slot 8 gives MaxLocation 9.
		MaxLocation = isVIP ? expInfo.knife_slot + 1 : expInfo.knife_slot;
	}

	/// <summary>
	/// Resets the play counter and starts the balloon transition. BalloonActionEnd counts each
	/// completion and hides the button when the count reaches three.
	/// </summary>
	public void ShowBalloon()
	{
		balloonPlayCount = 0;
		BalloonBtn.visible = true;
		BalloonAction.Play(BalloonActionEnd);
	}

	public void HideBalloon()
	{
		BalloonBtn.visible = false;
	}

	public void BalloonActionEnd()
	{
		balloonPlayCount++;
		if (balloonPlayCount>=3)
		{
			HideBalloon();
		}
	}

	public void AddExp(int e)
	{
		TopBar.AddExp(e);
	}

	/// <summary>
	/// Sums item_dmg times the EarningsUp buff over the knives that are in the square. While
	/// speed-up is active, it also adds the base gold per second times the same buff, then shows
	/// the total with a "/s" suffix.
	/// </summary>
	public void RefreshSecondGold()
	{
		SecondGold.SetNumber(0);
		for(int i = 0; i < Shurikens.Count; i ++)
		{
			if(Shurikens[i].isInSquare)
			{
				ItemInfo itemInfo = DataHelper.Instance.FindShuriken(Shurikens[i].level);
				BigNumber knifeGoldPerSec = new BigNumber().SetNumber(itemInfo.item_dmg, itemInfo.dmg_unit);
				knifeGoldPerSec.Times(BuffManger.Instance.EarningsUp);
				SecondGold.Add(knifeGoldPerSec);
			}
		}
		if(SingletonObj<GameClock>.Instance.IsSpeedUp)
		{
			BigNumber baseGoldPerSec = CalculateMoneyHelper.GetBaseGoldPerSec();
			baseGoldPerSec.Times(BuffManger.Instance.EarningsUp);
			SecondGold.Add(baseGoldPerSec);
		}

		SecondGoldText.text = SecondGold.ToString() + "/s";
	}

	/// <summary>
	/// Credits gold right away and plays the counter animation unless it is already playing. The
	/// type argument is not read here.
	/// </summary>
	public void AddGold(BigNumber gold, SenderType type)
	{
		allGold.Add(gold);
		TotalGold.Add(gold);
		UIMangerBase<UIManger>.Instance.GDHelper.RefreshAllGoldTexts(allGold);
		if (!goldAction.playing)
		{
			goldAction.Play();
		}
		SingletonObj<SoundManager>.Instance.PlayingSound("getcoin");
	}

	public void AddGoldForCut()
	{
		// The check casts the mantissa to int, so a pending amount whose mantissa is below 1 is
		// left to grow instead of being credited. The texts and animation refresh in both cases.
		if((int)NeedAddGold.number != 0)
		{
			allGold.Add(NeedAddGold);
			TotalGold.Add(NeedAddGold);
			UIMangerBase<UIManger>.Instance.UI<VMission>().AddBConut(NeedAddGold);
			NeedAddGold.SetNumber(0, 0);
		}
		UIMangerBase<UIManger>.Instance.GDHelper.RefreshAllGoldTexts(allGold);
		if (!goldAction.playing)
		{
			goldAction.Play();
		}
	}

	/// <summary>
	/// Deducts and saves only when the balance IsBiggerThan the cost. Otherwise it returns false
	/// and changes nothing.
	/// </summary>
	public bool CostGold(BigNumber gold, SenderType type)
	{
		if (allGold.IsBiggerThan(gold))
		{
			allGold.Minus(gold);

			DataManger.Instance.SetBigNumber(DataManger.DataKey.Gold, allGold);
			UIMangerBase<UIManger>.Instance.GDHelper.RefreshAllGoldTexts(allGold);
			SingletonObj<SoundManager>.Instance.PlayingSound("buy");
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// Saves the new diamond total first, then animates the shown number from the old total to the
	/// new one. A call made during a running scroll stops that scroll and starts a new one from the
	/// saved value.
	/// </summary>
	public void AddDiamond(int count, SenderType type, float delay = 0)
	{
		if(count <= 0)
		{
			return;
		}
		SingletonObj<SoundManager>.Instance.PlayingSound("getcoin");
		int curR = DataManger.Instance.GetInt(DataManger.DataKey.Diamond, GameParameter.InitDiamond);
		DataManger.Instance.SetInt(DataManger.DataKey.Diamond, curR + count);
		startDiamond = curR;
		endDiamond = curR + count;
		if(diamondScroll != null)
		{
			StopCoroutine(diamondScroll);
		}
		diamondScroll = StartCoroutine(DiamondScroll(delay));
		SingletonYx<FlurryLogger>.Instance.Diamond_Out(type.ToString());
	}

	/// <summary>
	/// Same as AddDiamond but with no sound or animation: the texts jump straight to the new total.
	/// </summary>
	public void AddDiamondSample(int count, SenderType type)
	{
		if(count <= 0)
		{
			return;
		}
		int curR = DataManger.Instance.GetInt(DataManger.DataKey.Diamond, GameParameter.InitDiamond);
		DataManger.Instance.SetInt(DataManger.DataKey.Diamond, curR + count);
		SingletonYx<FlurryLogger>.Instance.Diamond_Out(type.ToString());
		UIMangerBase<UIManger>.Instance.GDHelper.RefreshAllDiamondTexts(curR + count);
	}

	/// <summary>
	/// Null data is ignored. Every type except FreeDrop adds one to the BuyKnife mission counter.
	/// </summary>
	public void AddShuriken(ShurikenData data, AddKnifeType type)
	{
		if(data == null)
		{
			return;
		}
		Shurikens.Add(data);
		SaveShurikens();
		if(type != AddKnifeType.FreeDrop)
		{
			UIMangerBase<UIManger>.Instance.UI<VMission>().AddConut(TaskStatistics.TaskType.BuyKnife, 1);
		}
	}

	/// <summary>
	/// Waits for the delay (or one frame), then lerps the shown value over diaScrollTime. For
	/// example, from 10 to 20 at 0.25 of 0.5 seconds it shows 15. It ends on the exact target.
	/// </summary>
	IEnumerator DiamondScroll(float delay)
	{
		if(delay != 0)
		{
			yield return new WaitForSeconds(delay);
		}
		else
		{
			yield return null;
		}
		float diamond = startDiamond;
		float time = 0;
		while(time < diaScrollTime)
		{
			time+= Time.deltaTime;
			diamond = Mathf.Lerp(startDiamond, endDiamond,time / diaScrollTime);
			UIMangerBase<UIManger>.Instance.GDHelper.RefreshAllDiamondTexts((int)diamond);
			yield return null;
		}
		diamond = endDiamond;
		UIMangerBase<UIManger>.Instance.GDHelper.RefreshAllDiamondTexts((int)diamond);
	}

	/// <summary>
	/// When the balance is short, it opens the purchase panel and returns false without charging.
	/// </summary>
	public bool CostDiamond(int count, SenderType type)
	{
		int curR = DataManger.Instance.GetInt(DataManger.DataKey.Diamond, GameParameter.InitDiamond);
		if (curR >= count)
		{
			DataManger.Instance.SetInt(DataManger.DataKey.Diamond, curR - count);
			UIMangerBase<UIManger>.Instance.GDHelper.RefreshAllDiamondTexts(-1);
			startDiamond = curR;
			endDiamond = curR - count;
			SingletonObj<SoundManager>.Instance.PlayingSound("buy");
			SingletonYx<FlurryLogger>.Instance.Diamond_Spent(type.ToString());
			return true;
		}
		else
		{
			UIMangerBase<UIManger>.Instance.Show<VPurchase>();
			return false;
		}
	}

	/// <summary>
	/// Persists the knife list and refreshes the merge bar. Earnings are recomputed here only
	/// during speed-up.
	/// </summary>
	public void SaveShurikens()
	{
		ShurikenData.SaveShurikens(Shurikens);
		RefreshMergeProgress();
		if(SingletonObj<GameClock>.Instance.IsSpeedUp)
		{
			RefreshSecondGold();
		}
	}

	/// <summary>
	/// Estimates progress toward the next knife level. A knife at the highest owned level counts
	/// 0.5, one level lower counts 0.25, and so on. For example, with max level 5 and knives at 5,
	/// 4, 4 the sum is 0.5+0.25+0.25 = 1, which shows 100%.
	/// </summary>
	public void RefreshMergeProgress()
	{
		int playerLevel = DataManger.Instance.GetInt(DataManger.DataKey.Level, 1, 0);
		PlayerExp info = DataHelper.Instance.FindExpData(playerLevel);
		int maxCount = info.knife_slot + (DataManger.Instance.GetBool(DataManger.DataKey.VIP) ? 1 : 0);
		int maxR = DataManger.Instance.GetInt(DataManger.DataKey.MaxShurikenLevel, 1, 0);
		// At the top knife level there is nothing to merge toward, so the bar is hidden.
		if(maxR == GameParameter.MaxShurikenLV)
		{
			mergeProgressGroup.visible = false;
			return;
		}
		mergeProgressGroup.visible = true;
		// Sorting by Location fixes which knives fall inside the counted range below.
		Shurikens.Sort((ShurikenData a, ShurikenData b)=>{
			return a.Location - b.Location;
		});
		float count = 0;
		for(int i = 0; i < Shurikens.Count; i ++)
		{
			int gap = maxR - Shurikens[i].level + 1;
			// Knives more than ten levels below add less than 0.5^10, so they are skipped.
			if(gap > 10)
			{
				continue;
			}
			count += Mathf.Pow(0.5f, gap);
			if(count > 1)
			{
				count = 1;
				break;
			}
			// The check comes after adding, so counting stops after the entry at index maxCount.
			if(i >= maxCount)
			{
				break;
			}
		}
		currentknifeIcon.url = "ui://plane/dart2_" + maxR;
		nextKnifeIcon.url = "ui://plane/dart3_" + (maxR + 1);
		mergeProgressBar.value = 100 * count;
		// The "###" format prints nothing for zero, so zero gets its own text.
		if(((int)(100 * count)) == 0)
		{
			mergeProgress.text = "0%";
		}
		else{
			mergeProgress.text = ((int)(100 * count)).ToString("###") + "%";
		}
	}

	bool isInHandAction = false;
	Coroutine hAction;
	Coroutine hActionClock;
	bool isInHandClock = false;
	/// <summary>
	/// Shows the hint hand sliding from the highest-level slot to the turn object every second. It
	/// loops until StopHandAction stops it, and exits at once if no slot is found.
	/// </summary>
	IEnumerator handAction()
	{
		Slot slot = MergeHelper.FindMaxLvSlot();
		if(slot == null)
		{
			yield break;
		}
		Vector2 start = Self.GlobalToLocal(slot.GetPos()) - new Vector2(hand.width / 4f, 0);
		Vector2 end = turn.xy + new Vector2(turn.width / 2f - hand.width / 4, turn.height * 2 / 3f);
		hand.xy = start;
		hand.visible = true;
		isInHandAction = true;
		float time = 0;
		while(true)
		{
			time = 0;
			yield return null;
			while(time < 1)
			{
				time += Time.deltaTime;
				hand.xy = Vector2.Lerp(start, end, time / 1);
				yield return null;
			}
			yield return null;
			hand.xy = start;
		}
	}
	/// <summary>
	/// Waits ten seconds, then starts the hint only if no tutorial is active. isInHandClock stays
	/// true during the wait, so CheckHandAction does not start a second clock.
	/// </summary>
	IEnumerator handActionClock()
	{
		isInHandClock = true;
		yield return new WaitForSeconds(10);
		if(SingletonObj<TutorialManger>.Instance.IsInForceTech || SingletonObj<TutorialManger>.Instance.IsInTeching)
		{
			isInHandClock = false;
			yield break;
		}
		isInHandClock = false;
		StartHandAction();
	}

	public void StopHandAction()
	{
		if(hAction != null)
		{
			StopCoroutine(hAction);
		}
		if(hActionClock != null)
		{
			StopCoroutine(hActionClock);
		}
		hAction = null;
		hActionClock = null;
		isInHandAction = false;
		isInHandClock = false;
		hand.visible = false;
	}

	public void StartHandAction()
	{
		hAction = StartCoroutine(handAction());
	}

	/// <summary>
	/// A hint is scheduled only when no knives are on the field and neither the clock nor the hand
	/// animation is running.
	/// </summary>
	public void CheckHandAction()
	{
		if(!isInHandClock && !isInHandAction && SingletonObj<ShurikenManger>.Instance.Shurikens.Count == 0)
		{
			hActionClock = StartCoroutine(handActionClock());
		}
	}

	/// <summary>
	/// The background is looked up on first use. Its image is chosen by player level and moved to
	/// layer 11 before it is stretched to full screen.
	/// </summary>
	public void ChangeBackgroud(CameraController.CameraType type)
	{
		if(background == null)
		{
			background = FindObject("n356").asLoader;
		}
        int playerLevel = DataManger.Instance.GetInt(DataManger.DataKey.Level, 1, 0);
        background.url = "ui://plane/" + Bg_Names[playerLevel-1];
        background.displayObject.gameObject.transform.FindChild("Image").gameObject.layer = 11;
        background.MakeFullScreen();
    }

	public void Update()
	{
		MergeHelper.Update();
		BuffHelper.Update();
		// Accumulates SecondGold times the frame time, in the same units. For example, 30/s at 60
		// fps adds 0.5 per frame.
		if((SingletonObj<ShurikenManger>.Instance.Shurikens.Count > 0 && SingletonObj<SquareManger>.Instance.isInCutting) || SingletonObj<GameClock>.Instance.IsSpeedUp)
		{
			NeedAddGoldPerFrame.SetNumber(SecondGold.number * Time.deltaTime, SecondGold.units);
			NeedAddGold.Add(NeedAddGoldPerFrame);
		}
		// Only one banner plays per call, in priority order: earnings, then speed-up, then luck
		// box. LockFlash blocks the next banner for 1.75 seconds, and the banner shows only on the
		// main game screen while this view is current.
		if(canShowFlash)
		{
			if(isNeedPlaySpeedUp || isNeedPlayEaringsUp || isNeedPlayLuckBox)
			{
				if(SingletonObj<GameManger>.Instance.CurrentGameType == GameManger.GameType.Main 
				&& UIMangerBase<UIManger>.Instance.CurrentView == this.GetType().ToString()
				)
				{
					if(isNeedPlayEaringsUp)
					{
						isNeedPlayEaringsUp = false;
						GoldRain.Instance.PlayEff();
						flashAction.Play();
						flashAction2.Play(FlashActionEnd);
						StartCoroutine(LockFlash());
						flashRoot.visible = true;
						speedUp.visible = false;
						earningUp.visible = true;
						luckBox.visible = false;
					}
					else if(isNeedPlaySpeedUp)
					{
						isNeedPlaySpeedUp = false;
						flashAction.Play();
						flashAction2.Play(FlashActionEnd);
						StartCoroutine(LockFlash());
						flashRoot.visible = true;
						speedUp.visible = true;
						earningUp.visible = false;
						luckBox.visible = false;
					}
					else if(isNeedPlayLuckBox)
					{
						isNeedPlayLuckBox = false;
						flashAction.Play();
						flashAction2.Play(FlashActionEnd);
						StartCoroutine(LockFlash());
						flashRoot.visible = true;
						speedUp.visible = false;
						earningUp.visible = false;
						luckBox.visible = true;
					}
				}
			}
		}
	}
	bool canShowFlash = true;
	IEnumerator LockFlash()
	{
		canShowFlash = false;
		yield return new WaitForSeconds(1.75f);
		canShowFlash = true;
	}
	/// <summary>
	/// Updates the VIP look, buy-button state and hint-hand check. It also toggles the tips: free
	/// knife (needs a ready video ad), upgrade (only when the free tip is hidden and after tutorial
	/// step 17), free spin, mission rewards, the speed-up countdown and daily.
	/// </summary>
	public override void SecondUpdate()
	{
		bool isVIPEx = DataManger.Instance.GetBool(DataManger.DataKey.VIP, false);
		VIPController.selectedIndex = isVIPEx ? 1 : 0;
		CheckBuyBuyBtn();
		CheckHandAction();
		bool hasAd = DoodlePlatform.IsVideoAdsReady();
		if(!FreeTip.visible && SingletonObj<GameClock>.Instance.IsFreeKnife && hasAd)
		{
			FreeTip.visible = true;
		}
		if(FreeTip.visible)
		{
			if(!SingletonObj<GameClock>.Instance.IsFreeKnife || !hasAd)
			{
				FreeTip.visible = false;
			}
		}
		if(!FreeTip.visible && SingletonObj<TutorialManger>.Instance.Step > 17)
		{
			bool canbuy = UIMangerBase<UIManger>.Instance.UI<VUpgrade>().CheckCanBuy();
			if(UpGradeTip.visible && !canbuy)
			{
				UpGradeTip.visible = false;
			}
			if(!UpGradeTip.visible && canbuy)
			{
				UpGradeTip.visible = true;
			}
		}
		else
		{
			UpGradeTip.visible = false;
		}
		if(SingletonObj<TutorialManger>.Instance.Step <= 15)
		{
			SpinFreeTip.visible = false;
		}
		else{
			int freeSpinC = DataManger.Instance.GetInt(DataManger.DataKey.SpinAdTimes, GameParameter.SpinADMaxCount);
			if(!SpinFreeTip.visible && freeSpinC > 0 && hasAd)
			{
				SpinFreeTip.visible = true;
			}
			if(SpinFreeTip.visible)
			{
				if(freeSpinC <= 0 || !hasAd)
				{
					SpinFreeTip.visible = false;
				}
			}
		}
		if(SingletonObj<TutorialManger>.Instance.Step <= 12)
		{
			MissionTip.visible = false;
		}
		else
		{
			bool canGet = UIMangerBase<UIManger>.Instance.UI<VMission>().CheckCanGet();
			if(MissionTip.visible && !canGet)
			{
				MissionTip.visible = false;
			}
			if(!MissionTip.visible && canGet)
			{
				MissionTip.visible = true;
			}
		}
		SuperCutTip.visible = SingletonObj<GameClock>.Instance.IsSpeedUp;
		if(SingletonObj<GameClock>.Instance.IsSpeedUp)
		{
			SuperCutTimeText.text = SingletonObj<GameClock>.Instance.speedClockTimeInt + "s";
		}
		DailyBtn.visible = DoodlePlatform.IsVideoAdsReady();
		DailyTip.visible = UIMangerBase<UIManger>.Instance.UI<VDaily>().CheckTip();
	}
	public void FlashActionEnd()
	{
		flashRoot.visible = false;
	}
	float time = 0;
	/// <summary>
	/// The time field counts down from one second, so the balance and the lifetime total are saved
	/// about once a second rather than every frame.
	/// </summary>
	public override void LateUpdate()
	{
		base.LateUpdate();
		if(time <= 0)
		{
			time = 1;
			if(allGold != null)
			{
				DataManger.Instance.SetBigNumber(DataManger.DataKey.Gold, allGold);
				DataManger.Instance.SetBigNumber(DataManger.DataKey.TotalGold, TotalGold);
			}
		}
		time -= Time.deltaTime;
		if(UIMangerBase<UIManger>.Instance.CurrentView == "Main" && MergeHelper != null)
		{
			MergeHelper.OnShowingUpdate();
		}
	}

	public override string Esc()
	{
		return typeof(VQuit).ToString();
	}

	/// <summary>
	/// Requires enough gold and an empty slot. It charges the current best price, then raises that
	/// level's purchase count before RefreshPrice, so the next price reflects the new count.
	/// </summary>
	public void BuyShuriken()
	{
		if(allGold.IsBiggerThan(currentBest.Price))
		{
			Slot slot = MergeHelper.FindEmpty();
			if(slot == null)
			{
				UIMangerBase<UIManger>.Instance.ShowToast("No Empty Knife Slot!");
				return;
			}
			// Buying during forced tutorial step 5 advances the tutorial.
			if(SingletonObj<TutorialManger>.Instance.IsInForceTech && SingletonObj<TutorialManger>.Instance.Step == 5)
			{
				SingletonObj<TutorialManger>.Instance.Next();
			}
			SingletonObj<SoundManager>.Instance.PlayingSound("buy");
			allGold.Minus(currentBest.Price);
			DataManger.Instance.SetBigNumber(DataManger.DataKey.Gold, allGold);
			UIMangerBase<UIManger>.Instance.GDHelper.RefreshAllGoldTexts(allGold);
			int buyR = DataManger.Instance.GetInt(DataManger.DataKey.BuyShuriken, 0, currentBest.Info.item_level);
			DataManger.Instance.SetInt(DataManger.DataKey.BuyShuriken, buyR + 1, currentBest.Info.item_level);
			currentBest.RefreshPrice();
			ShurikenData sd = new ShurikenData();
			sd.level = currentBest.Info.item_level;
			sd.Location = slot.index;
			sd.isInSquare = false;
			AddShuriken(sd, AddKnifeType.Buy);
			slot.QuickBuyShuriken(sd);
			UIMangerBase<UIManger>.Instance.UI<VFreeUpgrade>().ShowFreegrade(slot);
			RefreshBuyBtn();
			SingletonYx<FlurryLogger>.Instance.Button("QuickBuy");
		}
		else
		{
			SingletonObj<SoundManager>.Instance.PlayingSound("button");
		}
	}

	/// <summary>
	/// Price = item_price × item_price_grow^purchases, reduced by KnifeDiscount only when it is
	/// below 1. For example, 100 × 1.1² = 121, and at 0.8 discount that becomes 96.8.
	/// </summary>
	public bool BuyShurikenWithGold(ItemInfo shuriken)
	{
		Slot slot = MergeHelper.FindEmpty();
		if(slot == null)
		{
			UIMangerBase<UIManger>.Instance.ShowToast("No Empty Knife Slot!");
			return false;
		}
		BigNumber price = new BigNumber();
		int buyR = DataManger.Instance.GetInt(DataManger.DataKey.BuyShuriken, 0, shuriken.item_level);
		price.SetNumber(shuriken.item_price, shuriken.price_unit);
		price = BigNumber.Times(price,Mathf.Pow(shuriken.item_price_grow,buyR));
		if(BuffManger.Instance.KnifeDiscount < 1)
		{
			price = BigNumber.Times(price, BuffManger.Instance.KnifeDiscount);
		}
		if(slot != null && allGold.IsBiggerThan(price))
		{
			allGold.Minus(price);
			SingletonObj<SoundManager>.Instance.PlayingSound("buy");
			DataManger.Instance.SetBigNumber(DataManger.DataKey.Gold, allGold);
			UIMangerBase<UIManger>.Instance.GDHelper.RefreshAllGoldTexts(allGold);
			DataManger.Instance.SetInt(DataManger.DataKey.BuyShuriken, buyR + 1, shuriken.item_level);
			RefreshBuyBtn();
			ShurikenData sd = new ShurikenData();
			sd.level = shuriken.item_level;
			sd.Location = slot.index;
			sd.isInSquare = false;
			AddShuriken(sd, AddKnifeType.Buy);
			slot.BuyShuriken(sd);
			UIMangerBase<UIManger>.Instance.UI<VFreeUpgrade>().ShowFreegrade(slot);
			return true;
		}
		return false;
	}

	/// <summary>
	/// The best offer and button text are refreshed only when data exists for the highest owned
	/// knife level. Affordability is re-checked either way.
	/// </summary>
	public void RefreshBuyBtn()
	{
        int maxR = DataManger.Instance.GetInt(DataManger.DataKey.MaxShurikenLevel, 1, 0);
        ItemInfo info = DataHelper.Instance.FindShuriken(maxR);
        if (info != null)
		{
			currentBest = getBestPrice2();
			currentBest.RefreshPrice();
			BuyBtnIcon.url = "ui://plane/darts_" + currentBest.Info.item_level;
			BuyBtnNum.text = currentBest.Price.ToString();
		}
		CheckBuyBuyBtn();
    }

	/// <summary>
	/// Full opacity means affordable. When the knife is unaffordable, the button is dimmed and the
	/// mini-game button is nudged through MiniBtnClock.
	/// </summary>
	public void CheckBuyBuyBtn()
	{
		if (allGold.IsBiggerThan(currentBest.Price))
		{
			BuyBtn.alpha = 1;
		}
		else
		{
			BuyBtn.alpha = 0.7f;
			StartCoroutine(MiniBtnClock());
		}
	}
	bool miniGameActionLock = false;
	/// <summary>
	/// Plays the mini-game button hint after a random 2 to 5 second wait, then holds the lock for
	/// 60 seconds so repeated calls do not replay it. It does nothing up to tutorial step 14.
	/// </summary>
	IEnumerator MiniBtnClock()
	{
		if(SingletonObj<TutorialManger>.Instance.Step <= 14 || miniGameActionLock)
		{
			yield break;
		}
		miniGameActionLock = true;
		yield return new WaitForSeconds(UnityEngine.Random.Range(2f, 5f));
		MiniGameBtnAction.Play();
		yield return new WaitForSeconds(60);
		miniGameActionLock = false;
	}

	/// <summary>
	/// Scans from the last entry backwards over at most BestShurikenPriceCount entries and picks
	/// the lowest current-to-base price ratio. A tie keeps the later entry, because only a strictly
	/// lower ratio replaces it.
	/// </summary>
	BestPrice getBestPrice2()
	{
		if(bestPrices.Count == 1)
		{
			return bestPrices[0];
		}
		double lowestRatio = double.MaxValue;
		int result = 0;
		int count = 0;
		for(int i = bestPrices.Count - 1; i >= 0; i --)
		{
			double ratio = 0;
			BestPrice current = bestPrices[i];
			ratio = BigNumber.Division(current.Price, current.BasePrice).TryGetDouble();
			if(ratio < lowestRatio)
			{
				lowestRatio = ratio;
				result = i;
			} 
			count ++;
			if(count >= GameParameter.BestShurikenPriceCount)
			{
				break;
			}
		}
		return bestPrices[result];
	}

	/// <summary>
	/// Like getBestPrice2, but each entry's ratio is taken against the previous entry's price. Only
	/// the first entry uses its own base price. For example, prices 100 and 150 give 1.5 for the
	/// second entry.
	/// </summary>
	BestPrice getBestPrice()
	{
		if(bestPrices.Count == 1)
		{
			return bestPrices[0];
		}
		double lowestRatio = double.MaxValue;
		int result = 0;
		int count = 0;
		for(int i = bestPrices.Count - 1; i >= 0; i --)
		{
			double ratio = 0;
			BestPrice current = bestPrices[i];
			if(i > 0)
			{
				BestPrice last = bestPrices[i - 1];
				ratio = BigNumber.Division(current.Price, last.Price).TryGetDouble();
			}
			else
			{
				ratio = BigNumber.Division(current.Price, current.BasePrice).TryGetDouble();
			}
			if(ratio < lowestRatio)
			{
				lowestRatio = ratio;
				result = i;
			} 
			count ++;
			if(count >= GameParameter.BestShurikenPriceCount)
			{
				break;
			}
		}
		return bestPrices[result];
	}

	/// <summary>
	/// Offers the quick_buy level of the highest owned knife, priced at item_price ×
	/// item_price_grow^purchases. For example, 100 with growth 1.1 after 2 purchases costs 121.
	/// </summary>
	public void InitBestPrice()
	{
		bestPrices = new List<BestPrice>();
		int maxR = DataManger.Instance.GetInt(DataManger.DataKey.MaxShurikenLevel, 1, 0);
        ItemInfo finalInfo = DataHelper.Instance.FindShuriken(maxR);
        maxR = finalInfo.quick_buy;
		ItemInfo info = DataHelper.Instance.FindShuriken(maxR);
		int buyR = DataManger.Instance.GetInt(DataManger.DataKey.BuyShuriken, 0, info.item_level);
		BigNumber price = new BigNumber();
		price.SetNumber(info.item_price, info.price_unit);
		price.Times(Mathf.Pow(info.item_price_grow,buyR));
		bestPrices.Add(new BestPrice(info, price));
	}
}
