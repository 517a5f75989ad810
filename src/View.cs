/*
 * Page type whose only behaviour is reporting "View". Because of this, the UI manager closes all
 * listed pages when it is shown and returns to it when a later view closes.
 */
using FairyGUI;

public class View : PageBase
{
    public View() : base()
    {
    }

    public override void SetComponent(string name)
    {
        base.SetComponent(name);
    }

    public override void InitItems()
    {
        base.InitItems();
    }

    public override void SetContent()
    {
        base.SetContent();
    }

    public override string GetPageType()
    {
        return "View";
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
