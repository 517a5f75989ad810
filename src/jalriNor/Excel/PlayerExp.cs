/*
 * Serializable record stored through the SQLite ORM, keyed by level_id through DataId. It holds up
 * to three level-up rewards as numbered pairs, levelup_reward1 with reward_count1 through
 * levelup_reward3 with reward_count3.
 */
using jalriNor.Datas.Sqlites.Orm.Attributes;
namespace jalriNor.Excel
{
	[System.Serializable]
	public class PlayerExp : jalriNor.Datas.Sqlites.Orm.IDataItem<string>
	{
		[Column(IsPrimaryKey = true)]
		public string level_id;
		[Column(Upgrade = true)]
		public int level_num;
		[Column(Upgrade = true)]
		public int level_exp;
		[Column(Upgrade = true)]
		public int knife_slot;
		[Column(Upgrade = true)]
		public int max_knife;
		[Column(Upgrade = true)]
		public int grass_square;
		[Column(Upgrade = true)]
		public string levelup_reward1;
		[Column(Upgrade = true)]
		public int reward_count1;
		[Column(Upgrade = true)]
		public string levelup_reward2;
		[Column(Upgrade = true)]
		public int reward_count2;
		[Column(Upgrade = true)]
		public string levelup_reward3;
		[Column(Upgrade = true)]
		public int reward_count3;
		
		[Column(Ignore = true)]
		public virtual string DataId 
		{ 
			get { return level_id; }
			set { level_id = value; }
		}

		public PlayerExp()
		{
		}	
		
		/// <summary>
		/// Equality checks level_id only, so two rows with the same id but different values compare
		/// equal; obj must be a non-null PlayerExp.
		/// </summary>
		public override bool Equals(object obj)
		{
			return level_id.Equals(((PlayerExp)obj).level_id);
		}	

	}

}
