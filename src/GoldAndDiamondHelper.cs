/*
 * Keeps lists of gold and diamond text fields and writes the current balances into each visible
 * one. Add methods register a field only once, and remove methods drop it. Refresh methods use the
 * value passed in, or else read the stored balance from DataManger. RefreshAll updates diamonds
 * first, then gold.
 */
using FairyGUI;
using System.Collections.Generic;

public class GoldAndDiamondHelper
{
    List<GTextField> GoldTexts = new List<GTextField>();
    List<GTextField> DiamondTexts = new List<GTextField>();

    public GoldAndDiamondHelper()
    {
        
    }
    public void AddGoldText(GTextField text)
    {
        if (this.GoldTexts.Contains(text) == false)
        {
            this.GoldTexts.Add(text);
        }
    }
    public void RemoveGoldText(GTextField text)
    {
        if (this.GoldTexts.Contains(text) == true)
        {
            this.GoldTexts.Remove(text);
        }
    }

    /// <summary>
    /// When addAction is true, the parent's "BTPay" child gets a click handler that opens
    /// VPurchase. The handler is added on every such call, whether or not the text was new.
    /// </summary>
    public void AddDiamondText(GTextField text,bool addAction = true)
    {
        if (this.DiamondTexts.Contains(text) == false)
        {
            this.DiamondTexts.Add(text);
        }
        if (addAction)
        {
            text.parent.GetChild("BTPay").onClick.Add(() =>
            {
                UIManger.Instance.Show<VPurchase>();

            });
        }
    }

    public void RemoveDiamondText(GTextField text)
    {
        if (this.DiamondTexts.Contains(text) == true)
        {
            this.DiamondTexts.Remove(text);
        }
    }
    public void RefreshAllGoldTexts(string gold)
    {
        for (int i = 0; i < GoldTexts.Count; i++)
        {
            // Hidden fields are skipped, so they keep their old text until a later refresh finds
            // them visible.
            if(GoldTexts[i].visible)
                GoldTexts[i].text = gold;
        }
    }

    public void RefreshAllGoldTexts(BigNumber gold = null)
    {
        // A null argument means the stored gold balance is read instead.
        if (gold == null)
        {
            gold = new BigNumber(DataManger.Instance.GetBigNumber(DataManger.DataKey.Gold));
        }
        RefreshAllGoldTexts(gold.ToString());

    }
    public void RefreshAllDiamondTexts(int diamond = -1)
    {
        // The default of -1 means the stored diamond count is read, passing
        // GameParameter.InitDiamond and 0 along with the key.
        if (diamond == -1)
        {
            diamond = DataManger.Instance.GetInt(DataManger.DataKey.Diamond, GameParameter.InitDiamond, 0);
        }
        for (int i = 0; i < DiamondTexts.Count; i++)
        {
            if (DiamondTexts[i].visible)
                DiamondTexts[i].text = diamond + string.Empty;
        }
    }

    public void RefreshAll()
    {
        RefreshAllDiamondTexts();
        RefreshAllGoldTexts();

    }
}
