using UnityEngine;using FairyGUI;

public class VCurtain : Dialog
{
    public Transition ToastAction;

    public override void InitItems()
    {
        base.InitItems();

        ToastAction = Self.GetTransition("t0");
        Self.touchable = false;
    }

    public void ShowCurtain()
    {
        if (ToastAction.playing) ToastAction.Stop();
        ToastAction.Play(CurtainActionEnd);
    }

    public void CurtainActionEnd()
    {
        Close();
    }

}
