/*
 * Maps a general_params row holding global values: banner image, logo, Chinese and English system
 * names, three footer texts, and a default login name and password. The constructor registers
 * every column with its default. Each value is read and written as text through the base indexer,
 * and only the two timestamps are converted to DateTime.
 */
using Infrastructure.Attribute;
using WcfClient;
using System.Windows.Controls;
using System.Windows;
using Infrastructure;

namespace Model.DatabaseObjects
{
	/// <summary>
	/// 全局参数表
	/// </summary>
	public class DatabaseObject_GeneralParam : DatabaseObject
	{
		public const string TABLE_NAME = "general_params";
		private const string ID_FIELD = "params_id";
		public static string CONNECTIONSTRING = Infrastructure.Settings.DesktopDbName;

		//构造
		public DatabaseObject_GeneralParam()
		{
			//这个方法一定要有
			__construct(CONNECTIONSTRING, TABLE_NAME, ID_FIELD);

			//所有需要载入参数的地方都使用【add】
			add("ts_create", "datetime", WcfClient.UnixTimeConverter.CurrentTimeStamp.ToString("yyyy-MM-dd HH:mm:ss"));

			// ts_create defaults to the timestamp taken at construction, and ts_update to
			// DateHelper.MinValue. Both are formatted to the second.
			add("ts_update", "datetime", Infrastructure.DateHelper.MinValue.ToString("yyyy-MM-dd HH:mm:ss"));

			// The text columns default to empty strings and pass through the properties unchanged,
			// with no trimming or checks.
			add("banner_image", "chr", "");

			add("logo", "chr", "");

			add("systemname_cn", "chr", "");

			add("systemname_en", "chr", "");

			add("footer_left", "chr", "");

			add("footer_middle", "chr", "");

			add("footer_right", "chr", "");

			add("default_login_name", "chr", "");

			add("default_password", "chr", "");

		}


		//映射变量
		[Infrastructure.Attribute.CnColumnName("创建时间")]
		public System.DateTime Ts_create {
			get {
				// Throws if the stored text is empty or not a date.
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

					// The setter stores the value in yyyy-MM-dd HH:mm:ss form, so fractions of a
					// second are dropped.
					this["ts_update"] = (System.DateTime.TryParse(value.ToString(), out _checkdatetime) ? value.ToString("yyyy-MM-dd HH:mm:ss") : "1970-01-01 00:00:00");

			}
		}

		[Infrastructure.Attribute.CnColumnName("背景图片")]
		public string Banner_image {
			get {
				return this["banner_image"];
			}
			set {
				this["banner_image"] = value;
			}
		}

		[Infrastructure.Attribute.CnColumnName("Logo")]
		public string Logo {
			get {
				return this["logo"];
			}
			set {
				this["logo"] = value;
			}
		}

		[Infrastructure.Attribute.CnColumnName("系统名-中文")]
		public string Systemname_cn {
			get {
				return this["systemname_cn"];
			}
			set {
				this["systemname_cn"] = value;
			}
		}

		[Infrastructure.Attribute.CnColumnName("系统名-英文")]
		public string Systemname_en {
			get {
				return this["systemname_en"];
			}
			set {
				this["systemname_en"] = value;
			}
		}

		[Infrastructure.Attribute.CnColumnName("页脚-左")]
		public string Footer_left {
			get {
				return this["footer_left"];
			}
			set {
				this["footer_left"] = value;
			}
		}

		[Infrastructure.Attribute.CnColumnName("页脚-中")]
		public string Footer_middle {
			get {
				return this["footer_middle"];
			}
			set {
				this["footer_middle"] = value;
			}
		}

		[Infrastructure.Attribute.CnColumnName("页脚-右")]
		public string Footer_right {
			get {
				return this["footer_right"];
			}
			set {
				this["footer_right"] = value;
			}
		}

		[Infrastructure.Attribute.CnColumnName("默认登录名")]
		public string Default_login_name {
			get {
				return this["default_login_name"];
			}
			set {
				this["default_login_name"] = value;
			}
		}

		[Infrastructure.Attribute.CnColumnName("默认登录密码")]
		public string Default_password {
			get {
				return this["default_password"];
			}
			set {
				this["default_password"] = value;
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
