/*
 * Adds open and close animations to a page. The transitions "flash1" and "flash2" are looked up
 * after the component loads. BackLock stays set while the open animation plays, and the real hide
 * waits until the close animation ends. Its "Dialog" page type makes the UI manager stack it over
 * other pages instead of closing them.
 */
using FairyGUI;
using UnityEngine;

public class Dialog : PageBase
{
    public Transition ShowAction;
    public Transition CloseAction;

    public override void SetComponent(string name)
    {
        base.SetComponent(name);
    }

    public override void InitItems()
    {
        base.InitItems();
        ShowAction = Self.GetTransition("flash1");
        CloseAction = Self.GetTransition("flash2");
    }

    public override void Show()
    {
        base.Show();
        
        if (ShowAction != null)
        {
            ShowAction.Play(ShowActionEnd);
            // Set after Play starts, so Back and any button that checks BackLock do nothing until
            // ShowActionEnd clears it.
            BackLock = true;
        }

    }

    public virtual void ShowActionEnd()
    {
        BackLock = false;
    }

    public override void Close()
    {
        if (CloseAction != null)
        {
            // base.Close runs from CloseActionEnd, so IsShowing stays true and the component stays
            // visible until the animation finishes.
            CloseAction.Play(CloseActionEnd);
        }
        else
        {
            base.Close();
        }
    }

    public virtual void CloseActionEnd()
    {
        base.Close();
    }

    public override void SetContent()
    {
        base.SetContent();
    }

    public override string GetPageType()
    {
        return "Dialog";
    }

    public override string Esc()
    {
        return string.Empty;
    }

    public override void SecondUpdate()
    {
    }

    public override void SecondUpdateByShowing()
    {
        base.SecondUpdateByShowing();
    }
}
