/*
 * Shows a short message that cannot be clicked by playing a transition, then closes itself when
 * the transition ends; a new message while one is playing restarts the transition.
 */
using FairyGUI;
using UnityEngine;

public class VToast : Dialog
{

	public GTextField title;


	public Transition ToastAction;

    public override void InitItems()
    {
        base.InitItems();
		title = FindObject("Stats_Title").asTextField;
		ToastAction = Self.GetTransition("t0");
		Self.touchable = false;
    }

	public void ShowToast(string context)
	{
		if (string.IsNullOrEmpty(context))
			return;
		title.text = context;
		if (ToastAction.playing)
		{
			ToastAction.Stop();
		}
		ToastAction.Play(ToastActionEnd);
	}

	public void ToastActionEnd()
	{
		Close();
	}
}
