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
	public class DatabaseObject_DuserNote : DatabaseObject
	{
		public const string TABLE_NAME = "dusers_notes";
		public static string CONNECTIONSTRING = Infrastructure.Settings.DesktopDbName;
		private const string ID_FIELD = "note_id";

		//构造
		public DatabaseObject_DuserNote()
		{
			//这个方法一定要有
			__construct(CONNECTIONSTRING, TABLE_NAME, ID_FIELD);

			//所有需要载入参数的地方都使用【add】
			add("duser_id", "long", "");

			add("note", "chr", "");

			// ts_create defaults to an empty string, unlike the file record, so reading Ts_create
			// before it is set makes DateTime.Parse throw.
			add("ts_create", "datetime", "");

		}
		//映射变量

		[Infrastructure.Attribute.CnColumnName("主表")]
		public long Duser_id {
			get {
				return long.Parse(this["duser_id"]);
			}
			set {

					this["duser_id"] = (long.TryParse(value.ToString(), out _checklong) ? value.ToString() : "0");

			}
		}


		[Infrastructure.Attribute.CnColumnName("注释")]
		public string Note {
			get {
				return this["note"];
			}
			set {
				this["note"] = value;
			}
		}

		/// <summary>
		/// The column caption reads differently from the field name. The stored value is still
		/// ts_create.
		/// </summary>
		[Infrastructure.Attribute.CnColumnName("对账日期")]
		public System.DateTime Ts_create {
			get {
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

		public static string FromMenuName {
			get {
				return GetFromMenuName(TABLE_NAME);
			}
		}


	}


}
