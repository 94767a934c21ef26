/*
 * Plain record of string properties; even Submitdate is held as text, so no date parsing happens
 * here.
 */
namespace Model.DataSource
{
    public class TongZhi
    {
        public string BianHao { get; set; }
        public string Title { get; set; }
        public string Content { get; set; }
        public string BuMen { get; set; }
        public string Submitdate { get;  set; }
    }
}
