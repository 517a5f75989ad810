/*
 * Row type for the free-upgrade table with three integer columns marked Upgrade. free_id is the
 * primary key and DataId; Equals compares only free_id after a cast, so any other type throws.
 */
using jalriNor.Datas.Sqlites.Orm.Attributes;
namespace jalriNor.Excel
{
	[System.Serializable]
	public class FreeUpgrade : jalriNor.Datas.Sqlites.Orm.IDataItem<string>
	{
		[Column(IsPrimaryKey = true)]
		public string free_id;
		[Column(Upgrade = true)]
		public int level_num;
		[Column(Upgrade = true)]
		public int rate;
		[Column(Upgrade = true)]
		public int add_level;
		
		[Column(Ignore = true)]
		public virtual string DataId 
		{ 
			get { return free_id; }
			set { free_id = value; }
		}

		public FreeUpgrade()
		{
		}	
		
		public override bool Equals(object obj)
		{
			return free_id.Equals(((FreeUpgrade)obj).free_id);
		}	

	}

}
