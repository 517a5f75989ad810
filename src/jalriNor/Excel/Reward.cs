/*
 * Serializable record stored through the SQLite ORM, keyed by reward_id through DataId;
 * Model.Start reads every row of it. item_id is a plain string column with no link enforced here.
 */
using jalriNor.Datas.Sqlites.Orm.Attributes;
namespace jalriNor.Excel
{
	[System.Serializable]
	public class Reward : jalriNor.Datas.Sqlites.Orm.IDataItem<string>
	{
		[Column(IsPrimaryKey = true)]
		public string reward_id;
		[Column(Upgrade = true)]
		public string reward_key;
		[Column(Upgrade = true)]
		public string item_id;
		[Column(Upgrade = true)]
		public int sample;
		[Column(Upgrade = true)]
		public int weight;
		[Column(Upgrade = true)]
		public int item_min;
		[Column(Upgrade = true)]
		public int item_max;
		[Column(Upgrade = true)]
		public string condition;
		
		[Column(Ignore = true)]
		public virtual string DataId 
		{ 
			get { return reward_id; }
			set { reward_id = value; }
		}

		public Reward()
		{
		}	
		
		/// <summary>
		/// Compares reward_id only; obj must be a non-null Reward.
		/// </summary>
		public override bool Equals(object obj)
		{
			return reward_id.Equals(((Reward)obj).reward_id);
		}	

	}

}
