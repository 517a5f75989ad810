/*
 * Turns a purchase result, given as an integer id, into a reward. When the UI manager is
 * initialised, the matching purchase or VIP view applies the reward. Otherwise the reward is
 * written straight into saved data through DataManger. Ids 0 to 5 are diamond packs, 6 adds
 * diamonds plus a day of gold, 100 unlocks VIP, and any other id is ignored.
 */
using UnityEngine;

public class GameUnityHandler : MonoBehaviour {
    // Diamond Base
    int[] diamond = new int[] { 80, 240, 560, 1280, 3400, 7600 };
    private static bool sProcessing = false;

	void Awake () {

	}

	void OnDestroy() {

	}


	void Start () {
		
	}

	public void OnPurchaseSuccess(int id) {

        switch (id)
        {
            case 0:
            case 1:
            case 2:
            case 3:
            case 4:
            case 5:
                // Without an initialised UI the grant goes to saved data. For example, id 2 adds
                // 560 to the stored count, which defaults to GameParameter.InitDiamond when unset.
                if (UIManger.Instance.Inited)
                {
                    UIManger.Instance.UI<VPurchase>().BuySuccess(id);
                }
                else
                {
                    var diamondData = DataManger.Instance.GetInt(DataManger.DataKey.Diamond, GameParameter.InitDiamond);
                    DataManger.Instance.SetInt(DataManger.DataKey.Diamond, diamondData + diamond[id]);
                }
                break;
            case 6:
                if (UIManger.Instance.Inited)
                {
                    UIManger.Instance.UI<VPurchase>().BuyLtoSuccess();
                }
                else
                {
                    var diamondData = DataManger.Instance.GetInt(DataManger.DataKey.Diamond, GameParameter.InitDiamond);
                    DataManger.Instance.SetInt(DataManger.DataKey.Diamond, diamondData + 100);
                    var goldData = DataManger.Instance.GetBigNumber(DataManger.DataKey.Gold);
                    var gold = CalculateMoneyHelper.GetBaseGoldPerSec();
                    // One day of base gold income is the per-second rate times 3600 * 24 = 86400
                    // seconds.
                    goldData.Add(BigNumber.Times(gold, 3600 * 24d));
                    DataManger.Instance.SetBigNumber(DataManger.DataKey.Gold, goldData);
                }
                break;
            case 100:
                if (UIManger.Instance.Inited)
                {
                    UIManger.Instance.UI<VVIP>().BuySuccess();
                }
                else
                {
                    DataManger.Instance.SetBool(DataManger.DataKey.VIP, true);
                }
                
                break;
        }
	}

	/// <summary>
	/// Failures only reach the views, and both views receive every failed id; without an
	/// initialised UI nothing happens.
	/// </summary>
	public void OnPurchaseError(int id) {
        if (UIManger.Instance.Inited)
        {
            UIManger.Instance.UI<VPurchase>().BuyFail(id);
            UIManger.Instance.UI<VVIP>().BuyFail(id);
        }
    }

}
