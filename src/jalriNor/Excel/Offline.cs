/*
 * Serializable record stored through the SQLite ORM, keyed by offline_id, which DataId mirrors
 * without being stored as a column.
 */
using jalriNor.Datas.Sqlites.Orm.Attributes;
namespace jalriNor.Excel
{
	[System.Serializable]
	public class Offline : jalriNor.Datas.Sqlites.Orm.IDataItem<string>
	{
		[Column(IsPrimaryKey = true)]
		public string offline_id;
		[Column(Upgrade = true)]
		public int min_time;
		[Column(Upgrade = true)]
		public int max_time;
		[Column(Upgrade = true)]
		public int revenue_rate;
		[Column(Upgrade = true)]
		public float video_rate;
		
		[Column(Ignore = true)]
		public virtual string DataId 
		{ 
			get { return offline_id; }
			set { offline_id = value; }
		}

		public Offline()
		{
		}	
		
		/// <summary>
		/// Equal when offline_id matches; obj must be a non-null Offline.
		/// </summary>
		public override bool Equals(object obj)
		{
			return offline_id.Equals(((Offline)obj).offline_id);
		}	

	}

}
