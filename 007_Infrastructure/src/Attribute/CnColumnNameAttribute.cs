/*
 * An attribute that stores a Chinese column name for a field; the name is set once through the
 * constructor and read back through CnName.
 */
namespace Infrastructure.Attribute
{
    /// <summary>
    /// 字段的中文列名
    /// </summary>
    public class CnColumnNameAttribute : System.Attribute
    {
        public CnColumnNameAttribute(string cnName)
        {
            CnName = cnName;
        }

        /// <summary>
        /// 中文列名
        /// </summary>
        public string CnName { get; private set; }
    }
}
