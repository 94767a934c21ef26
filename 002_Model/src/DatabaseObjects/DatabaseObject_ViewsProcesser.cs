/*
 * Maps a views_processers row. The row ties a model name to query and display pack names, a view
 * name, three free parameters, a sort order, a menu code, the andor connector and two flags. The
 * constructor registers the columns with defaults, and the values are kept as text. The properties
 * convert sort to a long and the two flags to bools stored as "1" or "0".
 */
using Infrastructure.Attribute;
using WcfClient;
using System.Windows.Controls;
using System.Windows;
using Infrastructure;

namespace Model.DatabaseObjects
{
	/// <summary>
	/// 后台-前台_页面视图管理
	/// </summary>
	public class DatabaseObject_ViewsProcesser : DatabaseObject
	{
		public const string TABLE_NAME = "views_processers";
		private const string ID_FIELD = "view_r_id";
		public static string CONNECTIONSTRING = Infrastructure.Settings.DesktopDbName;

		//构造
		public DatabaseObject_ViewsProcesser()
		{
			//这个方法一定要有
			__construct(CONNECTIONSTRING, TABLE_NAME, ID_FIELD);

			//所有需要载入参数的地方都使用【add】
			add("ts_create", "datetime", WcfClient.UnixTimeConverter.CurrentTimeStamp.ToString("yyyy-MM-dd HH:mm:ss"));

			add("ts_update", "datetime", Infrastructure.DateHelper.MinValue.ToString("yyyy-MM-dd HH:mm:ss"));

			add("model_name", "chr", "");

			add("qry_pack_name", "chr", "");

			add("display_pack_name", "chr", "");

			add("view_name", "chr", "");

			add("params_one", "chr", "");

			add("params_two", "chr", "");

			add("params_three", "chr", "");

			// sort is the only long here with a non-empty default, so Sort reads 0 on a new object
			// instead of throwing.
			add("sort", "long", "0");

			add("menu_code", "chr", "");

			add("andor", "chr", "");

			// Both flags default to empty text. Reading either one before a value is loaded or set
			// reaches bool.Parse and throws.
			add("is_stable", "bool", "");

			add("module", "bool", "");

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
				return System.DateTime.Parse(this["ts_update"]);
			}
			set {

					this["ts_update"] = (System.DateTime.TryParse(value.ToString(), out _checkdatetime) ? value.ToString("yyyy-MM-dd HH:mm:ss") : "1970-01-01 00:00:00");

			}
		}

		[Infrastructure.Attribute.CnColumnName("模块名")]
		public string Model_name {
			get {
				return this["model_name"];
			}
			set {
				this["model_name"] = value;
			}
		}



		[Infrastructure.Attribute.CnColumnName("查询模块")]
		public string Qry_pack_name {
			get {
				return this["qry_pack_name"];
			}
			set {
				this["qry_pack_name"] = value;
			}
		}

		[Infrastructure.Attribute.CnColumnName("操作模块")]
		public string Display_pack_name {
			get {
				return this["display_pack_name"];
			}
			set {
				this["display_pack_name"] = value;
			}
		}

		[Infrastructure.Attribute.CnColumnName("视图名称")]
		public string View_name {
			get {
				return this["view_name"];
			}
			set {
				this["view_name"] = value;
			}
		}
		
		[Infrastructure.Attribute.CnColumnName("附加参数一")]
		public string Params_one {
			get {
				return this["params_one"];
			}
			set {
				this["params_one"] = value;
			}
		}
		
		[Infrastructure.Attribute.CnColumnName("附加参数二")]
		public string Params_two {
			get {
				return this["params_two"];
			}
			set {
				this["params_two"] = value;
			}
		}

		[Infrastructure.Attribute.CnColumnName("附加参数三")]
		public string Params_three {
			get {
				return this["params_three"];
			}
			set {
				this["params_three"] = value;
			}
		}

		[Infrastructure.Attribute.CnColumnName("排序")]
		public long Sort {
			get {
				// long.Parse throws if the stored text is not a number, although the setter itself
				// always writes digits.
				return long.Parse(this["sort"]);
			}
			set {

					this["sort"] = (long.TryParse(value.ToString(), out _checklong) ? value.ToString() : "0");

			}
		}

		/// <summary>
		/// menu_code is kept as free text, not converted to a number.
		/// </summary>
		[Infrastructure.Attribute.CnColumnName("菜单Id")]
		public string Menu_code {
			get {
				return this["menu_code"];
			}
			set {
				this["menu_code"] = value;
			}
		}

		[Infrastructure.Attribute.CnColumnName("连接方法")]
		public string Andor {
			get {
				return this["andor"];
			}
			set {
				this["andor"] = value;
			}
		}

		[Infrastructure.Attribute.CnColumnName("稳定页")]
		public bool Is_stable {
			get {
				// bool.Parse runs only for text other than "1" and "0". It accepts True or False
				// in any letter case, so "true" gives true and "FALSE" gives false, and it throws
				// on anything else, including the empty default.
				return this["is_stable"] == "1" || (this["is_stable"] != "0" && bool.Parse(this["is_stable"]));
			}
			set {

				// Writes "1" or "0", and the getter reads "1"/"0" back directly, other text with bool.Parse.
				this["is_stable"] = value ? "1" : "0";

			}
		}

		[Infrastructure.Attribute.CnColumnName("是否模型层")]
		public bool Module {
			get {
				// Follows the same rule as Is_stable: "1" gives true, "0" gives false, and any
				// other text goes to bool.Parse.
				return this["module"] == "1" || (this["module"] != "0" && bool.Parse(this["module"]));
			}
			set {

				this["module"] = value ? "1" : "0";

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
