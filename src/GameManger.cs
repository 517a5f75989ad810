/*
 * Drives the main game loop. Start waits for the UI, subscribes to pause and resume messages,
 * starts a cutting round and then offers offline earnings for the time since LastOnlineTime, which
 * Update rewrites every second. ChangeGameType switches between the main field and the mini game
 * run by the ManualGameManger that Awake adds. While a rewarded video plays, IsRewardAdShow is set
 * so that returning from the ad is not counted as time away.
 */
using System;
using System.Collections;
using UnityEngine;
using jalriNor.Excel;

/// <summary>
/// 游戏流程：割草回合、模式切换、广告和离线收益
/// </summary>
public class GameManger : SingletonObj<GameManger>
{
    public enum GameType
    {
        /// <summary>
        /// Main, grasscut and AutoCut all have value 0, so a check against Main also matches the
        /// other two.
        /// </summary>
        Main = 0,
        grasscut = 0,
        AutoCut = 0,
        ManuallyCut = 1,
    }

    public GameType CurrentGameType = GameType.Main;
    public ManualGameManger MGameManger;

    /// <summary>
    /// −1 means no pause has been recorded, so a resume without an earlier pause is ignored.
    /// </summary>
    private float pausedAt = -1;
    private bool pausedByAd;
    private float saveTime;

    public override void Awake()
    {
        base.Awake();
        MGameManger = gameObject.AddComponent<ManualGameManger>();
    }

    IEnumerator Start()
    {
        // Read before the first yield because Update overwrites LastOnlineTime on its first frame.
        DateTime last = DataManger.Instance.GetDateTime(DataManger.DataKey.LastOnlineTime);
        while (!UIManger.Instance.Inited)
            yield return null;
        UnityHandler.Instance.onHandle += onHandle;
        StartCut();
        while (UIManger.Instance.IsInLoading)
            yield return null;
        if (last.Ticks != 0)
            ShowOffline((long)(DateTime.UtcNow - last).TotalSeconds);
    }

    void Update()
    {
        saveTime -= Time.deltaTime;
        // saveTime starts at 0, so the first frame writes the time at once and later writes come
        // about once a second.
        if (saveTime <= 0)
        {
            saveTime = 1;
            DataManger.Instance.SetDateTime(DataManger.DataKey.LastOnlineTime, DateTime.UtcNow);
        }
    }

    /// <summary>
    /// 开始新一轮割草
    /// </summary>
    public void StartCut()
    {
        if (CurrentGameType == GameType.Main)
            SingletonObj<SquareManger>.Instance.Next();
    }

    /// <summary>
    /// 每把刀割完时调用，草割完则方阵消失并开始下一轮
    /// </summary>
    public void CutEnd()
    {
        SquareManger squares = SingletonObj<SquareManger>.Instance;
        // Ends the round only while cutting is in progress and CheckGrasses returns false for the
        // current square.
        if (squares.isInCutting && squares.CurrentSquare != null && !squares.CurrentSquare.CheckGrasses())
            squares.Disappear();
    }

    /// <summary>
    /// 手动：收起主场地，进入小游戏的当前小关；自动：清掉小游戏场地和刀片，回主界面重新开始割草
    /// </summary>
    public void ChangeGameType(GameType type)
    {
        CurrentGameType = type;
        SquareManger squares = SingletonObj<SquareManger>.Instance;
        CameraController camera = SingletonObject<CameraController>.Instance;
        if (type == GameType.ManuallyCut)
        {
            squares.DisappearImmediately();
            LevelInfoNew stage = MGameManger.currentStage();
            squares.CreateAbnormitySquare(stage);
            camera.ChangeToMiniGame();
            UIManger.Instance.UI<VGame>().SetLevelInfo(stage);
            UIManger.Instance.Show<VGame>();
            squares.CurrentAbnormitySquare.Show();
        }
        else
        {
            MGameManger.IsPlaying = false;
            // Stopping the mini game coroutines keeps a pending next() from rebuilding a field
            // after it has been cleared.
            MGameManger.StopAllCoroutines();
            Destroy(squares.CurrentAbnormitySquare.Shuriken.gameObject);
            squares.ClearAbnormitySquare();
            camera.ChangeToNormal();
            UIManger.Instance.Show<Main>();
            StartCut();
        }
    }

    public bool CanShowAD
    {
        get { return DoodlePlatform.IsVideoAdsReady(); }
    }

    public bool ShowAD(UnityHandler.OnVideoClose onClose, UnityHandler.OnVideoSkip onSkip)
    {
        if (!CanShowAD)
            return false;
        // Removes handlers from earlier ads so they don't fire again. videoEnd is added to both
        // close and skip so the ad flag is cleared either way.
        UnityHandler.Instance.CLearAllVideoEvent();
        UnityHandler.Instance.onVideoClose += onClose;
        UnityHandler.Instance.onVideoClose += videoEnd;
        if (onSkip != null)
            UnityHandler.Instance.onVideoSkip += onSkip;
        UnityHandler.Instance.onVideoSkip += videoEnd;
        DataManger.Instance.SetBool(DataManger.DataKey.IsRewardAdShow, true);
        DoodlePlatform.ShowVideoAds();
        return true;
    }

    void videoEnd(string type)
    {
        DataManger.Instance.SetBool(DataManger.DataKey.IsRewardAdShow, false);
    }

    public void ShowInternalAD()
    {
        if (DataManger.Instance.GetBool(DataManger.DataKey.VIP, false))
            return;
        if (DoodlePlatform.IsInterstitialAdsReady())
            DoodlePlatform.ShowAds();
    }

    void onHandle(UnityHandler.Message message)
    {
        if (message == UnityHandler.Message.onPause)
        {
            pausedAt = Time.realtimeSinceStartup;
            // Captured at pause time: if a rewarded video caused the pause, the resume gives no
            // offline reward.
            pausedByAd = DataManger.Instance.GetBool(DataManger.DataKey.IsRewardAdShow);
            DataManger.Instance.SetDateTime(DataManger.DataKey.LastOnlineTime, DateTime.UtcNow);
            DataManger.Instance.Save();
        }
        else if (message == UnityHandler.Message.onResume && pausedAt >= 0)
        {
            // Uses real time since startup, truncated to whole seconds, as the time away.
            long away = (long)(Time.realtimeSinceStartup - pausedAt);
            pausedAt = -1;
            if (!pausedByAd)
                ShowOffline(away);
            DataManger.Instance.SetBool(DataManger.DataKey.IsRewardAdShow, false);
        }
    }

    /// <summary>
    /// 离开时间达到离线收益最短档时显示离线收益
    /// </summary>
    void ShowOffline(long seconds)
    {
        // Example: if the steps start at 60 s and 600 s, 300 s away uses the 60 s step, and
        // anything under 60 s shows nothing.
        Offline step = CalculateMoneyHelper.GetOfflineStep(seconds);
        if (step == null)
            return;
        VOffline offline = UIManger.Instance.UI<VOffline>();
        offline.SetInterval(seconds);
        offline.SetMulti(step.video_rate);
        UIManger.Instance.Show<VOffline>();
    }
}
