/*
 * Serializable record stored through the SQLite ORM, keyed by task_id through DataId. Each task
 * pairs a condition_item with condition_count and a reward_item with reward_count, all stored as
 * plain columns.
 */
using jalriNor.Datas.Sqlites.Orm.Attributes;
namespace jalriNor.Excel
{
	[System.Serializable]
	public class TaskInfo : jalriNor.Datas.Sqlites.Orm.IDataItem<string>
	{
		[Column(IsPrimaryKey = true)]
		public string task_id;
		[Column(Upgrade = true)]
		public string task_name;
		[Column(Upgrade = true)]
		public int task_daily;
		[Column(Upgrade = true)]
		public int task_refresh;
		[Column(Upgrade = true)]
		public int task_class;
		[Column(Upgrade = true)]
		public string task_desc;
		[Column(Upgrade = true)]
		public string condition_item;
		[Column(Upgrade = true)]
		public int condition_count;
		[Column(Upgrade = true)]
		public string reward_item;
		[Column(Upgrade = true)]
		public int reward_count;
		
		[Column(Ignore = true)]
		public virtual string DataId 
		{ 
			get { return task_id; }
			set { task_id = value; }
		}

		public TaskInfo()
		{
		}	
		
		/// <summary>
		/// Equality uses task_id alone; obj must be a non-null TaskInfo.
		/// </summary>
		public override bool Equals(object obj)
		{
			return task_id.Equals(((TaskInfo)obj).task_id);
		}	

	}

}
