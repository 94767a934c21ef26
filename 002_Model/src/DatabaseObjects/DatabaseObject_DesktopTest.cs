/*
 * Maps one row of the desktop database's test table to an object with a single ts_update column.
 * The base indexer keeps the column as text, and the property converts it to and from a DateTime.
 */
using Infrastructure.Attribute;
using WcfClient;
using System.Windows.Controls;
using System.Windows;
using Infrastructure;

namespace Model.DatabaseObjects
{
	public class DatabaseObject_DesktopTest : DatabaseObject
	{
		public const string TABLE_NAME = "test";
		public static string CONNECTIONSTRING = Infrastructure.Settings.DesktopDbName;
		private const string ID_FIELD = "id";

		//构造
		public DatabaseObject_DesktopTest()
		{
			//这个方法一定要有
			__construct(CONNECTIONSTRING, TABLE_NAME, ID_FIELD);

			//所有需要载入参数的地方都使用【add】
			add("ts_update", "datetime", "");

		}
		//映射变量

		public System.DateTime Ts_update {
			get {
				// The constructor gives ts_update an empty default, so reading this before a value
				// is loaded or set makes DateTime.Parse throw.
				return System.DateTime.Parse(this["ts_update"]);
			}
			set {

					this["ts_update"] = (System.DateTime.TryParse(value.ToString(), out _checkdatetime) ? value.ToString("yyyy-MM-dd HH:mm:ss") : "1970-01-01 00:00:00");

			}
		}

		protected override bool postLoad()
		{

			return true;
		}

		public static string FromMenuName {
			get {
				return GetFromMenuName(TABLE_NAME);
			}
		}


	}


}
