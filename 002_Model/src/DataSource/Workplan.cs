/*
 * String-only record that carries its table name alongside the row values; both level fields and
 * both dates are unparsed text, so callers do any conversion.
 */
namespace Model.DataSource
{
    public class Workplan
    {
        public string TableName { get; set; }
        public string BianHao { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }
        public string Content { get; set; }
        public string ZhongYaoJiBie { get; set; }
        public string JinJiJiBie { get; set; }
        public string StartDate { get; set; }
        public string StopDate { get; set; }
    }
}
