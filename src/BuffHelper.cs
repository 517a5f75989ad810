/*
 * Pushes shared buff and shuriken values into Main's UI. It sets the earnings multiplier label on
 * every Update and the current square's knife counter when asked.
 */
using FairyGUI;
using UnityEngine;

public class BuffHelper {
    private Main main;

    private Buff GoldAddition;

    public BuffHelper(Main main) {
        this.main = main;
        GoldAddition = new Buff(main.FindObject("coin_up_n").asTextField);
    }

    public void ChangeKnifeCount(bool isPlayAction = true) {
        // Shows the shuriken count over ShurikenManger.MaxShurikenCut, and does nothing while no
        // square is current.
        if (SingletonObj<SquareManger>.Instance.CurrentSquare != null) {
            SingletonObj<SquareManger>.Instance.CurrentSquare
                .SetSquareKnifeCount(SingletonObj<ShurikenManger>.Instance.Shurikens.Count + "/" + ShurikenManger.MaxShurikenCut);
        }
    }

    public void Update() {

        GoldAddition.SetCount(BuffManger.Instance.EarningsUp);

    }

    public class Buff {
        private GTextField count;

        public Buff(GTextField count) {
            this.count = count;
        }

        public void SetCount(float num) {
            // At 10 or more one decimal is kept, so 12.34 shows as x12.3. Below 10 two decimals
            // are kept, so 1.5 shows as x1.50.
            if (num >= 10) {
                count.text = "x" + num.ToString("#00.0");
            } else {
                count.text = "x" + num.ToString("#0.00");
            }
        }
    }

}
