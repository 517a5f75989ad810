/*
 * Holds one row of a table keyed by reward_id. The Column attributes mark the primary key and the
 * upgradable columns. DataId exposes that key through IDataItem<string> and is excluded as a
 * column.
 */
using System;
using UnityEngine;
using jalriNor.Datas.Sqlites.Orm.Attributes;
using jalriNor.Datas.Sqlites.Orm;

namespace jalriNor.Excel
{
	[Serializable]
	public class AdReward: IDataItem<string>
	{
		[Column(IsPrimaryKey=true)]
		public string reward_id;
		[Column(Upgrade=true)]
		public string reward_type;
		[Column(Upgrade=true)]
		public string codition_type;
		[Column(Upgrade=true)]
		public string reward_item;
		[Column(Upgrade=true)]
		public int reward_count;
		public AdReward(){}

		/// <summary>
		/// Two rewards count as equal when their reward_id values match; no other field is
		/// compared.
		/// </summary>
		public override bool Equals (object obj)
		{
			return this.reward_id.Equals(((AdReward)obj).reward_id);
		}

		[jalriNor.Datas.Sqlites.Orm.Attributes.Column(Ignore=true)]
		public virtual string DataId {
			get{ return this.reward_id;}
			set{ this.reward_id = value;}
		}
	}

}
