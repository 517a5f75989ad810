/*
 * Runs the game's background countdowns as coroutines on one shared instance. The countdowns cover
 * a speed boost, an income boost, a free-item timer, random free drops onto empty board slots,
 * queued box drops, a recurring balloon, the daily reset and a two-phase limited offer. InitClock
 * starts them all. Each Start method stops its previous coroutine first, so calling it again never
 * leaves two copies subtracting time. The free-drop coroutine caches main and mergeHelper, and the
 * box coroutine uses those same fields. A box drop also resets FreeSrkTime. Static callbacks let
 * other components react when a boost starts or ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using jalriNor.Excel;
public class GameClock : SingletonObj<GameClock>
{
    /// <summary>
    /// 挂机加速时间
    /// </summary>
    public double speedClockTime;
    /// <summary>
    /// Last whole-second value written to storage. The countdown saves only when the truncated
    /// remaining time differs from this, so storage is written about once a second rather than
    /// every frame.
    /// </summary>
    public int speedClockTimeInt;
    /// <summary>
    /// Set from the stored time at start and by AddSpeedUpTime; only the countdown clears it, when
    /// the time runs out.
    /// </summary>
    public bool IsSpeedUp; //是否解锁加速
    public delegate void CallBack();
    /// <summary>
    /// Static, so subscribers register without holding an instance. It is invoked once at the end
    /// of every speed-up run, and the null check means having no subscribers is allowed.
    /// </summary>
    public static CallBack SpeedUpTimeOut;
    /// <summary>
    /// Invoked at the start of every speed-up run, including a run resumed from stored time after a
    /// restart.
    /// </summary>
    public static CallBack SpeedUpIn;
    /// <summary>
    /// Handle of the running speed countdown, kept so a restart can stop it before starting
    /// another.
    /// </summary>
    Coroutine speed;

    /// <summary>
    /// 挂机收入加成时间
    /// </summary>
    public double EaringsUpTime;
    /// <summary>
    /// Whole-second mirror of EaringsUpTime, used the same way as speedClockTimeInt to limit
    /// storage writes.
    /// </summary>
    public int EaringsUpTimeInt;
    public bool IsEaringsUp;  //是否解锁收入加成
    /// <summary>
    /// Invoked once at the end of every income-boost run; GoldRain uses it to stop its coin effect.
    /// </summary>
    public static CallBack EaringsUpTimeOut;
    public static CallBack EaringsUpIn;
    Coroutine earning;

    /// <summary>
    /// 免费刀倒计时
    /// </summary>
    public double FreeKnifeTime;
    /// <summary>
    /// True while a free item is waiting. The free-item coroutine stops counting until something
    /// outside it sets this back to false.
    /// </summary>
    public bool IsFreeKnife;

    /// <summary>
    /// free_knife value from the table row for the highest level reached, refreshed each time a
    /// free item becomes available.
    /// </summary>
    public int FreeKnifeLv;
    Coroutine freeKnife;

    /// <summary>
    /// 免费刀倒计时
    /// </summary>
    public double FreeSrkTime;
    /// <summary>
    /// Filled on the first frame of the free-drop coroutine and then also used by the box-drop
    /// coroutine.
    /// </summary>
    MergeHelper mergeHelper;
    Main main;
    Coroutine freeBox;

    Coroutine box;
    Coroutine ufo;

    /// <summary>
    /// Seconds until the next daily reset; it is computed by RefreshDailyTime and reduced every
    /// frame by DailyClock.
    /// </summary>
    public double RemainderTime;
    Coroutine daily;
    /// <summary>
    /// True when RemainderTime came from the device clock because server time is not available.
    /// DailyClock then waits at zero instead of applying a reset.
    /// </summary>
    public bool IsDailyLocal = false;
    /// <summary>
    /// Seconds left in the current offer phase; it is computed from the stored phase start and
    /// reduced every frame by LTOClock.
    /// </summary>
    public double LtoLeftTime;
    Coroutine Lto;


    /// <summary>
    /// Each Start call reads saved state at once before its coroutine begins, so IsSpeedUp and
    /// IsEaringsUp already reflect stored boost time when RefreshBuff runs last.
    /// </summary>
    public void InitClock()
    {
        StartSpeedUpClock();
        StartEaringsUpClock();
        StartFreeKnifeClock();
        StartFreeShurikenBoxClock();
        StartShurikenBoxClock();
        StartUFOClock();
        StartDailyClock();
        StartLtoClock();
        BuffManger.Instance.RefreshBuff();

    }

    #region 挂机加速倒计时
    public void StartSpeedUpClock()
    {

        // The stored value is whole seconds, because the countdown saves the truncated remainder.
        speedClockTime = DataManger.Instance.GetDouble(DataManger.DataKey.SpeedUpBuff+"time", 0);

        IsSpeedUp = speedClockTime > 0;
        // Without stopping the old coroutine, two loops would each subtract deltaTime and the
        // boost would drain twice as fast.
        if (speed != null) StopCoroutine(speed);
        speed = StartCoroutine(SpeedUpClock());


    }

    /// <summary>
    /// Ignores zero or negative time. The added time is picked up by the running coroutine on its
    /// next frame, and if the coroutine was idle a new run starts. The total is truncated and
    /// capped at 999: 5.7 + 10 gives 15, and 990 + 30 gives 999.
    /// </summary>
    public void AddSpeedUpTime(float time)
    {
        if (time > 0)
        {
            //开启buff
            IsSpeedUp = true;
            speedClockTime += time;

            speedClockTime = Mathf.Clamp((int)speedClockTime, 0, 999);
            BuffManger.Instance.RefreshSpeedUp();

        }
    }

    IEnumerator SpeedUpClock()
    {
        yield return null;
        while (true)
        {
            yield return null;



            // While idle the loop only polls each frame. A run starts as soon as time is positive,
            // whether that time came from storage or from AddSpeedUpTime.
            if (speedClockTime > 0)
            {
                IsSpeedUp = true;
                if (SpeedUpIn != null) SpeedUpIn();
                BuffManger.Instance.RefreshSpeedUp();
                SoundManager.Instance.StartBGM("bgm_speed");
                while (speedClockTime > 0)
                {
                    // The cast truncates toward zero. With 3.2 s left the saved value is 3, and it
                    // becomes 2 once the remainder drops below 3. A remainder such as -0.01 also
                    // truncates to 0, so the last saved value is never negative.
                    speedClockTime -= Time.deltaTime;
                    if (speedClockTimeInt!=(int)speedClockTime)
                    {
                        speedClockTimeInt = (int)speedClockTime;
                        DataManger.Instance.SetDouble(DataManger.DataKey.SpeedUpBuff + "time",speedClockTimeInt);
                    }
                    yield return null;

                }

                IsSpeedUp = false;
                BuffManger.Instance.RefreshSpeedUp();
                if (SpeedUpTimeOut != null) SpeedUpTimeOut();
                //如果没有其他加成且处于割草模式，则切回主界面bgm
                if (!IsEaringsUp && GameManger.Instance.CurrentGameType == GameManger.GameType.grasscut)
                {
                    SoundManager.Instance.StartBGM("bgm_1");
                }
            }




        }
    }
    #endregion
    #region 免费收益倒计时
    /// <summary>
    /// Same pattern as StartSpeedUpClock: it restores the stored seconds, sets the flag and
    /// restarts the coroutine.
    /// </summary>
    public void StartEaringsUpClock()
    {
        EaringsUpTime = DataManger.Instance.GetDouble(DataManger.DataKey.EarningsBuff + "time", 0);
        IsEaringsUp = EaringsUpTime > 0;
        if (earning != null) StopCoroutine(earning);
        earning = StartCoroutine(EaringsUpClock());


    }

    /// <summary>
    /// Adds the full time without the truncation and 999 cap that AddSpeedUpTime applies.
    /// </summary>
    public void AddEaringsUpTime(float time)
    {
        if (time > 0)
        {
            //开启buff
            IsEaringsUp = true;
            EaringsUpTime += time;

            BuffManger.Instance.RefreshEaringUp();

        }
    }

    IEnumerator EaringsUpClock()
    {
        yield return null;
        while (true)
        {
            // While idle this check runs once per frame, through the yield at the end of the outer
            // loop.
            if (EaringsUpTime > 0)
            {
                IsEaringsUp = true;
                if (EaringsUpIn != null) EaringsUpIn();
                SoundManager.Instance.StartBGM("bgm_speed");

                BuffManger.Instance.RefreshEaringUp();

                while (EaringsUpTime > 0)
                {
                    EaringsUpTime -= Time.deltaTime;
                    if(EaringsUpTimeInt!=(int)EaringsUpTime)
                    {
                        EaringsUpTimeInt = (int)EaringsUpTime;
                        DataManger.Instance.SetDouble(DataManger.DataKey.EarningsBuff + "time",EaringsUpTimeInt);
                    }
                    yield return null;

                }

                IsEaringsUp = false;
                BuffManger.Instance.RefreshEaringUp();
                if (EaringsUpTimeOut != null) EaringsUpTimeOut();
                //如果没有其他加成且处于割草模式，则切回主界面bgm
                if (!IsSpeedUp&&GameManger.Instance.CurrentGameType == GameManger.GameType.grasscut)
                {
                    SoundManager.Instance.StartBGM("bgm_1");
                }
            }
            yield return null;




        }
    }
    #endregion
    #region FreeKnife倒计时
    /// <summary>
    /// Clears only the waiting flag; FreeKnifeTime is kept, so time already counted carries over
    /// across restarts.
    /// </summary>
    public void StartFreeKnifeClock()
    {
        IsFreeKnife= false;
        if (freeKnife != null) StopCoroutine(freeKnife);
        freeKnife = StartCoroutine(FreeKnifeClock());
    }

    /// <summary>
    /// Reads the highest level reached (default 1) and takes free_knife from that level's table
    /// row.
    /// </summary>
    public void RefreshFreeKnifeLv()
    {
        int maxLv = DataManger.Instance.GetInt(DataManger.DataKey.MaxShurikenLevel,1);
        ItemInfo info = DataHelper.Instance.FindShuriken(maxLv);
        FreeKnifeLv = info.free_knife;
    }
    /// <summary>
    /// Clearing IsFreeKnife releases the coroutine's wait, and the 300-second count then starts
    /// again from zero.
    /// </summary>
    public void InitFreeKnife()
    {
        FreeKnifeTime = 0;
        IsFreeKnife = false;
    }
    /// <summary>
    /// Checks every 2 seconds until the highest level is at least 7 and no forced tutorial is
    /// running. Once that holds, the inner loop never exits, so the gate is never checked again.
    /// </summary>
    IEnumerator FreeKnifeClock()
    {
        while (true)
        {
            int MaxLv = DataManger.Instance.GetInt(DataManger.DataKey.MaxShurikenLevel, 1);
            //过完数字引导之后才开始计时
            if (MaxLv >= 7 && !TutorialManger.Instance.IsInForceTech)
            {
                while (true)
                {


                    //免费刀倒计时结束了
                    if (FreeKnifeTime >= 300)
                    {
                        FreeKnifeTime = 0;
                        IsFreeKnife = true;
                        MaxLv = DataManger.Instance.GetInt(DataManger.DataKey.MaxShurikenLevel, 1);
                        ItemInfo info = DataHelper.Instance.FindShuriken(MaxLv);
                        FreeKnifeLv = info.free_knife;

                        // Refreshes the shop cells if the shop is open, so the new free item
                        // appears without reopening it.
                        if (UIManger.Instance.CurrentView == "VShop")
                        {
                            UIManger.Instance.UI<VShop>().RefreshCells();
                        }
                        while (IsFreeKnife)
                        {
                            yield return null;
                        }
                    }



                    FreeKnifeTime += Time.deltaTime;

                    yield return null;


                }

            }
            yield return new WaitForSeconds(2);
        }
    }
    #endregion
    #region FSB免费刀倒计时
    public void StartFreeShurikenBoxClock()
    {

        if (freeBox != null) StopCoroutine(freeBox);
        freeBox = StartCoroutine(FreeShurikenBoxClock());
    }
    /// <summary>
    /// The threshold is drawn between FreeShurikenTimeMin and FreeShurikenTimeMax. Time accumulates
    /// every frame until it passes the threshold. Then one item is dropped only after the forced
    /// tutorial ends and an empty slot exists, and a new threshold is drawn.
    /// </summary>
    IEnumerator FreeShurikenBoxClock()
    {
        float appearTime = UnityEngine.Random.Range(GameParameter.FreeShurikenTimeMin, GameParameter.FreeShurikenTimeMax);


        while (true)
        {
            yield return null;
            // main and mergeHelper are looked up once here and reused by ShurikenBoxClock.
            if (main == null)
            {
                main = UIManger.Instance.UI<Main>();
                mergeHelper = main.MergeHelper;

            }




            // ShurikenBoxClock also resets this value, so a box drop postpones the next free drop
            // by a full new interval.
            FreeSrkTime += Time.deltaTime;


            if (FreeSrkTime >= appearTime)
            {
                #region 不抢泡泡里的刀
                while (TutorialManger.Instance.IsInForceTech)
                {
                    yield return null;
                }

                #endregion

                // Polls each frame until a slot frees up, and FreeSrkTime does not advance
                // meanwhile.
                while (!mergeHelper.CheckEmpty())
                {
                    yield return null;

                }


                Slot slot = mergeHelper.FindEmpty();
                ShurikenData data = new ShurikenData();

                data.level = RandomFreeShuriken();
                data.Location = slot.index;
                data.isInSquare = false;
                // The item is registered with the board first, and then the chosen slot is marked
                // as holding it as a gift.
                main.AddShuriken(data, Main.AddKnifeType.FreeDrop);
                slot.SetGift(data);


                appearTime = UnityEngine.Random.Range(GameParameter.FreeShurikenTimeMin, GameParameter.FreeShurikenTimeMax);
                FreeSrkTime = 0;
            }

        }
    }

    /// <summary>
    /// Returns 0 when the free-drop table has no rows for the highest level. A single row is used
    /// directly; otherwise a weighted pick is made. The level is the integer after the first six
    /// characters of item_id, so int.Parse throws if the rest is not numeric.
    /// </summary>
    public int RandomFreeShuriken()
    {
        int maxLevel = DataManger.Instance.GetInt(DataManger.DataKey.MaxShurikenLevel,1);
        List<Reward> temp = DataHelper.Instance.FindFreeDrop(maxLevel);
        if (temp == null || temp.Count <= 0)
        {
            return 0;
        }
        string reward = string.Empty;
        if (temp.Count == 1)
        {
            reward = temp[0].item_id;
        }
        else
        {
            reward = randomReward(temp).item_id;
        }
        return int.Parse(reward.Substring(6));
    }

    /// <summary>
    /// Picks a row with probability proportional to its weight. With weights 5, 3 and 2 the total
    /// is 10. A rand of 6 fails 6 &lt; 5, becomes 1, and then 1 &lt; 3 returns the second row. When
    /// all weights are zero, rand is 0, no comparison passes and null is returned.
    /// </summary>
    Reward randomReward(List<Reward> rewards)
    {
        int weight = 0;
        for (int i = 0; i < rewards.Count; i++)
        {
            weight += rewards[i].weight;
        }
        // The integer overload excludes the upper bound, so rand is in 0 to weight - 1.
        int rand = UnityEngine.Random.Range(0, weight);
        for (int i = 0; i < rewards.Count; i++)
        {
            if (rand < rewards[i].weight)
            {
                return rewards[i];
            }
            else
            {
                rand -= rewards[i].weight;
            }
        }
        return null;
    }
    #endregion
    #region 珍宝刀盒倒计时
    public void StartShurikenBoxClock()
    {

        if (box != null) StopCoroutine(box);
        box = StartCoroutine(ShurikenBoxClock());
    }
    /// <summary>
    /// Once per second it reads the stored count of pending boxes and handles at most one box. It
    /// waits for an empty slot, saves the decremented count, and then places an item rolled from
    /// the drop table as an advanced gift. The board is saved afterwards.
    /// </summary>
    IEnumerator ShurikenBoxClock()
    {
        yield return null;
        while (true)
        {
            yield return new WaitForSeconds(1);

            int count = DataManger.Instance.GetInt(DataManger.DataKey.ShurikenBoxCount, 0);
            if (count > 0)
            {
                while (!mergeHelper.CheckEmpty())
                {
                    yield return null;
                }
                // Decrementing before placing means a box is counted as used as soon as its slot
                // is found. The count is read again, since boxes may have been granted meanwhile.
                count = DataManger.Instance.GetInt(DataManger.DataKey.ShurikenBoxCount, 0) - 1;
                DataManger.Instance.SetInt(DataManger.DataKey.ShurikenBoxCount,count);
                Slot slot = mergeHelper.FindEmpty();
                ShurikenData data = new ShurikenData();
                data.level = RandomShuriken();
                data.Location = slot.index;
                data.isInSquare = false;
                main.AddShuriken(data, Main.AddKnifeType.BoxDrop);
                slot.SetAdvancedGift(data);
                main.SaveShurikens();
                FreeSrkTime = 0;
            }
        }
    }

    /// <summary>
    /// Same roll as RandomFreeShuriken, but it reads the FindDrop table for the highest level.
    /// </summary>
    public int RandomShuriken()
    {
        int maxLevel = DataManger.Instance.GetInt(DataManger.DataKey.MaxShurikenLevel,1);
        List<Reward> temp = DataHelper.Instance.FindDrop(maxLevel);
        if (temp == null || temp.Count <= 0)
        {
            return 0;
        }
        string reward = string.Empty;
        if (temp.Count == 1)
        {
            reward = temp[0].item_id;
        }
        else
        {
            reward = randomReward(temp).item_id;
        }
        return int.Parse(reward.Substring(6));
    }
    #endregion
    #region UFO倒计时
    public void StartUFOClock()
    {

        if (ufo != null) StopCoroutine(ufo);
       ufo = StartCoroutine(UFOClock());
    }
    /// <summary>
    /// Stays silent until the tutorial step passes 13. After that it repeatedly waits a random
    /// time, from UFOShowInvertal up to 30 more, and then shows the balloon on the main view.
    /// </summary>
    IEnumerator UFOClock()
    {
        while (TutorialManger.Instance.Step<=13)
        {
            yield return null;
        }

        while (true)
        {
           

            yield return null;
            yield return new WaitForSeconds(UnityEngine.Random.Range(GameParameter.UFOShowInvertal,GameParameter.UFOShowInvertal+30));
            UIManger.Instance.UI<Main>().ShowBalloon();

        }
    }
    #endregion
    #region Daily倒计时
    /// <summary>
    /// The name-based StopCoroutine matches only coroutines started by name, which is how
    /// DailyClock is started here. The subscription makes every fresh server time recompute the
    /// countdown.
    /// </summary>
    public void StartDailyClock()
    {
        StopCoroutine("DailyClock");
        ServerTime.Instance.OnRefreshServerTime += RefreshDailyTime;
        daily = StartCoroutine("DailyClock");
    }

    /// <summary>
    /// Online, it compares server time with the stored next-reset instant. If none is stored (0
    /// ticks) or that instant has passed, it stores the next server midnight and applies the daily
    /// reset. Offline, it only counts down to local midnight and applies no reset.
    /// </summary>
    public void RefreshDailyTime(DateTime d = new DateTime())
    {
        //在线
        if (ServerTime.Instance.IsGetTime)
        {
          

                DateTime t = new DateTime();
                IsDailyLocal = false;

                t = DataManger.Instance.GetDateTime(DataManger.DataKey.DailyTime);



                DateTime now = new DateTime(ServerTime.Instance.STime.Ticks);
                // For a server time of 15:30:00 with nothing stored, the next reset becomes
                // midnight of the following day, and RemainderTime below comes out as 30600
                // seconds.
                if (t.Ticks == 0 || now.Ticks > t.Ticks)
                {


                    t = now.AddDays(1);
                    // Drops the time of day, so the reset instant is always the start of a day.
                    t =new DateTime(t.Year,t.Month,t.Day,0,0,0);
                    DataManger.Instance.SetDateTime(DataManger.DataKey.DailyTime, t);

                DataManger.Instance.SetBool(DataManger.DataKey.VIPDiamondNeedGet, true);
                DataManger.Instance.SetInt(DataManger.DataKey.SpinAdTimes, GameParameter.SpinADMaxCount);
                DataManger.Instance.SetBool(DataManger.DataKey.IsDailyShowVip, true);
                //截止时间
                now = new DateTime(ServerTime.Instance.STime.Ticks);
                // The login day runs 1 to 7. Below 7 it advances. At 7 it restarts at 1 only when
                // DailyGet equals 7; otherwise it stays at 7.
                int day = DataManger.Instance.GetInt(DataManger.DataKey.DailyDay, 0);
                if (day<7)
                {
                    day++;
                    DataManger.Instance.SetInt(DataManger.DataKey.DailyDay,day);

                }else
                {
                    if (DataManger.Instance.GetInt(DataManger.DataKey.DailyGet,0)==7)
                    {
                        DataManger.Instance.SetInt(DataManger.DataKey.DailyDay,1);
                        DataManger.Instance.SetInt(DataManger.DataKey.DailyGet,0);
                    }
                    
                }

                    //通知任务界面刷新任务
                    if (UIManger.Instance.Inited)
                    {
                        UIManger.Instance.UI<VMission>().RandomAllTask();
                        if (UIManger.Instance.CurrentView == "VMission")
                        {
                            UIManger.Instance.UI<VMission>().RefreshAll();
                        }

                        if (UIManger.Instance.CurrentView == "VSpin")
                        {
                            UIManger.Instance.UI<VSpin>().Refresh();
                        }
                        if (UIManger.Instance.CurrentView == "VDaily")
                        {
                            UIManger.Instance.UI<VDaily>().Refresh();
                        }else
                        {
                            UIManger.Instance.UI<VDaily>().RefreshData();
                        }
                    }
                    


                }
                // When no reset happened, t is the stored future instant, so the remainder counts
                // down to it.
                TimeSpan left = new TimeSpan(t.Ticks - now.Ticks);
                RemainderTime = left.TotalSeconds;
        }
        else
        {
            // Device time is used in this branch, and IsDailyLocal tells DailyClock not to act
            // when this countdown ends.
            IsDailyLocal = true;
            DateTime t = DateTime.Now;
            DateTime now = t.AddDays(1);
            now = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0);
            t = DateTime.Now; 
            TimeSpan left = new TimeSpan(now.Ticks - t.Ticks);
            RemainderTime = left.TotalSeconds;

        }


       
    }


    #region 轮播倒计时
    /// <summary>
    /// Formats RemainderTime as HH:MM:SS, with hours not wrapped at 24; 3725.9 truncates to 3725
    /// and gives 01:02:05. A negative remainder gives an empty string.
    /// </summary>
    public string GetTimeString()
    {

        int time = (int)RemainderTime;
        if (time >= 0)
        {
            int Seconds = time % 60;


            time /= 60;
            int minute = time % 60;


            time /= 60;
            int hour = time;




            return (hour < 10 ? "0" + hour : hour + "") + ":" + (minute < 10 ? "0" + minute : minute + "") + ":" + (Seconds < 10 ? "0" + Seconds : Seconds + "");

        }
        else
        {
            return string.Empty;
        }


    }
    #endregion

    /// <summary>
    /// Counts RemainderTime down each frame. At zero it waits while IsDailyLocal is true, until a
    /// server-time refresh clears it. Then it recomputes, which applies the reset because server
    /// time has passed the stored instant. It also requests a fresh server time and starts the VIP
    /// reward check.
    /// </summary>
    IEnumerator DailyClock()
    {
        yield return null;
        RefreshDailyTime();
        while (true)
        {
            yield return null;
            if (RemainderTime > 0)
            {
                while (RemainderTime > 0)
                {
                    RemainderTime -= Time.deltaTime;
                    yield return null;
                }
                while(IsDailyLocal)
                {
                    yield return null;
                }


                RemainderTime = 0;
                yield return new WaitForSeconds(0.5f);
                RefreshDailyTime();
                ServerTime.Instance.PullServerTime();
                StartCoroutine(ShowVIPGold());
            }

        }
    }

    /// <summary>
    /// Non-VIP players get nothing. Otherwise it waits for the main view. The reset sets
    /// VIPDiamondNeedGet to true, and clearing it before the popup shows means the diamond reward
    /// appears at most once per reset.
    /// </summary>
    IEnumerator ShowVIPGold()
    {
        bool isVip = DataManger.Instance.GetBool(DataManger.DataKey.VIP);
        if (!isVip)
        {
            yield break;
        }

        while (UIManger.Instance.CurrentView != "Main")
        {
            yield return null;
        }

        bool isNeedGetDia = DataManger.Instance.GetBool(DataManger.DataKey.VIPDiamondNeedGet, true);
        if (isNeedGetDia)
        {
            DataManger.Instance.SetBool(DataManger.DataKey.VIPDiamondNeedGet, false);

            VRewardPropup prop = UIManger.Instance.UI<VRewardPropup>();

            prop.SetReward(VRewardPropup.RewardType.Diamond, GameParameter.VIPDailyDiamond, Main.SenderType.VIP);
            prop.IsVIPReward = true;
            UIManger.Instance.Show<VRewardPropup>();
        }
    }

    #endregion

    #region LTO倒计时
    /// <summary>
    /// Resume recomputes the time left from the stored UTC start, so time spent in the background
    /// is counted even though the coroutine does not run then.
    /// </summary>
    public void StartLtoClock()
    {
        if (Lto != null) StopCoroutine(Lto);
        Lto = StartCoroutine(LTOClock());

        UnityHandler.Instance.onResume += RefreshLtoTime;
    }

    /// <summary>
    /// The offer alternates two phases. Type 1 lasts 86400 seconds with the offer shown; type 0
    /// lasts LTORestoreTime hours with it hidden. Time left is the phase length minus the UTC time
    /// since the stored phase start.
    /// </summary>
    public void RefreshLtoTime()
    {




        DateTime now = DateTime.UtcNow;
        DateTime old = DataManger.Instance.GetDateTime(DataManger.DataKey.LTOTime);
        int type = DataManger.Instance.GetInt(DataManger.DataKey.LTOTimeType, 1);//0-大礼包，1-倒计时
        TimeSpan t = new TimeSpan(now.Ticks - old.Ticks);
        LtoLeftTime = type == 1 ? 86400 - t.TotalSeconds : GameParameter.LTORestoreTime * 3600 - t.TotalSeconds;

            //大于时间切换类型
            if (LtoLeftTime < 0)
        {
            if(type==1)
            {
                DataManger.Instance.SetBool(DataManger.DataKey.IsShowLTO, false);
                DataManger.Instance.SetInt(DataManger.DataKey.LTOTimeType, 0);
                DataManger.Instance.SetDateTime(DataManger.DataKey.LTOTime, DateTime.UtcNow);
            }else
            {
                DataManger.Instance.SetBool(DataManger.DataKey.IsShowLTO, true);
                DataManger.Instance.SetInt(DataManger.DataKey.LTOTimeType, 1);
                DataManger.Instance.SetDateTime(DataManger.DataKey.LTOTime, DateTime.UtcNow);
            }
            if (UIManger.Instance.CurrentView == "VPurchase")
            {
                UIManger.Instance.UI<VPurchase>().SetContent();
            }

            old = DataManger.Instance.GetDateTime(DataManger.DataKey.LTOTime);
            type = DataManger.Instance.GetInt(DataManger.DataKey.LTOTimeType, 1);
            t = new TimeSpan(DateTime.UtcNow.Ticks - old.Ticks);
            LtoLeftTime = type == 1 ? 86400 - t.TotalSeconds : GameParameter.LTORestoreTime * 3600 - t.TotalSeconds;

        }

    }

    #region 轮播倒计时
    /// <summary>
    /// Same HH:MM:SS formatting as GetTimeString, applied to LtoLeftTime; a negative value gives an
    /// empty string.
    /// </summary>
    public string GetLTOTimeString()
    {

        int time = (int)LtoLeftTime;
        if (time >= 0)
        {
            int Seconds = time % 60;


            time /= 60;
            int minute = time % 60;


            time /= 60;
            int hour = time;




            return (hour < 10 ? "0" + hour : hour + "") + ":" + (minute < 10 ? "0" + minute : minute + "") + ":" + (Seconds < 10 ? "0" + Seconds : Seconds + "");

        }
        else
        {
            return string.Empty;
        }


    }
    #endregion

    /// <summary>
    /// Counts LtoLeftTime down each frame. At zero it flips the phase itself and stamps the current
    /// UTC time. RefreshLtoTime then reloads the new phase's full length, and the purchase view is
    /// refreshed if it is showing.
    /// </summary>
    IEnumerator LTOClock()
    {
        yield return null;
        RefreshLtoTime();
        while (true)
        {
            yield return null;
            if (LtoLeftTime > 0)
            {
                while (LtoLeftTime > 0)
                {
                    LtoLeftTime -= Time.deltaTime;

                    yield return null;
                }
                //大于时间切换类型
                int type = DataManger.Instance.GetInt(DataManger.DataKey.LTOTimeType, 1);
                if (type == 1)
                {
                    DataManger.Instance.SetBool(DataManger.DataKey.IsShowLTO, false);
                    DataManger.Instance.SetInt(DataManger.DataKey.LTOTimeType, 0);
                    DataManger.Instance.SetDateTime(DataManger.DataKey.LTOTime, DateTime.UtcNow);
                }
                else
                {
                    DataManger.Instance.SetBool(DataManger.DataKey.IsShowLTO, true);
                    DataManger.Instance.SetInt(DataManger.DataKey.LTOTimeType, 1);
                    DataManger.Instance.SetDateTime(DataManger.DataKey.LTOTime, DateTime.UtcNow);
                }
                RefreshLtoTime();

                if (UIManger.Instance.CurrentView == "VPurchase")
                {
                    UIManger.Instance.UI<VPurchase>().SetContent();
                }
            }

        }
    }


    #endregion





}
