/*
 * Asks the player to confirm quitting: Yes saves the stored data and quits the application, and No
 * returns to the previous screen.
 */
using FairyGUI;
using UnityEngine;

public class VQuit : Dialog
{
    private GButton YesBtn;
    private GButton NoBtn;


    public override void InitItems()
    {
        base.InitItems();
        YesBtn = FindObject("Quit_BT_Yes").asButton;
        YesBtn.onClick.Add(()=>
        {
            // Stops a second tap from saving and quitting again; SetContent turns it back on each
            // time the dialog opens.
            YesBtn.touchable = false;
            DataManger.Instance.Save();
            Application.Quit();
        });
        NoBtn = FindObject("Quit_BT_No").asButton;
        NoBtn.onClick.Add(()=>
        {
            UIManger.Instance.GoBack();
        });
        
    }

    public override void SetContent()
    {
        
        base.SetContent();
        YesBtn.touchable = true;
        
    }
    
}
