/*
 * Serializable record stored through the SQLite ORM, keyed by item_id and exposed through the
 * ignored DataId property. Several float columns have a companion string column, such as
 * item_price with price_unit and item_dmg with dmg_unit.
 */
using jalriNor.Datas.Sqlites.Orm.Attributes;
namespace jalriNor.Excel
{
	[System.Serializable]
	public class ItemInfo : jalriNor.Datas.Sqlites.Orm.IDataItem<string>
	{
		[Column(IsPrimaryKey = true)]
		public string item_id;
		[Column(Upgrade = true)]
		public string item_name;
		[Column(Upgrade = true)]
		public int item_level;
		[Column(Upgrade = true)]
		public string item_type;
		[Column(Upgrade = true)]
		public int merge_exp;
		[Column(Upgrade = true)]
		public float item_price;
		[Column(Upgrade = true)]
		public string price_unit;
		[Column(Upgrade = true)]
		public int item_diamond_price;
		[Column(Upgrade = true)]
		public float item_dmg;
		[Column(Upgrade = true)]
		public string dmg_unit;
		[Column(Upgrade = true)]
		public float item_speed;
		[Column(Upgrade = true)]
		public float item_price_grow;
		[Column(Upgrade = true)]
		public int can_buy_level;
		[Column(Upgrade = true)]
		public int quick_buy;
		[Column(Upgrade = true)]
		public int free_knife;
		[Column(Upgrade = true)]
		public string icon;
		[Column(Upgrade = true)]
		public string rgb_info;
		
		[Column(Ignore = true)]
		public virtual string DataId 
		{ 
			get { return item_id; }
			set { item_id = value; }
		}

		public ItemInfo()
		{
		}	
		
		/// <summary>
		/// Two items are equal when their item_id strings match; obj must be a non-null ItemInfo,
		/// or the cast or the field access throws.
		/// </summary>
		public override bool Equals(object obj)
		{
			return item_id.Equals(((ItemInfo)obj).item_id);
		}	

	}

}
