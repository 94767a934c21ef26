/*
 * Plain bag of settable string properties for one record of this kind, with TableName carried
 * alongside the row values and both dates held as unparsed text.
 */
namespace Model.DataSource
{
    public class RiChangGongZuoPaiGongDan
    {
        public string TableName { get; set; }

        public string Title { get; set; }
        public string Content { get; set; }
        public string KaoHeBiaoZhun { get; set; }
        public string StartDate { get; set; }
        public string StopDate { get; set; }
        public string BanLiJinDuHuiBao { get; set; }
        public string ZhengGai { get; set; }
        public string YiJian { get; set; }
    }
}
