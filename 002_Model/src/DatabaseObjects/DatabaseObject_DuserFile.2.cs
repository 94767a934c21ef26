using Infrastructure.Attribute;
using WcfClient;
using System.Windows.Controls;
using System.Windows;
using Infrastructure;

namespace Model.DatabaseObjects
{
	/// <summary>
	/// 用户库_附件
	/// </summary>
	public class DatabaseObject_DuserFile : DatabaseObject
	{
		public const string TABLE_NAME = "dusers_files";
		public static string CONNECTIONSTRING = Infrastructure.Settings.DesktopDbName;
		private const string ID_FIELD = "file_id";
		/// <summary>
		/// CATEGORY is not used by any code in this class.
		/// </summary>
		public const string CATEGORY = "dusers_file";

		//构造
		public DatabaseObject_DuserFile()
		{
			//这个方法一定要有
			__construct(CONNECTIONSTRING, TABLE_NAME, ID_FIELD);

			//所有需要载入参数的地方都使用【add】
			add("ts_create", "datetime", WcfClient.UnixTimeConverter.CurrentTimeStamp.ToString("yyyy-MM-dd HH:mm:ss"));

			add("duser_id", "long", "");

			add("filename", "chr", "");

			// Only the name and the path text are stored. Deleting the row does not touch any file
			// at that path.
			add("filepath", "chr", "");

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


		[Infrastructure.Attribute.CnColumnName("主表")]
		public long Duser_id {
			get {
				return long.Parse(this["duser_id"]);
			}
			set {

					this["duser_id"] = (long.TryParse(value.ToString(), out _checklong) ? value.ToString() : "0");

			}
		}


		[Infrastructure.Attribute.CnColumnName("文件名")]
		public string Filename {
			get {
				return this["filename"];
			}
			set {
				this["filename"] = value;
			}
		}


		[Infrastructure.Attribute.CnColumnName("文件路径")]
		public string Filepath {
			get {
				return this["filepath"];
			}
			set {
				this["filepath"] = value;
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
