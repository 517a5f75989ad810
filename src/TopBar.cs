/*
 * Shows the player's level and experience bar and turns gained experience into level-ups using the
 * per-level experience table. Each refresh also sets level-bound limits: the maximum knife count
 * and the number of usable slots, one more for VIP. The level and experience are loaded once, kept
 * in fields and saved after every gain.
 */
using System;
using FairyGUI;
using jalriNor.Cs;
using jalriNor.Excel;
public class TopBar
{
	public GTextField LevelText;

	public GComponent PlayerInfo;

	public GImage LevelBar;

	private Main main;

	private int level;

	private int exp;

	private PlayerExp levelData;

	public TopBar(Main main)
	{
		this.main = main;
		level = DataManger.Instance.GetInt(DataManger.DataKey.Level, 1);
		exp = DataManger.Instance.GetInt(DataManger.DataKey.Exp);
		levelData = DataHelper.Instance.FindExpData(level);
		PlayerInfo = main.FindObject("MainGradeEXP").asCom;
		PlayerInfo.onClick.Add(delegate
		{
			SingletonYx<FlurryLogger>.Instance.Button("Career");
			UIMangerBase<UIManger>.Instance.Show<VCareer>();
			SingletonObj<SoundManager>.Instance.PlayingSound("button");
		});
		LevelText = main.FindObject("MainGradeEXP").asCom.GetChild("Grade").asCom.GetChild("grade_n")
			.asTextField;
		LevelBar = main.FindObject("MainGradeEXP").asCom.GetChild("n7").asCom.GetChild("n9")
			.asImage;
		Refresh(immediately: true);
	}

	/// <summary>
	/// Sets the bar directly when called with immediately set, otherwise animates it over 0.5
	/// seconds.
	/// </summary>
	public void Refresh(bool immediately = false)
	{
		LevelText.text = level + string.Empty;
		if (immediately)
		{
			main.StopExpAction();
			LevelBar.fillAmount = (float)exp / levelData.level_exp;
		}
		else
		{
			main.PlayExpAction(LevelBar, (float)exp / levelData.level_exp, 0.5f);
		}
		bool isVIP = DataManger.Instance.GetBool(DataManger.DataKey.VIP, defaultValue: false);
		ShurikenManger.MaxShurikenCut = levelData.max_knife;
		Main.MaxLocation = ((!isVIP) ? levelData.knife_slot : (levelData.knife_slot + 1));
	}

	/// <summary>
	/// Leftover experience rolls into the next level, e.g. 80 plus 50 against 100 gives the next
	/// level with 30. At MaxLevel it is capped at the level's requirement. Level-ups set the bar
	/// directly and queue the level-up view.
	/// </summary>
	public void AddExp(int e)
	{
		if (level > GameParameter.MaxLevel && exp >= levelData.level_exp)
		{
			return;
		}
		bool levelUp = false;
		exp += e;
		while (exp >= levelData.level_exp)
		{
			if (level == GameParameter.MaxLevel)
			{
				exp = levelData.level_exp;
				break;
			}
			level++;
			exp -= levelData.level_exp;
			levelData = DataHelper.Instance.FindExpData(level);
			levelUp = true;
		}
		DataManger.Instance.SetInt(DataManger.DataKey.Level, level);
		DataManger.Instance.SetInt(DataManger.DataKey.Exp, exp);
		Refresh(levelUp);
		if (levelUp)
		{
			UIMangerBase<UIManger>.Instance.DelayShow<VLevelUp>(1f);
			if (!checkOutDay1())
			{
				SingletonYx<FlurryLogger>.Instance.Day1Level("level_" + level);
			}
			UIMangerBase<UIManger>.Instance.UI<VLevelUp>().CheckNeedChangeSquare();
		}
		main.BuffHelper.ChangeKnifeCount(true);
	}

	/// <summary>
	/// Latches once a full day has passed since the first launch; until then level-ups are logged
	/// as first-day levels.
	/// </summary>
	private bool checkOutDay1()
	{
		bool day1Out = DataManger.Instance.GetBool(DataManger.DataKey.Day1Out, defaultValue: false);
		if (!day1Out)
		{
			if ((DateTime.UtcNow - DataManger.Instance.GetDateTime(DataManger.DataKey.FirstInTime)).TotalDays >= 1.0)
			{
				DataManger.Instance.SetBool(DataManger.DataKey.Day1Out, true);
				return true;
			}
			return false;
		}
		return true;
	}
}
