/*
 * Runs the daily-mission dialog, which has four task rows and three milestone rewards on one
 * shared progress bar. InitItems must run first: it builds a TaskStatistics, places each task in a
 * TaskCell slot by its Location, and wraps each milestone reward in a RewardCell. Both kinds of
 * cell keep a back-reference to the dialog, so a claim can call AddCompleteConut and RefreshAll.
 * Counters enter through AddConut and AddBConut, which ignore input until the tutorial passes step
 * 12. SetContent, SecondUpdateByShowing and Update repaint from task state. RandomAllTask rerolls
 * the tasks, and also the milestones when TaskStatistics asks for it.
 */
using System;
using UnityEngine;
using FairyGUI;
using jalriNor.Excel;

public class VMission : Dialog
{
    public GButton CloseBtn;

    public TaskStatistics TaskStatistic;

    /// <summary>
    /// Indexed by a task's Location minus one, so Locations 1 to 4 fill the slots. SetContent,
    /// SetAdBtn and the refresh loops dereference every slot.
    /// </summary>
    private TaskCell[] TaskCells = new TaskCell[4];

    /// <summary>
    /// The three milestone rewards share one bar, and RefreshAll uses RewardTask3's condition_count
    /// as the bar's maximum.
    /// </summary>
    public RewardCell RewardTask1;
    public RewardCell RewardTask2;
    public RewardCell RewardTask3;

    public GProgressBar TaskRewardPro;

    public GTextField TaskRewardProText;
    public GTextField TaskRewardProText1;
    public GTextField TaskRewardProText2;
    public GTextField TaskRewardProText3;

    public GComponent TaskRewardProPoint1;
    public GComponent TaskRewardProPoint2;
    public GComponent TaskRewardProPoint3;

    public override void InitItems()
    {
        base.InitItems();

        UIManger.Instance.GDHelper.AddDiamondText(this.FindObject("CareerPay").asCom.GetChild("Pay_n").asTextField, true);
        UIManger.Instance.GDHelper.AddGoldText(this.FindObject("CareerGold").asCom.GetChild("MainGold_t").asTextField);

        this.CloseBtn = this.FindObject("Close").asButton;
        // Ignored while BackLock is set, the same guard the claim and ad buttons use.
        this.CloseBtn.onClick.Add(() =>
        {
            if (BackLock)
                return;

            UIManger.Instance.GoBack();
        });

        TaskStatistic = new TaskStatistics();
        TaskStatistic.InitTasksInfo();

        var TaskTypes = TaskStatistic.Tasks.Keys;
        foreach (var type in TaskTypes)
        {
            var task = TaskStatistic.Tasks[type];
            var location = task.Location;
            // The row component is found by name from the task's Location: location 1 maps to
            // child "n30" and location 4 to "n33".
            var taskCell = new TaskCell(this.FindObject("n" + (29 + location)).asCom, task, location, this);
            TaskCells[location - 1] = taskCell;
        }

        // The "n29" component holds the milestone bar, its label, the three threshold markers and
        // the three reward cells.
        var TaskRewardProParts = this.FindObject("n29").asCom;
        TaskRewardPro = TaskRewardProParts.GetChild("n3").asProgress;
        TaskRewardProText = TaskRewardProParts.GetChild("T7").asTextField;

        TaskRewardProPoint1 = TaskRewardProParts.GetChild("n30").asCom;
        TaskRewardProText1 = TaskRewardProPoint1.GetChild("T6").asTextField;

        TaskRewardProPoint2 = TaskRewardProParts.GetChild("n31").asCom;
        TaskRewardProText2 = TaskRewardProPoint2.GetChild("T6").asTextField;

        TaskRewardProPoint3 = TaskRewardProParts.GetChild("n27").asCom;
        TaskRewardProText3 = TaskRewardProPoint3.GetChild("T6").asTextField;

        RewardTask1 = new RewardCell(TaskRewardProParts.GetChild("n2").asCom, TaskStatistic.Reward1, this);
        RewardTask2 = new RewardCell(TaskRewardProParts.GetChild("n34").asCom, TaskStatistic.Reward2, this);
        RewardTask3 = new RewardCell(TaskRewardProParts.GetChild("n35").asCom, TaskStatistic.Reward3, this);

        // Each marker label shows its milestone's raw condition_count threshold. RandomAllTask
        // rewrites these labels when the milestones are rebuilt.
        TaskRewardProText1.text = this.RewardTask1.Task.condition_count + "";
        TaskRewardProText2.text = this.RewardTask2.Task.condition_count + "";
        TaskRewardProText3.text = this.RewardTask3.Task.condition_count + "";
    }

    /// <summary>
    /// Drops progress while the tutorial step is 12 or lower, so nothing counted before then
    /// reaches TaskStatistics. SecondUpdate calls this with the default count of 1 for GameTime.
    /// </summary>
    public void AddConut(TaskStatistics.TaskType type, int count = 1)
    {
        if (TutorialManger.Instance.Step <= 12)
        {
            return;
        }
        TaskStatistic.AddConut(type, count);
    }

    /// <summary>
    /// Has the same tutorial gate, for BigNumber amounts that TaskStatistics receives without a
    /// task type.
    /// </summary>
    public void AddBConut(BigNumber count)
    {
        if (TutorialManger.Instance.Step <= 12)
        {
            return;
        }
        TaskStatistic.AddBConut(count);
    }

    /// <summary>
    /// Has no tutorial gate. TaskCell.GetReward calls it after each successful claim, before
    /// RefreshAll.
    /// </summary>
    public void AddCompleteConut()
    {
        TaskStatistic.AddCompleteConut();
    }

    /// <summary>
    /// SetAdBtn sets the ad buttons' grey state first, and then RefreshAll repaints. ShowTip comes
    /// last and marks each new task old, so a row's hint plays only on the first SetContent after
    /// the task appears.
    /// </summary>
    public override void SetContent()
    {
        base.SetContent();
        SoundManager.Instance.PlayingSound("popup");
        this.SetAdBtn();
        this.RefreshAll();
        for (var i = 0; i < TaskCells.Length; i++)
        {
            TaskCells[i].ShowTip();
        }
    }

    public void SetAdBtn()
    {
        // A row's ad button is greyed when no video ad is ready. TaskCell.SecondUpdate clears the
        // grey once an ad becomes ready.
        var isAdGray = !DoodlePlatform.IsVideoAdsReady();

        for (var i = 0; i < TaskCells.Length; i++)
        {
            TaskCells[i].SetBtnState(isAdGray);
        }
    }

    public void RefreshAll()
    {
        var progress = DataManger.Instance.GetInt(DataManger.DataKey.TaskRewardProgress); //任务完成进度
        // Clamping keeps progress within [0, Reward3 threshold]. With thresholds 5, 10 and 20, a
        // stored 12 gives a bar value of 12 * 100 / 20 = 60.
        progress = Mathf.Clamp(progress, 0, RewardTask3.Task.condition_count);
        this.TaskRewardPro.value = progress * 100f / RewardTask3.Task.condition_count; //任务完成百分比
        // The label shows the first milestone whose threshold is not below progress. With
        // thresholds 5, 10 and 20, progress 5 shows 5/5, 6 shows 6/10 and 12 shows 12/20. The
        // clamp guarantees that the last branch matches when the earlier ones do not.
        if (progress <= RewardTask1.Task.condition_count)
        {
            this.TaskRewardProText.text = "COMPLETED TASK\n [color=#ffd200]" + progress + "/" + RewardTask1.Task.condition_count + "[/color]\nTO CLAIM REWARD";
        }
        else if (progress <= RewardTask2.Task.condition_count)
        {
            this.TaskRewardProText.text = "COMPLETED TASK\n [color=#ffd200]" + progress + "/" + RewardTask2.Task.condition_count + "[/color]\nTO CLAIM REWARD";
        }
        else if (progress <= RewardTask3.Task.condition_count)
        {
            this.TaskRewardProText.text = "COMPLETED TASK\n [color=#ffd200]" + progress + "/" + RewardTask3.Task.condition_count + "[/color]\nTO CLAIM REWARD";
        }

        // Controller index 1 lights a marker once progress reaches its threshold, and 0 leaves it
        // unlit. Because the test is >=, progress 5 with a threshold of 5 lights the first marker.
        this.TaskRewardProPoint1.GetController("c1").selectedIndex = progress >= RewardTask1.Task.condition_count ? 1 : 0;
        this.TaskRewardProPoint2.GetController("c1").selectedIndex = progress >= RewardTask2.Task.condition_count ? 1 : 0;
        this.TaskRewardProPoint3.GetController("c1").selectedIndex = progress >= RewardTask3.Task.condition_count ? 1 : 0;

        for (var i = 0; i < TaskCells.Length; i++)
        {
            TaskCells[i].Refresh();
        }

        RewardTask1.RefreshData();
        RewardTask2.RefreshData();
        RewardTask3.RefreshData();
    }

    /// <summary>
    /// Returns true as soon as any row or milestone has a completed reward that has not been
    /// claimed. It always returns false while the tutorial step is 12 or lower.
    /// </summary>
    public bool CheckCanGet()
    {
        if (TutorialManger.Instance.Step <= 12)
        {
            return false;
        }
        for (var i = 0; i < TaskCells.Length; i++)
        {
            if (TaskCells[i].CheckCanGet())
            {
                return true;
            }
        }

        if (RewardTask1.CheckCanGet())
            return true;

        if (RewardTask2.CheckCanGet())
            return true;

        if (RewardTask3.CheckCanGet())
            return true;

        return false;
    }

    /// <summary>
    /// Repaints each row and milestone and re-checks ad readiness per row. TaskCell.VideoClose also
    /// calls it to repaint before it replaces its own task.
    /// </summary>
    public override void SecondUpdateByShowing()
    {
        base.SecondUpdateByShowing();
        for (var i = 0; i < TaskCells.Length; i++)
        {
            TaskCells[i].Refresh();
            TaskCells[i].SecondUpdate();
        }

        RewardTask1.Refresh();
        RewardTask2.Refresh();
        RewardTask3.Refresh();
    }

    public override void SecondUpdate()
    {
        base.SecondUpdate();
        // Adds one GameTime unit per call. TaskCell shows GameTime progress divided by 60 with
        // integer division, so a count of 150 displays as 2.
        this.AddConut(TaskStatistics.TaskType.GameTime);
    }

    public void Update()
    {
        // Refreshes the countdown texts every frame, but only while the dialog's root object is on
        // stage.
        if (Self.onStage)
        {
            for (var i = 0; i < TaskCells.Length; i++)
            {
                TaskCells[i].RefreshTime();
            }
        }
    }

    /// <summary>
    /// Rerolls every task and gives each new task to the row at its Location. When
    /// CheckNeedRefreshReward is true, the milestones are rebuilt and the marker labels, bar and
    /// lit states are recomputed as in RefreshAll. TaskRewardRefreshCount is then incremented, and
    /// RewardCell.GetReward uses that count to build its analytics event names.
    /// </summary>
    public void RandomAllTask()
    {
        TaskStatistic.RandomAllTask();
        var TaskTypes = TaskStatistic.Tasks.Keys;
        foreach (var type in TaskTypes)
        {
            var task = TaskStatistic.Tasks[type];
            var location = task.Location;

            TaskCells[location - 1].SetTask(task);
        }

        if (TaskStatistic.CheckNeedRefreshReward())
        {
            TaskStatistic.InitReward();
            RewardTask1.SetTask(TaskStatistic.Reward1);
            RewardTask2.SetTask(TaskStatistic.Reward2);
            RewardTask3.SetTask(TaskStatistic.Reward3);
            TaskRewardProText1.text = RewardTask1.Task.condition_count + "";
            TaskRewardProText2.text = RewardTask2.Task.condition_count + "";
            TaskRewardProText3.text = RewardTask3.Task.condition_count + "";
            var progress = DataManger.Instance.GetInt(DataManger.DataKey.TaskRewardProgress); //任务完成进度
            progress = Mathf.Clamp(progress, 0, RewardTask3.Task.condition_count);
            this.TaskRewardPro.value = progress * 100f / RewardTask3.Task.condition_count; //任务完成百分比

            this.TaskRewardProPoint1.GetController("c1").selectedIndex = progress >= RewardTask1.Task.condition_count ? 1 : 0;
            this.TaskRewardProPoint2.GetController("c1").selectedIndex = progress >= RewardTask2.Task.condition_count ? 1 : 0;
            this.TaskRewardProPoint3.GetController("c1").selectedIndex = progress >= RewardTask3.Task.condition_count ? 1 : 0;

            var RefreshCount = DataManger.Instance.GetInt(DataManger.DataKey.TaskRewardRefreshCount);
            DataManger.Instance.SetInt(DataManger.DataKey.TaskRewardRefreshCount, RefreshCount + 1);
        }
    }

    /// <summary>
    /// 刷新单个任务
    /// </summary>
    public TaskStatistics.DailyTask RandomOneTask(TaskStatistics.TaskType type)
    {
        // Returns the replacement task of the same type; TaskCell.VideoClose stores it in its row.
        return TaskStatistic.RandomOneTask(type);
    }

    /// <summary>
    /// 进度特殊奖励
    /// </summary>
    public class RewardCell
    {
        /// <summary>
        /// Holds the claim state (isComplete, isCompleteAndGet) and the Id. Task is copied from it,
        /// so SetTask must update both.
        /// </summary>
        public TaskStatistics.TaskReward TaskReward;

        public jalriNor.Excel.TaskInfo Task;
        public GComponent Cell;
        public GLoader Icon;
        public GTextField Describe;
        public GTextField Addition;
        public GButton ClaimBtn;

        private bool IsCompleteAndGet = false;

        public VMission View;
        public Controller controller;

        public RewardCell(GComponent root, TaskStatistics.TaskReward taskReward, VMission view)
        {
            this.Cell = root;
            this.TaskReward = taskReward;
            this.Task = TaskReward.Task;
            this.View = view;
            // init reads the controller and children before it calls RefreshData, because Refresh
            // writes the controller's index.
            this.init();
        }

        /// <summary>
        /// RandomAllTask uses this to swap in a rebuilt milestone and repaint its cell.
        /// </summary>
        public void SetTask(TaskStatistics.TaskReward taskReward)
        {
            this.TaskReward = taskReward;
            this.Task = TaskReward.Task;
            this.RefreshData();
        }

        private void init()
        {
            controller = Cell.GetController("c1");
            Icon = Cell.GetChild("n5").asLoader;
            Addition = Cell.GetChild("T6").asTextField;
            this.RefreshData();

            ClaimBtn = Cell.GetChild("n1").asButton;
            ClaimBtn.onClick.Add(this.GetReward);
        }

        /// <summary>
        /// A milestone is claimable only when it is complete and not yet claimed.
        /// </summary>
        public bool CheckCanGet()
        {
            return !TaskReward.isCompleteAndGet && TaskReward.isComplete;
        }

        /// <summary>
        /// Does nothing while BackLock is set or when the reward is not claimable. reward_item
        /// selects the grant: the two boost kinds add reward_count to a stored running total and
        /// refresh buffs, and "Diamond_01" adds reward_count diamonds. Any other string grants
        /// nothing but still marks the reward claimed.
        /// </summary>
        public void GetReward()
        {
            if (View.BackLock)
                return;

            if (!TaskReward.isCompleteAndGet && TaskReward.isComplete)
            {
                //刷新次数
                var RefreshCount = DataManger.Instance.GetInt(DataManger.DataKey.TaskRewardRefreshCount);
                if (Task.reward_item == "Offline Earnings")
                {
                    var added = DataManger.Instance.GetInt(DataManger.DataKey.TaskRewardOfflineEarnings);
                    DataManger.Instance.SetInt(DataManger.DataKey.TaskRewardOfflineEarnings, added + Task.reward_count);

                    // The popup receives reward_count divided by 100, so 25 is shown as 0.25.
                    UIManger.Instance.UI<VRewardPropup>().SetUpgradeReward(VRewardPropup.RewardType.Up_Offline, Task.reward_count / 100f);


                    // added is 0 only when the stored total was zero before this claim. The
                    // first-claim event then logs the days since FirstInTime rounded up, so 1.2
                    // days logs 2.
                    if (added == 0)
                    {
                        var timeInterval = new TimeSpan((DateTime.UtcNow.Ticks - DataManger.Instance.GetDateTime(DataManger.DataKey.FirstInTime).Ticks));
                        FlurryLogger.Instance.TaskRewardFirst("task8_first_" + Mathf.CeilToInt((float)timeInterval.TotalDays));

                    }

                    // The event suffix is TaskRewardRefreshCount plus one.
                    FlurryLogger.Instance.TaskReward("task8_" + (RefreshCount + 1));
                    UIManger.Instance.UI<VRewardPropup>().CheckNeed();
                    BuffManger.Instance.RefreshBuff();
                }
                else if (Task.reward_item == "Earnings")
                {
                    var added = DataManger.Instance.GetInt(DataManger.DataKey.TaskRewardEarnings);
                    DataManger.Instance.SetInt(DataManger.DataKey.TaskRewardEarnings, added + Task.reward_count);

                    UIManger.Instance.UI<VRewardPropup>().SetUpgradeReward(VRewardPropup.RewardType.Up_Earnings, Task.reward_count / 100f);


                    if (added == 0)
                    {
                        var timeInterval = new TimeSpan((DateTime.UtcNow.Ticks - DataManger.Instance.GetDateTime(DataManger.DataKey.FirstInTime).Ticks));
                        FlurryLogger.Instance.TaskRewardFirst("task25_first_" + Mathf.CeilToInt((float)timeInterval.TotalDays));

                    }

                    FlurryLogger.Instance.TaskReward("task25_" + (RefreshCount + 1));
                    UIManger.Instance.UI<VRewardPropup>().CheckNeed();
                    BuffManger.Instance.RefreshBuff();
                }
                else if (Task.reward_item == "Diamond_01")
                {
                    // Counts diamond claims, not diamond amounts. The count before this claim tags
                    // the events, so the first claim logs "task15_1".
                    var count = DataManger.Instance.GetInt(DataManger.DataKey.TaskRewardDiamond);
                    DataManger.Instance.SetInt(DataManger.DataKey.TaskRewardDiamond, count + 1);
                    if (count == 0)
                    {
                        var timeInterval = new TimeSpan((DateTime.UtcNow.Ticks - DataManger.Instance.GetDateTime(DataManger.DataKey.FirstInTime).Ticks));
                        FlurryLogger.Instance.TaskRewardFirst("task15_first_" + Mathf.CeilToInt((float)timeInterval.TotalDays));

                    }
                    UIManger.Instance.UI<Main>().AddDiamond(Task.reward_count, Main.SenderType.Achievement, 1.5f);

                    var pos = Cell.GetChild("n5").position;
                    pos = Cell.LocalToGlobal(new Vector2(Cell.width / 2, Cell.height / 2));
                    UIManger.Instance.PlayDiamondAction(pos, VGoldAction.ActionSize.little);

                    FlurryLogger.Instance.TaskReward("task15_" + (count + 1));
                }

                // The claimed flag is stored under TaskReward's key joined with the milestone Id.
                // TaskReward.isCompleteAndGet is expected to read it back when Refresh runs next.
                DataManger.Instance.SetBool(DataManger.DataKey.TaskReward + "" + TaskReward.Id, true);
                this.Refresh();
            }
        }

        public void RefreshData()
        {
            if (Addition == null)
                return;

            // Milestone Id 2 shows a flat amount such as "+50", and the others show a percentage
            // such as "+25%".
            if (TaskReward.Id == 2)
            {
                Addition.text = "+" + Task.reward_count;
            }
            else
            {
                Addition.text = "+" + Task.reward_count + "%";
            }
            this.Refresh();
        }

        /// <summary>
        /// Sets controller index 0 for incomplete, 1 for ready to claim and 2 for claimed.
        /// </summary>
        public void Refresh()
        {
            if (TaskReward.isComplete)
            {
                if (TaskReward.isCompleteAndGet)
                {
                    controller.selectedIndex = 2;
                }
                else
                {
                    controller.selectedIndex = 1;
                }
            }
            else
            {
                controller.selectedIndex = 0;
            }
        }
    }

    public class TaskCell
    {
        public TaskStatistics.DailyTask DailyTask;

        /// <summary>
        /// Holds the task's 1-based Location, the same value used to pick the row's TaskCells slot.
        /// </summary>
        public int Index;

        public jalriNor.Excel.TaskInfo Task;
        public GComponent Cell;

        public GTextField Describe;
        public GTextField ProgressText;
        public GProgressBar Progress;
        public GButton Claim;
        public GButton ADRefreshBtn;
        public GTextField TimeText;
        public GTextField AdRefreshCount;
        public GTextField GoldText;

        public VMission View;
        public Controller controller;

        public GImage Tip;
        public Transition TipAction;

        public TaskCell(GComponent cell, TaskStatistics.DailyTask dailyTask, int index, VMission view)
        {
            this.Cell = cell;
            this.DailyTask = dailyTask;
            this.Task = DailyTask.Task;
            this.Index = index;
            this.View = view;
            controller = Cell.GetController("c1");
            Describe = Cell.GetChild("T6").asTextField;

            // EaringsGold descriptions replace "%" with the formatted AllEarning target.
            // RefreshData repeats this when the task changes.
            if (dailyTask.Type == TaskStatistics.TaskType.EaringsGold)
                this.Describe.text = Task.task_desc.Replace("%", dailyTask.AllEarning.To3LengthString());
            else
                this.Describe.text = Task.task_desc;

            Progress = Cell.GetChild("n11").asProgress;
            ProgressText = Progress.GetChild("MissionBar_n").asTextField;
            GoldText = Cell.GetChild("T8").asTextField;
            GoldText.text = "x" + DailyTask.Task.reward_count;


            Claim = Cell.GetChild("n12").asButton;
            Claim.onClick.Add(this.GetReward);

            Tip = Cell.GetChild("n26").asImage;

            // The new-task hint starts visible only for new tasks. ShowTip later plays its
            // animation and hides it.
            Tip.visible = dailyTask.isNew;

            TipAction = Cell.GetTransition("t0");

            TimeText = Cell.GetChild("T7").asTextField;
            ADRefreshBtn = Cell.GetChild("n14").asButton;
            AdRefreshCount = ADRefreshBtn.GetChild("T6").asTextField;


            ADRefreshBtn.onClick.Add(this.PressAD);
        }

        public void PressAD()
        {
            if (View.BackLock)
                return;

            // In the Windows editor no ad is played, and the success path runs at once.
            if (Application.platform == RuntimePlatform.WindowsEditor)
            {
                VideoClose(string.Empty);
                return;
            }

            //播放广告

            GameManger.Instance.ShowAD(VideoClose, VideoSkip); //看完广告的触发函数
        }

        public void SecondUpdate()
        {
            // Un-greys the button as soon as an ad becomes ready. It never greys the button;
            // SetAdBtn does that.
            if (ADRefreshBtn.grayed && DoodlePlatform.IsVideoAdsReady())
                SetBtnState(false);
        }

        public void SetBtnState(bool isGray)
        {
            if (isGray)
            {
                this.ADRefreshBtn.grayed = true;
            }
            else
            {
                this.ADRefreshBtn.grayed = false;
            }
        }

        /// <summary>
        /// Runs after a watched ad. It repaints everything and lowers the stored ad refresh count,
        /// which defaults to TaskADRefreshMaxCount when unset. It then replaces this row's task
        /// with a new one of the same type and repaints the row. Finally it plays the hint for the
        /// new task and re-checks ad readiness.
        /// </summary>
        public void VideoClose(string type)
        {
            View.SecondUpdateByShowing();
            var RefreshCount = DataManger.Instance.GetInt(DataManger.DataKey.TaskAdRefreshCount, GameParameter.TaskADRefreshMaxCount);
            DataManger.Instance.SetInt(DataManger.DataKey.TaskAdRefreshCount, RefreshCount - 1);


            var task = View.RandomOneTask(DailyTask.Type);
            this.DailyTask = task;
            this.Task = DailyTask.Task;

            FlurryLogger.Instance.Button("Refresh");
            FlurryLogger.Instance.Ad_Video("Refresh");
            FlurryLogger.Instance.Ad_Video("Total");
            this.RefreshData();
            this.ShowTip();
            View.SetAdBtn();
        }

        /// <summary>
        /// A skipped ad changes nothing but the ad buttons' grey state.
        /// </summary>
        public void VideoSkip(string type)
        {
            View.SetAdBtn();
        }

        /// <summary>
        /// Does nothing while BackLock is set or when the task is not claimable. Otherwise it
        /// grants reward_count diamonds and marks the task claimed under TaskGet plus the task Id.
        /// It then counts a completion, so RefreshAll shows the milestone bar's new progress.
        /// </summary>
        public void GetReward()
        {
            if (View.BackLock)
                return;

            if (!DailyTask.isCompleteAndGet && DailyTask.isComplete)
            {
                UIManger.Instance.UI<Main>().AddDiamond(Task.reward_count, Main.SenderType.Achievement, 1.5f);
                DataManger.Instance.SetBool(DataManger.DataKey.TaskGet + "" + DailyTask.Id, true);

                FlurryLogger.Instance.Achievement(Task.task_id);

                View.AddCompleteConut();
                View.RefreshAll();

                // Converts the claim button's cell-local position to a global position for the
                // diamond animation.
                var pos = Claim.position;
                pos = Cell.LocalToGlobal(pos);

                UIManger.Instance.PlayDiamondAction(pos, VGoldAction.ActionSize.little);
            }
        }

        public void RefreshTime()
        {
            // Only claimed rows show a countdown. "NEED NETWORK" replaces it when the clock has
            // run out and IsDailyLocal is set.
            if (DailyTask.isCompleteAndGet)
            {
                if (GameClock.Instance.RemainderTime <= 0 && GameClock.Instance.IsDailyLocal)
                {
                    TimeText.text = "NEED NETWORK";
                }
                else
                {
                    TimeText.text = "NEXT TASK IN\n" + GameClock.Instance.GetTimeString();
                }
            }
        }

        public bool CheckCanGet()
        {
            return !DailyTask.isCompleteAndGet && DailyTask.isComplete;
        }

        public void RefreshData()
        {
            if (DailyTask.Type == TaskStatistics.TaskType.EaringsGold)
                this.Describe.text = Task.task_desc.Replace("%", DailyTask.AllEarning.To3LengthString());
            else
                this.Describe.text = Task.task_desc;

            GoldText.text = "x" + DailyTask.Task.reward_count;
            this.Refresh();
        }

        /// <summary>
        /// Sets controller index 0 for in progress and 1 for claimable. After a claim it sets 2
        /// when no ad refreshes remain, and 3 with the remaining count shown, such as "(2/3)".
        /// </summary>
        public void Refresh()
        {
            if (DailyTask.isComplete)
            {
                if (DailyTask.isCompleteAndGet)
                {
                    var RefreshCount = DataManger.Instance.GetInt(DataManger.DataKey.TaskAdRefreshCount, GameParameter.TaskADRefreshMaxCount);
                    if (RefreshCount <= 0)
                        controller.selectedIndex = 2;
                    else
                    {
                        controller.selectedIndex = 3;
                        AdRefreshCount.text = "(" + RefreshCount + "/" + GameParameter.TaskADRefreshMaxCount + ")";
                    }
                }
                else
                {
                    controller.selectedIndex = 1;
                    // A completed row always shows a full bar, whatever Count holds.
                    Progress.value = 100;
                    if (DailyTask.Type == TaskStatistics.TaskType.EaringsGold)
                        ProgressText.text = DailyTask.TotalEarning.To3LengthString() + "/" + DailyTask.AllEarning.To3LengthString();
                    else
                        ProgressText.text = Task.condition_count + "/" + Task.condition_count;
                }
            }
            else
            {
                controller.selectedIndex = 0;
                // Shows progress as a percentage of condition_count, so a Count of 3 of 5 gives
                // 60.
                Progress.value = DailyTask.Count * 100f / Task.condition_count;

                // GameTime is shown in whole units of 60 through integer division, so 150 of 600
                // shows "2/10".
                if (DailyTask.Type == TaskStatistics.TaskType.GameTime)
                    ProgressText.text = DailyTask.Count / 60 + "/" + Task.condition_count / 60;
                else if (DailyTask.Type == TaskStatistics.TaskType.EaringsGold)
                    ProgressText.text = DailyTask.TotalEarning.To3LengthString() + "/" + DailyTask.AllEarning.To3LengthString();
                else
                    ProgressText.text = DailyTask.Count + "/" + Task.condition_count;
                GoldText.text = "x" + DailyTask.Task.reward_count;
            }
        }

        /// <summary>
        /// Marks the task old before playing the hint, so each new task shows it once. actionEnd
        /// hides the hint when the transition finishes.
        /// </summary>
        public void ShowTip()
        {
            if (DailyTask.isNew)
            {
                Tip.visible = DailyTask.isNew;
                DailyTask.Old();
                TipAction.Play(actionEnd);
            }
        }

        void actionEnd()
        {
            Tip.visible = false;
        }

        /// <summary>
        /// RandomAllTask uses this to swap in a rerolled task and repaint the row.
        /// </summary>
        internal void SetTask(TaskStatistics.DailyTask dailyTask)
        {
            this.DailyTask = dailyTask;
            this.Task = DailyTask.Task;
            this.RefreshData();
        }
    }

}
