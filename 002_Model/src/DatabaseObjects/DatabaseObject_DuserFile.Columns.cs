/*
 * Gives typed access to the creation time and stored file path of a user attachment row. The base
 * indexer keeps both values as text, and only the time is converted.
 */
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
	public partial class DatabaseObject_DuserFile : DatabaseObject
	{
		public const string CATEGORY = "dusers_file";

		//映射变量

		[Infrastructure.Attribute.CnColumnName("创建时间")]
		public System.DateTime Ts_create {
			get {
				// DateTime.Parse throws if ts_create is empty or not a date.
				return System.DateTime.Parse(this["ts_create"]);
			}
			set {

					this["ts_create"] = (System.DateTime.TryParse(value.ToString(), out _checkdatetime) ? value.ToString("yyyy-MM-dd HH:mm:ss") : "1970-01-01 00:00:00");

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


	}


}
