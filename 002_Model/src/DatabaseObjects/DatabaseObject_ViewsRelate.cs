/*
 * Maps a views_relates row that records, for a model name, a left table, a right table and the
 * columns relating them, plus creation and update times. The constructor registers all columns,
 * and the base indexer keeps them as text. Only the two timestamps are parsed into DateTime.
 */
using Infrastructure.Attribute;
using WcfClient;
using System.Windows.Controls;
using System.Windows;
using Infrastructure;

namespace Model.DatabaseObjects
{
	/// <summary>
	/// 关联表
	/// </summary>
	public class DatabaseObject_ViewsRelate : DatabaseObject
	{
		public const string TABLE_NAME = "views_relates";
		/// <summary>
		/// The key column has the same name, view_r_id, as the key of views_processers, but here it
		/// belongs to this table.
		/// </summary>
		private const string ID_FIELD = "view_r_id";
		public static string CONNECTIONSTRING = Infrastructure.Settings.DesktopDbName;

		//构造
		public DatabaseObject_ViewsRelate()
		{
			//这个方法一定要有
			__construct(CONNECTIONSTRING, TABLE_NAME, ID_FIELD);

			//所有需要载入参数的地方都使用【add】
			add("ts_create", "datetime", WcfClient.UnixTimeConverter.CurrentTimeStamp.ToString("yyyy-MM-dd HH:mm:ss"));

			add("ts_update", "datetime", Infrastructure.DateHelper.MinValue.ToString("yyyy-MM-dd HH:mm:ss"));

			add("model_name", "chr", "");

			add("left_table", "chr", "");

			add("right_table", "chr", "");

			// relate_cols is stored as one free string, and nothing here splits or checks it.
			add("relate_cols", "chr", "");

		}
		//映射变量

		[Infrastructure.Attribute.CnColumnName("创建时间")]
		public System.DateTime Ts_create {
			get {
				return System.DateTime.Parse(this["ts_create"]);
			}
			set {

					this["ts_create"] = (System.DateTime.TryParse(value.ToString(), out _checkdatetime) ? value.ToString("yyyy-MM-dd HH:mm:ss") : "1970-01-01 00:00:00");

			}
		}

		[Infrastructure.Attribute.CnColumnName("更新时间")]
		public System.DateTime Ts_update {
			get {
				// Throws if the stored text is empty or not a date.
				return System.DateTime.Parse(this["ts_update"]);
			}
			set {

					// Stores the value to the second in yyyy-MM-dd HH:mm:ss form.
					this["ts_update"] = (System.DateTime.TryParse(value.ToString(), out _checkdatetime) ? value.ToString("yyyy-MM-dd HH:mm:ss") : "1970-01-01 00:00:00");

			}
		}

		[Infrastructure.Attribute.CnColumnName("模块")]
		public string Model_name {
			get {
				return this["model_name"];
			}
			set {
				this["model_name"] = value;
			}
		}

		[Infrastructure.Attribute.CnColumnName("左侧表")]
		public string Left_table {
			get {
				return this["left_table"];
			}
			set {
				this["left_table"] = value;
			}
		}

		[Infrastructure.Attribute.CnColumnName("右侧表")]
		public string Right_table {
			get {
				return this["right_table"];
			}
			set {
				this["right_table"] = value;
			}
		}

		[Infrastructure.Attribute.CnColumnName("关联键")]
		public string Relate_cols {
			get {
				return this["relate_cols"];
			}
			set {
				this["relate_cols"] = value;
			}
		}

		protected override bool postLoad()
		{

			return true;
		}

		public static string FromMenuName {
			get {
				// Passes this table's name to the base GetFromMenuName.
				return GetFromMenuName(TABLE_NAME);
			}
		}


	}


}
