/*
 * Drives the manual mini-game screen for ManualGameManger. It counts down the level's time limit,
 * shows five level markers and the crystal count, and switches between the failure, win and reward
 * panels. SetLevelInfo must run before SetContent or RefreshLevel for the timer to be set up.
 * Update then ticks the clock and reports a timeout through MGameManger.Die(true). After a failure
 * a countdown runs, during which a rewarded video revives the player and a tap restarts the level.
 * A win plays the box transition and then opens the reward popup. The joystick feeds the shuriken
 * of SquareManger's CurrentAbnormitySquare.
 */
using UnityEngine;
using System.Collections;
using FairyGUI;
using jalriNor.Excel;

public class VGame : View {

    private JoystickModule _joystick;

    public float Cos45, Sin45;

    private LevelInfoNew levelInfo;
    private ManualGameManger mgManger;

    private GTextField timeText;
    public GButton BackBtn { get; set; }
    public GProgressBar Timer;
    public GProgressBar FaildClockBar;

    public GGroup Others;
    public GGroup TipG;
    public GGroup FailedG;
    public GGroup WinG;
    public GGroup BoxG;          //获得奖励提示
    public GLoader[] Tips;
    public GTextField frontLv;
    public GTextField currentLv;
    public GTextField failedText;
    public GButton ADBtn;
    public GButton TapBtn;

    public enum State {
        Died, Clear
    }

    private State state;

    private Transition BoxAction;
    private GTextField GemText;

    public GGroup DebugG;
    public GButton add;
    public GButton sub;
    public GTextField lv;
    public GTextField time;

    private Coroutine fClock;
    private float clockTime;
    private float allClockTime;

    public override void InitItems() {
        base.InitItems();

        BackBtn = FindObject("n4").asButton;
        // Clicks are ignored until DelayShowBack clears BackLock; after that the button switches
        // the game to AutoCut mode.
        BackBtn.onClick.Add(() => {
            if (BackLock) {
                return;
            }
            SingletonObj<GameManger>.Instance.ChangeGameType( GameManger.GameType.AutoCut);
        });



        Cos45 = Mathf.Cos(45 * Mathf.Deg2Rad);
        Sin45 = Mathf.Sin(45 * Mathf.Deg2Rad);

        _joystick = new JoystickModule(Self);
        _joystick.onMove.Add(__joystickMove);
        _joystick.onEnd.Add(__joystickEnd);

        Timer = FindObject("n6").asProgress;
        timeText = Timer.GetChild("n2").asTextField;

        TipG = FindObject("mask").asGroup;
        TipG.visible = false;

        FailedG = FindObject("LFailed").asGroup;
        FailedG.visible = false;

        WinG = FindObject("LClear").asGroup;
        WinG.visible = false;

        BoxG = FindObject("gBox").asGroup;
        BoxG.visible = false;
        add = FindObject("n44").asButton;
        // These debug buttons step the stored MiniLevel within 1 to 20 and relabel it. Their group
        // is hidden at the end of InitItems.
        add.onClick.Add(() => {
            int lv = DataManger.Instance.GetInt(DataManger.DataKey.MiniLevel, 1);
            if (lv < 20) {
                DataManger.Instance.SetInt(DataManger.DataKey.MiniLevel, lv + 1);
                this.lv.text = "lvl" + (lv + 1);
            }
        });

        sub = FindObject("n42").asButton;
        sub.onClick.Add(() => {
            int lv = DataManger.Instance.GetInt(DataManger.DataKey.MiniLevel, 1);
            if (lv > 1) {
                DataManger.Instance.SetInt(DataManger.DataKey.MiniLevel, lv - 1);
                this.lv.text = "lvl" + (lv - 1);
            }
        });
        lv = FindObject("nLV5").asTextField;
        time = FindObject("n000").asTextField;

        // The order of this array, not the object names, is the marker order that SetTips and
        // setTip index.
        Tips = new GLoader[5];

        Tips[0] = FindObject("n13").asLoader;
        Tips[1] = FindObject("n12").asLoader;
        Tips[2] = FindObject("n10").asLoader;
        Tips[3] = FindObject("n11").asLoader;
        Tips[4] = FindObject("n47").asLoader;

        frontLv = FindObject("n110").asTextField;
        currentLv = FindObject("n17").asTextField;

        FaildClockBar = FindObject("n38").asProgress;

        ADBtn = FindObject("n36").asButton;
        ADBtn.onClick.Add(this.FaildAd);
        TapBtn = FindObject("n23").asButton;
        TapBtn.onClick.Add(tapContinue);
        failedText = FindObject("n34").asTextField;
        BoxAction = Self.GetTransition("t0");

        GemText = FindObject("Pay_n").asTextField;

        DebugG = FindObject("DeBug").asGroup;
        DebugG.visible = false;
    }


    public override void SetContent() {
        base.SetContent();
        mgManger = SingletonObj<GameManger>.Instance.MGameManger;
        // Without level info from SetLevelInfo, the timer keeps whatever values it had before.
        if (levelInfo != null) {
            allClockTime = levelInfo.time_limit;
            clockTime = allClockTime;
            setTimer();
        }

        BackBtn.visible = false;
        // BackLock blocks the back and ad buttons for the first second, until DelayShowBack
        // releases it.
        BackLock = true;
        StartCoroutine(DelayShowBack());

        TipG.visible = false;

        FailedG.visible = false;

        WinG.visible = false;

        BoxG.visible = false;
        int lv = DataManger.Instance.GetInt(DataManger.DataKey.MiniLevel, 1);
        this.lv.text = "lvl" + lv;

        SetTop();
    }

    public void SetGem(int Count) {
        GemText.text = "x" + Count;
    }

    public void SetTop() {
        int lv = DataManger.Instance.GetInt(DataManger.DataKey.MiniLevel, 1);
        // Level numbers are padded to two digits, so level 7 shows 07 and the next slot shows 08.
        frontLv.text = lv < 10 ? "0" + lv : "" + lv;
        currentLv.text = (lv + 1) < 10 ? "0" + (lv + 1) : "" + (lv + 1);

        SetTips();
        SetGem(SingletonObj<GameManger>.Instance.MGameManger.CrystalCount);
    }


    public void SetTips() {
        // i is the current level counted from 1. For CurrentLvIndex 1, i is 2: markers 0 and 1 get
        // state -1, marker 1 is then overwritten with 0, and markers 2 to 4 get 1. From i 6 on,
        // all five markers get -1.
        int i = SingletonObj<GameManger>.Instance.MGameManger.CurrentLvIndex + 1;
        if (i < 6) {
            for (int j = 0; j < i; j++) {
                setTip(j, -1);
            }
            setTip(i - 1, 0);
            for (int j = i + 1; j <= 5; j++) {
                setTip(j - 1, 1);
            }
        } else {
            for (int j = 0; j < 5; j++) {
                setTip(j, -1);
            }
        }
    }

    private void setTip(int i, int state) {
        // Markers 0 to 3 share one set of three images. Marker 4 has its own set, in which states
        // -1 and 0 show the same image. Any other state value leaves the url unchanged.
        if (i < 4) {
            switch (state) {
                case -1:
                    Tips[i].url = "ui://qf7u6hrxiu2ron";
                    break;
                case 0:
                    Tips[i].url = "ui://qf7u6hrxiu2roo";
                    break;
                case 1:
                    Tips[i].url = "ui://qf7u6hrxiu2rop";
                    break;
            }
        } else {
            switch (state) {
                case -1:
                    Tips[i].url = "ui://qf7u6hrxiu2rp6";
                    break;
                case 0:
                    Tips[i].url = "ui://qf7u6hrxiu2rp6";
                    break;
                case 1:
                    Tips[i].url = "ui://qf7u6hrxiu2roq";
                    break;
            }
        }
    }
    /// <summary>
    /// 关卡挑战失败
    /// </summary>
    internal void Die(bool isTimeOut) {
        StartCoroutine(die(isTimeOut));
    }

    private IEnumerator die(bool isTimeOut) {
        // A timeout shows the failure panel at once; any other failure waits one second first.
        if (!isTimeOut) {
            yield return new WaitForSeconds(1);
        }
        FaildClockBar.visible = true;
        ADBtn.visible = true;
        // The ad button is grayed while no rewarded video is ready, and SecondUpdate brightens it
        // once one is.
        setBtnState(!DoodlePlatform.IsVideoAdsReady());
        if (isTimeOut) {
            failedText.text = "TIME OUT!";
        } else {
            failedText.text = "LEVEL FAILED!";
        }
        state = State.Died;
        FailedG.visible = true;
        TipG.visible = true;
        TapBtn.visible = false;
        // The handle is kept so that a revive or a restart can stop this countdown.
        fClock = StartCoroutine(failedClock());
    }

    private IEnumerator failedClock() {
        yield return null;
        float time = 0;
        float all = GameParameter.MiniGameFaildTime;
        while (time < all) {
            time += Time.deltaTime;
            // The bar counts down from 100; with a 10 second limit it reads 75 after 2.5 seconds.
            // The continue button appears once half of the time has passed.
            FaildClockBar.value = (int)(100 - time * 100 / all);
            if (TapBtn.visible == false && time > all / 2f) {
                TapBtn.visible = true;
            }
            yield return null;
        }
        // When time runs out only the bar and the ad button hide. The failure panel stays, so
        // tapContinue can still restart.
        FaildClockBar.visible = false;
        ADBtn.visible = false;
    }

    private void FaildAd(EventContext context) {
        if (BackLock) {
            return;
        }
        // In the Windows editor the reward callback runs straight away, so a revive can be tested
        // without an ad.
        if (Application.platform == RuntimePlatform.WindowsEditor) {
            VideoClose("");
            FailedG.visible = false;
            TipG.visible = false;
        } else if (SingletonObj<GameManger>.Instance.ShowAD(VideoClose, VideoSkip)) {
            FailedG.visible = false;
            TipG.visible = false;
        }
    }

    /// <summary>
    /// Callback for a watched video: it logs the view twice, revives through MGameManger and stops
    /// the failure countdown.
    /// </summary>
    public void VideoClose(string type) {
        FlurryLogger.Instance.Ad_Video("MiniFaildAD");
        FlurryLogger.Instance.Ad_Video("Total");
        SingletonObj<GameManger>.Instance.MGameManger.Revive();
        setBtnState(!DoodlePlatform.IsVideoAdsReady());
        StopCoroutine(fClock);
    }

    public void VideoSkip(string type) {
        FailedG.visible = true;
        TipG.visible = true;
        setBtnState(!DoodlePlatform.IsVideoAdsReady());
    }

    public override void SecondUpdate() {
        base.SecondUpdate();
        // This only moves the button from gray to active; graying happens in die and in the video
        // callbacks.
        if (ADBtn.grayed && DoodlePlatform.IsVideoAdsReady()) {
            setBtnState(false);
        }
    }

    private void setBtnState(bool isGray) {
        if (isGray) {
            ADBtn.GetChild("Member_Watch_effbg").visible = false;
            ADBtn.grayed = true;
        } else {
            ADBtn.GetChild("Member_Watch_effbg").visible = true;
            ADBtn.grayed = false;
        }
    }


    private void tapContinue(EventContext context) {
        // Taps count only in the Died state, which die sets. The countdown is stopped before the
        // level restarts.
        if (state == State.Died) {
            StopCoroutine(fClock);
            SingletonObj<GameManger>.Instance.MGameManger.Restart();
        }
    }
    /// <summary>
    /// 延迟显示返回按钮
    /// </summary>
    public IEnumerator DelayShowBack() {
        yield return new WaitForSeconds(1);
        BackLock = false;
        BackBtn.visible = true;
    }


    /// <summary>
    /// Negative time is not drawn, so the last non-negative value stays on screen.
    /// </summary>
    private void setTimer() {
        if (clockTime < 0) {
            return;
        }

        // The bar shows the share of time left, and the debug label shows whole seconds elapsed. A
        // 60 second limit with 45 seconds left gives 75 and 15s.
        Timer.value = clockTime * 100 / allClockTime;

        timeText.text = "TIME LEFT:" + GetTimeString((int)clockTime);
        time.text = ((int)(allClockTime - clockTime)) + "s";
    }

    /// <summary>
    /// Turns seconds into a two-digit mm:ss text: 125 gives f 5 and s 2, so it shows 02:05. Minutes
    /// wrap at 60, and negative input gives 00:00.
    /// </summary>
    public string GetTimeString(int time) {
        int second = time;
        if (second >= 0) {
            string ss;
            string ff;
            int f = second % 60;
            second /= 60;
            int s = second % 60;

            ss = s < 10 ? "0" + s : "" + s;
            ff = f < 10 ? "0" + f : "" + f;

            return ss + ":" + ff;
        }
        return "00:00";
    }
    public void Update() {


        // The clock does not tick in AutoCut mode or while the mini game is not playing.
        if (SingletonObj<GameManger>.Instance.CurrentGameType == GameManger.GameType.AutoCut) {
            return;
        }
        if (mgManger.IsPlaying && clockTime > 0) {
            clockTime -= Time.deltaTime;
            setTimer();
            // Die(true) is reported only once, because afterwards clockTime no longer passes the
            // clockTime > 0 check.
            if (clockTime <= 0) {
                SingletonObj<GameManger>.Instance.MGameManger.Die(true);
            }
        }
    }

    private void __joystickMove(EventContext context) {
        var pos = (Vector2)context.data;
        // The drag vector is reversed and its length divided by 100, so a drag of length 50 gives
        // strength 0.5.
        SingletonObj<SquareManger>.Instance.CurrentAbnormitySquare.Shuriken.SetTouchData(-pos.normalized, pos.magnitude / 100f);
    }

    private void __joystickEnd() {
        // Releasing the joystick sends a zero direction and zero strength.
        SingletonObj<SquareManger>.Instance.CurrentAbnormitySquare.Shuriken.SetTouchData(new Vector2(0, 0), 0f);
    }

    internal void SetLevelInfo(LevelInfoNew CurrentLevel) {
        levelInfo = CurrentLevel;
    }

    /// <summary>
    /// Resets the clock to the level limit, redraws the markers and hides every result panel,
    /// without touching BackLock.
    /// </summary>
    internal void RefreshLevel() {
        if (levelInfo != null) {
            allClockTime = levelInfo.time_limit;
            clockTime = allClockTime;
            setTimer();
        }

        SetTips();

        TipG.visible = false;

        FailedG.visible = false;

        WinG.visible = false;

        BoxG.visible = false;
    }

    public void Win() {
        StartCoroutine(win());
    }

    private IEnumerator win() {
        // After one second the reward box shows and its transition plays. GetReward runs as the
        // transition's completion callback.
        yield return new WaitForSeconds(1);
        BoxG.visible = true;
        TipG.visible = true;
        TapBtn.visible = false;
        BoxAction.Play(GetReward);
    }

    public void GetReward() {
        // A reward id of "0" skips the popup entirely. Ids not listed below still open the popup,
        // but without a SetReward call.
        if (levelInfo != null && levelInfo.level_reward_id != "0") {
            var RewardPopup = UIManger.Instance.UI<VRewardPropup>();

            switch (levelInfo.level_reward_id) {
                case "Lucky_Box":

                    RewardPopup.SetReward(VRewardPropup.RewardType.RewardBox, levelInfo.reward_count, Main.SenderType.Spin);
                    break;

                case "Diamond":

                    RewardPopup.SetReward(VRewardPropup.RewardType.Diamond, levelInfo.reward_count, Main.SenderType.Spin);

                    break;

                case "Earnings":

                    RewardPopup.SetReward(VRewardPropup.RewardType.Up_Earnings, levelInfo.reward_count, Main.SenderType.Spin);
                    // Earnings and offline rewards are also added to their stored totals, and the
                    // buffs are recomputed right away.
                    int upEarnings = DataManger.Instance.GetInt(DataManger.DataKey.MiniEarningsUp, 0);
                    DataManger.Instance.SetInt(DataManger.DataKey.MiniEarningsUp, upEarnings + levelInfo.reward_count);
                    BuffManger.Instance.RefreshBuff();
                    break;

                case "Offline Earnings":

                    RewardPopup.SetReward(VRewardPropup.RewardType.Up_Offline, levelInfo.reward_count, Main.SenderType.Spin);

                    int upOffline = DataManger.Instance.GetInt(DataManger.DataKey.MiniOfflineUp, 0);
                    DataManger.Instance.SetInt(DataManger.DataKey.MiniOfflineUp, upOffline + levelInfo.reward_count);
                    BuffManger.Instance.RefreshBuff();
                    break;
            }
            // NeedJumpToMain is set on the popup before Show is called.
            RewardPopup.NeedJumpToMain = true;
            UIManger.Instance.Show<VRewardPropup>();

        }
    }
    internal void AllClear() {
        // This only reveals the clear group; SetContent and RefreshLevel hide it again.
        WinG.visible = true;
    }
}
