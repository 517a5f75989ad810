/*
 * Serializable record stored through the SQLite ORM, keyed by cost_id, which DataId reads and
 * writes while DataId itself is ignored as a column.
 */
using jalriNor.Datas.Sqlites.Orm.Attributes;
namespace jalriNor.Excel
{
	[System.Serializable]
	public class TimeCost : jalriNor.Datas.Sqlites.Orm.IDataItem<string>
	{
		[Column(IsPrimaryKey = true)]
		public string cost_id;
		[Column(Upgrade = true)]
		public string cost_name;
		[Column(Upgrade = true)]
		public string cost_info;
		[Column(Upgrade = true)]
		public int time_value;
		[Column(Upgrade = true)]
		public int diamond_price;
		
		[Column(Ignore = true)]
		public virtual string DataId 
		{ 
			get { return cost_id; }
			set { cost_id = value; }
		}

		public TimeCost()
		{
		}	
		
		/// <summary>
		/// Compares cost_id only; obj must be a non-null TimeCost.
		/// </summary>
		public override bool Equals(object obj)
		{
			return cost_id.Equals(((TimeCost)obj).cost_id);
		}	

	}

}
