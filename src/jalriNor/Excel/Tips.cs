/*
 * Holds one row of a tips table keyed by tips_id. The Column attributes mark the key and
 * upgradable columns. DataId reads and writes that key and is ignored as a column.
 */
using System;
using UnityEngine;
using jalriNor.Datas.Sqlites.Orm.Attributes;
using jalriNor.Datas.Sqlites.Orm;

namespace jalriNor.Excel
{
	[Serializable]
	public class Tips: IDataItem<string>
	{
		[Column(IsPrimaryKey=true)]
		public string tips_id;
		[Column(Upgrade=true)]
		public string tips_msg;
		[Column(Upgrade=true)]
		public string tips_info;
		[Column(Upgrade=true)]
		public int tips_wait_time;
		public Tips(){}

		/// <summary>
		/// Equality compares only tips_id.
		/// </summary>
		public override bool Equals (object obj)
		{
			return this.tips_id.Equals(((Tips)obj).tips_id);
		}

		[jalriNor.Datas.Sqlites.Orm.Attributes.Column(Ignore=true)]
		public virtual string DataId {
			get{ return this.tips_id;}
			set{ this.tips_id = value;}
		}
	}

}
