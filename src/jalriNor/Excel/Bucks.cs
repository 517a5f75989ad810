/*
 * Row type for the bucks table. bucks_id is the primary key and serves as DataId; Equals compares
 * ids only and casts first, so a non-Bucks object throws.
 */
using jalriNor.Datas.Sqlites.Orm.Attributes;
namespace jalriNor.Excel
{
	[System.Serializable]
	public class Bucks : jalriNor.Datas.Sqlites.Orm.IDataItem<string>
	{
		[Column(IsPrimaryKey = true)]
		public string bucks_id;
		[Column(Upgrade = true)]
		public int diamond;
		
		[Column(Ignore = true)]
		public virtual string DataId 
		{ 
			get { return bucks_id; }
			set { bucks_id = value; }
		}

		public Bucks()
		{
		}	
		
		public override bool Equals(object obj)
		{
			return bucks_id.Equals(((Bucks)obj).bucks_id);
		}	

	}

}
