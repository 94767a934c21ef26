/*
 * Exposes the ts_create column of a user note row as a DateTime, stored as second-precision text.
 */
using Infrastructure.Attribute;
using WcfClient;
using System.Windows.Controls;
using System.Windows;
using Infrastructure;

namespace Model.DatabaseObjects
{
	/// <summary>
	/// 用户库_备注文件
	/// </summary>
	public partial class DatabaseObject_DuserNote : DatabaseObject
	{

		//映射变量

		[Infrastructure.Attribute.CnColumnName("对账日期")]
		public System.DateTime Ts_create {
			get {
				// An empty or non-date value makes this getter throw.
				return System.DateTime.Parse(this["ts_create"]);
			}
			set {

					this["ts_create"] = (System.DateTime.TryParse(value.ToString(), out _checkdatetime) ? value.ToString("yyyy-MM-dd HH:mm:ss") : "1970-01-01 00:00:00");

			}
		}

		protected override bool postLoad()
		{

			return true;
		}


	}


}
