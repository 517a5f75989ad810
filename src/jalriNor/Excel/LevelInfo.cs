/*
 * Holds one row of a level table keyed by level_id. The Column attributes mark the key and
 * upgradable columns. DataId maps onto the key and is not stored.
 */
using System;
using UnityEngine;
using jalriNor.Datas.Sqlites.Orm.Attributes;
using jalriNor.Datas.Sqlites.Orm;

namespace jalriNor.Excel
{
	[Serializable]
	public class LevelInfo: IDataItem<string>
	{
		[Column(IsPrimaryKey=true)]
		public string level_id;
		[Column(Upgrade=true)]
		public int level_class;
		[Column(Upgrade=true)]
		public string level_grass_id;
		public LevelInfo(){}

		/// <summary>
		/// Equality compares only level_id.
		/// </summary>
		public override bool Equals (object obj)
		{
			return this.level_id.Equals(((LevelInfo)obj).level_id);
		}

		[jalriNor.Datas.Sqlites.Orm.Attributes.Column(Ignore=true)]
		public virtual string DataId {
			get{ return this.level_id;}
			set{ this.level_id = value;}
		}
	}

}
