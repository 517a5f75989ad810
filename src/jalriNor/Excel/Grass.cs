/*
 * Serializable record stored through the SQLite ORM, keyed by grass_id, which DataId reads and
 * writes while DataId itself is excluded from the columns.
 */
using jalriNor.Datas.Sqlites.Orm.Attributes;
namespace jalriNor.Excel
{
	[System.Serializable]
	public class Grass : jalriNor.Datas.Sqlites.Orm.IDataItem<string>
	{
		[Column(IsPrimaryKey = true)]
		public string grass_id;
		[Column(Upgrade = true)]
		public int grass_order;
		[Column(Upgrade = true)]
		public string grass_name;
		[Column(Upgrade = true)]
		public int grass_level;
		[Column(Upgrade = true)]
		public float grass_hp;
		[Column(Upgrade = true)]
		public string hp_unit;
		[Column(Upgrade = true)]
		public float grass_earnings;
		[Column(Upgrade = true)]
		public string earnings_unit;
		[Column(Upgrade = true)]
		public string sfx_id;
		
		[Column(Ignore = true)]
		public virtual string DataId 
		{ 
			get { return grass_id; }
			set { grass_id = value; }
		}

		public Grass()
		{
		}	
		
		/// <summary>
		/// Equality looks only at grass_id; the argument must be a non-null Grass, or the cast or
		/// the field access throws.
		/// </summary>
		public override bool Equals(object obj)
		{
			return grass_id.Equals(((Grass)obj).grass_id);
		}	

	}

}
