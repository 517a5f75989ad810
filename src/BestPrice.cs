/*
 * Holds an item's table row with its base and current purchase prices. RefreshPrice rebuilds the
 * current price from the stored buy count and the knife discount.
 */
using jalriNor.Excel;
using UnityEngine;
/// <summary>
/// 用以标记当前可购买的最强骑士
/// </summary>
public class BestPrice {
    public ItemInfo Info;
    public BigNumber BasePrice;
    public BigNumber Price;

    public BestPrice(ItemInfo info, BigNumber price) {
        Info = info;
        Price = price;
        BasePrice = new BigNumber();
        BasePrice.SetNumber(Info.item_price, Info.price_unit);

    }

    public void RefreshPrice() {
        int BuyCount = DataManger.Instance.GetInt(DataManger.DataKey.BuyShuriken, 0, Info.item_level);
        BasePrice.SetNumber(Info.item_price, Info.price_unit);
        // The price grows geometrically with each purchase. With item_price_grow 1.1 and 2 buys,
        // the price is the base times 1.21. A discount is applied only when it is below 1.
        Price = BigNumber.Times(BasePrice, Mathf.Pow( Info.item_price_grow,BuyCount));
        if (BuffManger.Instance.KnifeDiscount < 1) {
            Price = BigNumber.Times(Price, BuffManger.Instance.KnifeDiscount);
        }
    }
}
