/*
 * Rating prompt whose close and rate buttons both ignore taps while BackLock is set; the rate
 * button hands off to DoodlePlatform.Rate.
 */
using FairyGUI;
using UnityEngine;

public class VRate : Dialog
{
    public GButton CloseBtn;
    public GButton RateBtn;

    public override void InitItems()
    {
        base.InitItems();
        CloseBtn = FindObject("FreeUpgradeClose").asButton;
        CloseBtn.onClick.Add(()=>
        {
            if (BackLock)
            {
                return;
            }
            UIManger.Instance.GoBack();
        });

        RateBtn = FindObject("n16").asButton;
        RateBtn.onClick.Add(() =>
        {
            if (BackLock)
            {
                return;
            }
            DoodlePlatform.Rate();
        });
    }

    public override void SetContent()
    {
        base.SetContent();
        SoundManager.Instance.PlayingSound("popup");
    }

    public override void Close()
    {
        base.Close();
    }

    public override void CloseActionEnd()
    {
        base.CloseActionEnd();
        // Advances the tutorial only when it is at step 14, and only after the closing animation
        // has finished.
        if (TutorialManger.Instance.Step == 14)
        {
            TutorialManger.Instance.Next();
        }
    }
}
