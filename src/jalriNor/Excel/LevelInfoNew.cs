/*
 * Serializable record stored through the SQLite ORM, keyed by level_id through DataId.
 * level_grass_id and level_reward_id are plain string columns; no link to other records is
 * enforced here.
 */
using jalriNor.Datas.Sqlites.Orm.Attributes;
namespace jalriNor.Excel
{
	[System.Serializable]
	public class LevelInfoNew : jalriNor.Datas.Sqlites.Orm.IDataItem<string>
	{
		[Column(IsPrimaryKey = true)]
		public string level_id;
		[Column(Upgrade = true)]
		public int level_class;
		[Column(Upgrade = true)]
		public int time_limit;
		[Column(Upgrade = true)]
		public int level_scene;
		[Column(Upgrade = true)]
		public string level_grass_id;
		[Column(Upgrade = true)]
		public string level_reward_id;
		[Column(Upgrade = true)]
		public int reward_count;
		
		[Column(Ignore = true)]
		public virtual string DataId 
		{ 
			get { return level_id; }
			set { level_id = value; }
		}

		public LevelInfoNew()
		{
		}	
		
		/// <summary>
		/// Compares level_id only.
		/// </summary>
		public override bool Equals(object obj)
		{
			return level_id.Equals(((LevelInfoNew)obj).level_id);
		}	

	}

}
