/*
 * Sells four purchases that pay out a fixed number of hours of base gold income at once for
 * diamonds. InitItems binds the slot components TW1 to TW4 and tags each buy button with its
 * 1-based slot. SetContent loads the cost table once and fills the slot texts from it. Buy maps
 * the clicked button's slot back to the same table entry, charges diamonds, shows the reward popup
 * and refreshes the texts.
 */
using System.Collections.Generic;
using FairyGUI;
using yX.Cs;
using jalriNor.Excel;

public class VTimeWarp : Dialog
{

	public GButton CloseBtn;
	public GTextField[] TitleTexts;
	public GTextField[] GoldTexts;
	public GTextField[] DiamondTexts;
	public GTextField[] DiscribeTexts;
	public GButton[] BuyBtns;

	/// <summary>
	/// Cost table loaded on the first SetContent; entries match slots by position, so Buy relies on
	/// SetContent having run first.
	/// </summary>
	private List<TimeCost> Infos;

    public override void InitItems()
    {
        base.InitItems();

		UIMangerBase<UIManger>.Instance.GDHelper.AddDiamondText(FindObject("n58").asCom.GetChild("Pay_n").asTextField, true);
		UIMangerBase<UIManger>.Instance.GDHelper.AddGoldText(FindObject("TimeWarpGold").asCom.GetChild("MainGold_t").asTextField);
		CloseBtn = FindObject("TimeWarpClose").asButton;
		CloseBtn.onClick.Add(
			() => { if (BackLock)return; UIMangerBase<UIManger>.Instance.GoBack(); }
		);

		TitleTexts = new GTextField[4];
		GoldTexts = new GTextField[4];
		DiamondTexts = new GTextField[4];
		DiscribeTexts = new GTextField[4];
		BuyBtns = new GButton[4];

		for (int i = 1; i <= 4; i++)
		{
			GComponent item = FindObject("TW" + i).asCom;

			TitleTexts[i - 1] = item.GetChild("TimeWarp_title").asTextField;
			GoldTexts[i - 1] = item.GetChild("TimeWarp_n").asTextField;
			BuyBtns[i - 1] = item.GetChild("TimeWarp_BT").asButton;
			BuyBtns[i - 1].onClick.Add(Buy);
			// data holds the 1-based slot number that Buy reads back to pick the table entry.
			BuyBtns[i - 1].data = i;
			DiamondTexts[i - 1] = BuyBtns[i - 1].GetChild("BTSpin_Jewel_t").asTextField;
			DiscribeTexts[i - 1] = item.GetChild("TimeWarp_bgn").asTextField;
		}

    }

	public void Buy(EventContext context)
	{
		if (BackLock)
			return;
		
		int index = (int)((GButton)context.sender).data;
		// Nothing happens unless CostDiamond succeeds.
		if (UIMangerBase<UIManger>.Instance.UI<Main>().CostDiamond(Infos[index - 1].diamond_price, Main.SenderType.BuyTime))
		{
			BigNumber Gold = CalculateMoneyHelper.GetBaseGoldPerSec();
			// time_value is in hours; times 3600 gives seconds of income, so 8 hours is 28800
			// seconds.
			Gold.Times(Infos[index - 1].time_value * 3600);
			string context_text = string.Empty;
			// Label for the popup; a value other than 4, 8, 24 or 48 leaves only the word
			// EARNINGS.
			switch (Infos[index - 1].time_value)
			{
				case 4:
					context_text = "4 HOURS";
					break;
				case 8:
					context_text = "8 HOURS";
					break;
				case 24:
					context_text = "24 HOURS";
					break;
				case 48:
					context_text = "48 HOURS";
					break;
			}
			context_text += " EARNINGS";

			VRewardPropup dialog = UIMangerBase<UIManger>.Instance.UI<VRewardPropup>();
			dialog.SetReward(VRewardPropup.RewardType.Gold, Gold, Main.SenderType.BuyTime, context_text);
			// Leaves this dialog before showing the popup, then refreshes the texts with the
			// current income rate.
			UIMangerBase<UIManger>.Instance.GoBack();

			UIMangerBase<UIManger>.Instance.Show<VRewardPropup>();
			SingletonYx<FlurryLogger>.Instance.Buy_Time(Infos[index - 1].time_value + "hours");
			SetContent();
		}
	}

    public override void SetContent()
    {
        base.SetContent();
		// The tutorial toast appears only on the first visit; the flag is cleared before it is
		// shown, so it never repeats.
		if (DataManger.Instance.GetBool(DataManger.DataKey.FirstInTimeWarp, true))
		{
			DataManger.Instance.SetBool(DataManger.DataKey.FirstInTimeWarp, false);
			SingletonObj<TutorialManger>.Instance.ShowTutorialTotastUI("Tutorial_40");
		}
		SingletonObj<SoundManager>.Instance.PlayingSound("popup");
		if (Infos == null)
			Infos = DataHelper.Instance.FindAllTimeCost();

		BigNumber Gold = CalculateMoneyHelper.GetBaseGoldPerSec();
		// Expects at most four table entries, one for each element of the slot arrays.
		for (int i = 0; i < Infos.Count; i++)
		{
			TimeCost info = Infos[i];
			TitleTexts[i].text = info.cost_name;
			GoldTexts[i].text = BigNumber.Times(Gold, info.time_value * 3600).ToString();
			DiamondTexts[i].text = info.diamond_price + string.Empty;
			DiscribeTexts[i].text = "Get " + info.time_value + " hours worth\nof profit instantly!";
		}
    }



	public override void Close()
    {
		base.Close();
		// Closing also closes any tutorial toast opened on the first visit.
		SingletonObj<TutorialManger>.Instance.TotastClose();
    }
}
