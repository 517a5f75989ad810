/*
 * Dialog whose component ignores touches. It plays transition t0 on demand, restarting it if it is
 * already playing, and closes the dialog when it ends.
 */
using UnityEngine;using FairyGUI;

public class VCurtain : Dialog
{
    public Transition CurtainAction;

    public override void InitItems()
    {
        base.InitItems();

        CurtainAction = Self.GetTransition("t0");
        Self.touchable = false;
    }

    public void ShowCurtain()
    {
        if (CurtainAction.playing) CurtainAction.Stop();
        CurtainAction.Play(CurtainActionEnd);
    }

    public void CurtainActionEnd()
    {
        Close();
    }

}
