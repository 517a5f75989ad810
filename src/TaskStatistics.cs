/*
 * Keeps four daily tasks, in locations 1 to 4, and three milestone rewards, with all progress
 * stored in DataManger under keys that carry the task id. InitTasksInfo restores the saved task
 * type for each location and rerolls the whole set when any is missing; RandomAllTask and
 * RandomOneTask draw types by weight from the table of tasks that are not in use. Gameplay reports
 * progress through AddConut and AddBConut, and completed tasks push a single counter that all
 * three rewards share. Weighted draws pick from allTasks, so the chosen tasks are removed from it
 * and a replaced one is put back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using jalriNor.Excel;
public class TaskStatistics
{
	/// <summary>
	/// Each value is also the task id used in storage keys and in the task_id text.
	/// </summary>
	public enum TaskType
	{
		AD = 3,
		Merge = 1,
		BuyKnife = 6,
		EaringsGold = 4,
		GameTime = 2,
		CheckIn = 5,
		SuperCut = 7,
		Spin = 8,
		Balloon = 9
	}

	/// <summary>
	/// A daily task entry; Count is clamped to the table's condition_count, so completion is a
	/// plain comparison.
	/// </summary>
	public class DailyTask
	{
		public TaskInfo Task;

		public int Id;

		public TaskType Type;

		public int Count;

		public int Location;

		public BigNumber SecondEarning;

		public BigNumber TotalEarning;

		public BigNumber AllEarning;

		public bool isNew;

		/// <summary>
		/// Complete and claimed, with the claim flag stored under TaskGet plus the id.
		/// </summary>
		public bool isCompleteAndGet => Count >= Task.condition_count && DataManger.Instance.GetBool(DataManger.DataKey.TaskGet + string.Empty + Id, defaultValue: false);

		public bool isComplete => Count >= Task.condition_count;

		public DailyTask(TaskType type, int location)
		{
			Id = (int)type;
			Type = type;
			Location = location;
			Init();
		}

		/// <summary>
		/// Check-in always counts as done. For earnings the goal is counted in seconds of base
		/// income: the per-second rate is captured the first time (zero means none was stored) and
		/// reused, so later growth in income does not shorten the task.
		/// </summary>
		public void Init()
		{
			Task = DataHelper.Instance.GetTask(Id);
			if (Type == TaskType.CheckIn)
			{
				Count = 1;
			}
			else
			{
				Count = DataManger.Instance.GetInt(DataManger.DataKey.TaskProgress, 0, Id);
			}
			if (Type == TaskType.EaringsGold)
			{
				SecondEarning = DataManger.Instance.GetBigNumber(DataManger.DataKey.TaskGoldSecondEarning);
				if (SecondEarning.number == 0.0)
				{
					SecondEarning = CalculateMoneyHelper.GetBaseGoldPerSec();
					DataManger.Instance.SetBigNumber(DataManger.DataKey.TaskGoldSecondEarning, SecondEarning);
				}
				TotalEarning = BigNumber.Times(SecondEarning, Count);
				AllEarning = BigNumber.Times(SecondEarning, Task.condition_count);
			}
			isNew = DataManger.Instance.GetBool(DataManger.DataKey.TaskNew + string.Empty + Id, defaultValue: true);
		}

		public void Old()
		{
			if (isNew)
			{
				DataManger.Instance.SetBool(DataManger.DataKey.TaskNew + string.Empty + Id, b: false);
				isNew = false;
			}
		}

		public void AddCount(int count = 1)
		{
			Count += count;
			if (Count >= Task.condition_count)
			{
				Count = Task.condition_count;
			}
			DataManger.Instance.SetInt(DataManger.DataKey.TaskProgress, Count, Id);
		}

		/// <summary>
		/// Income adds to TotalEarning and Count becomes how many whole seconds of base income it
		/// covers. E.g. rate 10, total 0 plus 250 gives Count 25, clamped to condition_count.
		/// </summary>
		public void AddBCount(BigNumber count)
		{
			if (Count >= Task.condition_count)
			{
				return;
			}
			TotalEarning.Add(count);
			Count = (int)BigNumber.Division(TotalEarning, SecondEarning).TryGetDouble();
			if (Count >= Task.condition_count)
			{
				Count = Task.condition_count;
			}
			DataManger.Instance.SetInt(DataManger.DataKey.TaskProgress, Count, Id);
		}

		/// <summary>
		/// Resets only the stored values; this object's fields stay unchanged.
		/// </summary>
		public void Clear()
		{
			DataManger.Instance.SetInt(DataManger.DataKey.TaskProgress, 0, Id);
			DataManger.Instance.SetBool(DataManger.DataKey.TaskGet + string.Empty + Id, b: false);
			DataManger.Instance.SetBool(DataManger.DataKey.TaskNew + string.Empty + Id, b: true);
		}
	}

	/// <summary>
	/// All three rewards read and write one shared progress counter and differ only in their
	/// thresholds.
	/// </summary>
	public class TaskReward
	{
		public TaskInfo Task;

		public int Id;

		public int Count;

		public bool isCompleteAndGet => Count >= Task.condition_count && DataManger.Instance.GetBool(DataManger.DataKey.TaskReward + string.Empty + Id, defaultValue: false);

		public bool isComplete => Count >= Task.condition_count;

		public TaskReward(int id)
		{
			Id = id;
			Init();
		}

		public void Init()
		{
			Task = DataHelper.Instance.GetTaskRewardInfo(Id);
			Count = DataManger.Instance.GetInt(DataManger.DataKey.TaskRewardProgress);
		}

		public void AddCount(int count = 1)
		{
			Count += count;
			DataManger.Instance.SetInt(DataManger.DataKey.TaskRewardProgress, Count);
		}
	}

	public Dictionary<TaskType, DailyTask> Tasks;

	public TaskReward Reward1;

	public TaskReward Reward2;

	public TaskReward Reward3;

	private List<TaskInfo> allTasks;

	/// <summary>
	/// If any location has no saved type, RandomAllTask rerolls all four and saves them, so the
	/// re-read then finds an id.
	/// </summary>
	public void InitTasksInfo()
	{
		Tasks = new Dictionary<TaskType, DailyTask>();
		allTasks = DataHelper.Instance.GetAllTasks();
		Reward1 = new TaskReward(1);
		Reward2 = new TaskReward(2);
		Reward3 = new TaskReward(3);
		for (int i = 1; i <= 4; i++)
		{
			int id = DataManger.Instance.GetInt(DataManger.DataKey.TaskType, 0, i);
			if (id == 0)
			{
				RandomAllTask();
				id = DataManger.Instance.GetInt(DataManger.DataKey.TaskType, 0, i);
			}
			TaskType taskType = (TaskType)id;
			DailyTask dailyTask = new DailyTask(taskType, i);
			Tasks[taskType] = dailyTask;
			allTasks.Remove(dailyTask.Task);
		}
	}

	public void RefreshReward()
	{
		DataManger.Instance.SetBool(DataManger.DataKey.TaskReward + string.Empty + 1, b: false);
		DataManger.Instance.SetBool(DataManger.DataKey.TaskReward + string.Empty + 2, b: false);
		DataManger.Instance.SetBool(DataManger.DataKey.TaskReward + string.Empty + 3, b: false);
		Reward1 = new TaskReward(1);
		Reward2 = new TaskReward(2);
		Reward3 = new TaskReward(3);
	}

	/// <summary>
	/// Resets progress and claim flags for all nine ids, restores the AD refresh count and clears
	/// the income snapshot. While the tutorial is at step 12 the draws use refresh weights,
	/// otherwise daily weights; every pick leaves the pool before the next one.
	/// </summary>
	public void RandomAllTask()
	{
		Tasks.Clear();
		for (int i = 1; i <= 9; i++)
		{
			DataManger.Instance.SetInt(DataManger.DataKey.TaskProgress, 0, i);
			DataManger.Instance.SetBool(DataManger.DataKey.TaskGet + string.Empty + i, b: false);
		}
		DataManger.Instance.SetInt(DataManger.DataKey.TaskAdRefreshCount, GameParameter.TaskADRefreshMaxCount);
		DataManger.Instance.SetBigNumber(DataManger.DataKey.TaskGoldSecondEarning, new BigNumber());
		allTasks = DataHelper.Instance.GetAllTasks();
		for (int j = 1; j <= 4; j++)
		{
			int id = ((SingletonObj<TutorialManger>.Instance.Step == 12) ? GetOneTask(getLeftTask(isDailyRefresh: false), isDailyRefresh: false) : GetOneTask(getLeftTask(isDailyRefresh: true), isDailyRefresh: true));
			RemoveTask(id);
			TaskType taskType = (TaskType)id;
			DailyTask dailyTask = new DailyTask(taskType, j);
			Tasks[taskType] = dailyTask;
			allTasks.Remove(dailyTask.Task);
			DataManger.Instance.SetInt(DataManger.DataKey.TaskType, id, j);
		}
		for (int k = 1; k <= 9; k++)
		{
			DataManger.Instance.SetBool(DataManger.DataKey.TaskNew + string.Empty + k, b: false);
		}
	}

	/// <summary>
	/// Puts the old task back in the pool before the draw, so the same type can come up again; the
	/// new task takes the old location. Returns null when the type is not active.
	/// </summary>
	public DailyTask RandomOneTask(TaskType type)
	{
		if (Tasks.ContainsKey(type))
		{
			Tasks[type].Clear();
			allTasks.Add(Tasks[type].Task);
			int location = Tasks[type].Location;
			Tasks.Remove(type);
			if (type == TaskType.EaringsGold)
			{
				DataManger.Instance.SetBigNumber(DataManger.DataKey.TaskGoldSecondEarning, new BigNumber());
			}
			int id = GetOneTask(getLeftTask(isDailyRefresh: false), isDailyRefresh: false);
			RemoveTask(id);
			TaskType taskType = (TaskType)id;
			DailyTask dailyTask = new DailyTask(taskType, location);
			Tasks[taskType] = dailyTask;
			DataManger.Instance.SetInt(DataManger.DataKey.TaskType, id, location);
			return dailyTask;
		}
		return null;
	}

	/// <summary>
	/// Daily draws use the live pool itself; refresh draws use a copy without tasks whose refresh
	/// weight is zero.
	/// </summary>
	private List<TaskInfo> getLeftTask(bool isDailyRefresh)
	{
		if (isDailyRefresh)
		{
			return allTasks;
		}
		List<TaskInfo> list = new List<TaskInfo>();
		for (int i = 0; i < allTasks.Count; i++)
		{
			if (allTasks[i].task_refresh != 0)
			{
				list.Add(allTasks[i]);
			}
		}
		return list;
	}

	private void RemoveTask(int id)
	{
		for (int i = 0; i < allTasks.Count; i++)
		{
			if (allTasks[i].task_id == "Task_0" + id)
			{
				allTasks.RemoveAt(i);
				break;
			}
		}
	}

	/// <summary>
	/// Weighted pick: weights 3, 1, 2 give a total of 6; a roll of 4 becomes 1, then 0, then -2, so
	/// the third task wins. The id is the single digit at index 6 of task_id, the form that
	/// RemoveTask matches with "Task_0" plus id.
	/// </summary>
	public int GetOneTask(List<TaskInfo> tasks, bool isDailyRefresh)
	{
		int weight = 0;
		for (int i = 0; i < tasks.Count; i++)
		{
			weight = ((!isDailyRefresh) ? (weight + tasks[i].task_refresh) : (weight + tasks[i].task_daily));
		}
		int rand = UnityEngine.Random.Range(0, weight);
		int j;
		for (j = 0; j < tasks.Count; j++)
		{
			rand -= ((!isDailyRefresh) ? tasks[j].task_refresh : tasks[j].task_daily);
			if (rand < 0)
			{
				break;
			}
		}
		return int.Parse(tasks[j].task_id.Substring(6, 1));
	}

	/// <summary>
	/// True only when all three rewards are claimed.
	/// </summary>
	public bool CheckNeedRefreshReward()
	{
		if (DataManger.Instance.GetBool(DataManger.DataKey.TaskReward + "1") && DataManger.Instance.GetBool(DataManger.DataKey.TaskReward + "2"))
		{
			return DataManger.Instance.GetBool(DataManger.DataKey.TaskReward + "3");
		}
		return false;
	}

	/// <summary>
	/// Starts a new reward round: flags are cleared and 25 is taken off the shared progress,
	/// floored at zero (e.g. 31 becomes 6).
	/// </summary>
	public void InitReward()
	{
		DataManger.Instance.SetBool(DataManger.DataKey.TaskReward + "1", b: false);
		DataManger.Instance.SetBool(DataManger.DataKey.TaskReward + "2", b: false);
		DataManger.Instance.SetBool(DataManger.DataKey.TaskReward + "3", b: false);
		int progress = DataManger.Instance.GetInt(DataManger.DataKey.TaskRewardProgress);
		DataManger.Instance.SetInt(DataManger.DataKey.TaskRewardProgress, Mathf.Max(progress - 25, 0));
		Reward1.Init();
		Reward2.Init();
		Reward3.Init();
	}

	/// <summary>
	/// Writes the counter back and syncs it to all three rewards without reloading them.
	/// </summary>
	public void AddCompleteConut()
	{
		int progress = DataManger.Instance.GetInt(DataManger.DataKey.TaskRewardProgress);
		DataManger.Instance.SetInt(DataManger.DataKey.TaskRewardProgress, progress + 1);
		Reward1.Count = progress + 1;
		Reward2.Count = progress + 1;
		Reward3.Count = progress + 1;
	}

	public void AddConut(TaskType type, int count = 1)
	{
		if (Tasks.ContainsKey(type))
		{
			Tasks[type].AddCount(count);
		}
	}

	public void AddBConut(BigNumber count)
	{
		if (Tasks.ContainsKey(TaskType.EaringsGold))
		{
			Tasks[TaskType.EaringsGold].AddBCount(count);
		}
	}
}
