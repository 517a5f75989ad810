/*
 * Plays a level-up animation for the highest shuriken level, showing its per-second damage and a
 * preview of the next level. SetContent loads the previous level's model into two render images
 * and starts DelayPlayAction, which after a delay plays the merge transition. The transition's d1
 * hook swaps the second model to the new level and hides the first, and its end sets the model
 * rotating. Back navigation and the OK button stay locked until about 1.5 seconds after showing.
 * After closing, CloseActionEnd advances the tutorial when its step and the reached level match.
 */
using System.Collections;
using FairyGUI;
using yX.Cs;
using UnityEngine;

public class VUnlock : Dialog
{


	public GButton CloseBtn;
	public GButton OkBtn;

	public GTextField NextText;
	public GTextField CurrentLvText;
	public GTextField SecondGoldText;
	public GLoader NextKnife;

	public Transition MergeAction;

	public RenderImage RenderMode1;
	public RenderImage RenderMode2;

	public GGraph Model1;
	public GGraph Model2;
	bool jumpNext = false;


    public override void InitItems()
    {
        base.InitItems();
		Layer = 1;

		UIMangerBase<UIManger>.Instance.GDHelper.AddDiamondText(FindObject("UnlockPay").asCom.GetChild("Pay_n").asTextField, true);
		UIMangerBase<UIManger>.Instance.GDHelper.AddGoldText(FindObject("UnlockGold").asCom.GetChild("MainGold_t").asTextField);
		OkBtn = FindObject("Unlock_CloseDown").asButton;
		OkBtn.onClick.Add(
			() => { if(BackLock)return; UIMangerBase<UIManger>.Instance.GoBack(); }
		);

		CurrentLvText = FindObject("T3").asTextField;
		SecondGoldText = FindObject("T1").asTextField;

		NextKnife = FindObject("Unlock_KnifeShadow").asLoader;
		NextText = FindObject("Unlock_KnifeShadow_next").asTextField;

		MergeAction = Self.GetTransition("t0");
		Model1 = FindObject("n28").asGraph;
		Model2 = FindObject("n29").asGraph;
		// Pivots start at the top-left corner; SetContent moves them to the centre as anchors
		// after the models are loaded.
		Model1.SetPivot(0, 0);
		Model2.SetPivot(0, 0);

		RenderMode1 = new RenderImage(Model1);
		RenderMode2 = new RenderImage(Model2);

		// d1 is a label inside the transition where mergeActionMiddle swaps the model.
		MergeAction.SetHook("d1", mergeActionMiddle);
    }




	public override void SetContent()
    {
        base.SetContent();
		SingletonObj<SoundManager>.Instance.PlayingSound("upgrade");
		// The level defaults to 1 if it was never saved.
		int shurikenLevel = DataManger.Instance.GetInt(DataManger.DataKey.MaxShurikenLevel, 1);
		jalriNor.Excel.ItemInfo shurikenItemInfo = DataHelper.Instance.FindShuriken(shurikenLevel);

		BigNumber number = new BigNumber();

		number.SetNumber(shurikenItemInfo.item_dmg, shurikenItemInfo.dmg_unit);

		SecondGoldText.text = number.ToString() + "/s";

		// Two-digit level text, so level 7 shows LV.07.
		CurrentLvText.text = "LV." + shurikenLevel.ToString("00");

		// At the maximum level there is no next shuriken to preview.
		if (shurikenLevel == GameParameter.MaxShurikenLV)
		{
			NextText.visible = false;
			NextKnife.visible = false;
		}
		else
		{
			NextText.visible = true;
			NextKnife.visible = true;
			NextKnife.url = "ui://plane/darts_" + (shurikenLevel + 1);
		}
		// Both images start with the model one level below the one just reached (shurikenLevel -
		// 1), and the trail child named tuowei is hidden in each.
		if (shurikenLevel > 0 && shurikenLevel <= GameParameter.MaxShurikenLV)
		{
			RenderMode1.UnloadModel();
			RenderMode1.LoadModel("Prefab/Shuriken/Shuriken_" + (shurikenLevel - 1));
			RenderMode1.modelRoot.localPosition = new Vector3(0, 0, 5);
			RenderMode1.modelRoot.localScale = new Vector3(.8f, .8f, .8f);
			RenderMode1.modelRoot.localRotation = Quaternion.Euler(22, 134, -72);

			Transform tw = RenderMode1._model.FindChild("tuowei");
			if (tw != null)
			{
				tw.gameObject.SetActive(false);
			}
			RenderMode2.UnloadModel();
			RenderMode2.LoadModel("Prefab/Shuriken/Shuriken_" + (shurikenLevel - 1));
			RenderMode2.modelRoot.localPosition = new Vector3(0, 0, 5);
			RenderMode2.modelRoot.localScale = new Vector3(.8f, .8f, .8f);
			RenderMode2.modelRoot.localRotation = Quaternion.Euler(22, 134, -72);

			tw = RenderMode2._model.FindChild("tuowei");
			if (tw != null)
			{
				tw.gameObject.SetActive(false);
			}
		}

		Model1.SetPivot(0.5f, 0.5f,true);
		Model2.SetPivot(0.5f, 0.5f,true);

		// The second model starts without rotation; mergeActionEnd later sets it turning.
		RenderMode2.StartRotate(0);
		PlayAction();
		Model1.visible = false;
		Model2.visible = false;
		OkBtn.visible = false;
		// The models and the OK button stay hidden, and back navigation stays locked, until
		// DelayPlayAction reveals them.
		BackLock = true;
    }



	public void PlayAction ()
	{
		StartCoroutine(DelayPlayAction());
	}

	private IEnumerator DelayPlayAction()
	{
		yield return new WaitForSeconds(0.5f);
		Model1.visible = true;
		Model2.visible = true;
		MergeAction.Play(mergeActionEnd);
		yield return null;
		// The blend factor is set one frame after the transition starts.
		RenderMode1._image.graphics.material.SetFloat("_BlendSrcFactor", 1f);
		RenderMode2._image.graphics.material.SetFloat("_BlendSrcFactor", 1f);

		yield return new WaitForSeconds(1f);
		// Unlocks about 0.5 s + one frame + 1 s after SetContent.
		BackLock = false;
		OkBtn.visible = true;

	}

	/// <summary>
	/// Reads the level again and loads that level's model into the second image, then hides the
	/// first image.
	/// </summary>
	private void mergeActionMiddle()
	{
		int shurikenLevel = DataManger.Instance.GetInt(DataManger.DataKey.MaxShurikenLevel, 1);

		RenderMode2.UnloadModel();
		RenderMode2.LoadModel("Prefab/Shuriken/Shuriken_" + shurikenLevel);
		RenderMode2.modelRoot.localPosition = new Vector3(0, 0, 5);
		RenderMode2.modelRoot.localScale = new Vector3(.8f, .8f, .8f);
		RenderMode2.modelRoot.localRotation = Quaternion.Euler(22, 134, -72);
		Transform tw = RenderMode2._model.FindChild("tuowei");
		if (tw != null)
		{
			tw.gameObject.SetActive(false);
		}
		RenderMode2._image.graphics.material.SetFloat("_BlendSrcFactor", 1f);

		Model1.visible = false;
	}

	private void mergeActionEnd()
	{
		RenderMode2.StartRotate(-120);
	}
	public override void Close()
    {
		
		base.Close();
    }


	/// <summary>
	/// Each check reads the step again after a possible Next, so one close can advance several
	/// steps. At step 12 with level 6, 12 moves to 13 (level at least 5), then 13 moves to 14
	/// (level at least 6), and it stops there since 6 is below 7.
	/// </summary>
	public override void CloseActionEnd()
    {
        base.CloseActionEnd();
		if (jumpNext)
			return;
		int maxShurikenLevel = DataManger.Instance.GetInt(DataManger.DataKey.MaxShurikenLevel, 1);
		// Step 8 advances on any unlock, whatever the level.
		if (SingletonObj<TutorialManger>.Instance.Step == 8)
		{
			SingletonObj<TutorialManger>.Instance.Next();
		}
		if(SingletonObj<TutorialManger>.Instance.Step == 10 && maxShurikenLevel >= 3){
			SingletonObj<TutorialManger>.Instance.Next();
		}
		if(SingletonObj<TutorialManger>.Instance.Step == 12 && maxShurikenLevel >= 5){
			SingletonObj<TutorialManger>.Instance.Next();
		}
		if(SingletonObj<TutorialManger>.Instance.Step == 13 && maxShurikenLevel >= 6){
			SingletonObj<TutorialManger>.Instance.Next();
		}
		if(SingletonObj<TutorialManger>.Instance.Step == 14 && maxShurikenLevel >= 7){
			SingletonObj<TutorialManger>.Instance.Next();
		}
		if(SingletonObj<TutorialManger>.Instance.Step == 15 && maxShurikenLevel >= 8){
			SingletonObj<TutorialManger>.Instance.Next();
		}
		if(SingletonObj<TutorialManger>.Instance.Step == 16 && maxShurikenLevel >= 9){
			SingletonObj<TutorialManger>.Instance.Next();
		}
    }
}
