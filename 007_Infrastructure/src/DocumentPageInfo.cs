namespace Infrastructure
{
    /// <summary>
    /// 翻页视图的纸张信息
    /// </summary>
    public class DocumentPageInfo
    {
        /// <summary>
        /// 纸张信息
        /// </summary>
        /// <param name="zoomPercent">纸张缩放比例（百分比）</param>
        public DocumentPageInfo(int zoomPercent)
        {
            this.ZoomPercent = zoomPercent;
        }

        /// <summary>
        /// 纸张缩放比例（百分比）
        /// </summary>
        public int ZoomPercent { get; private set; }
    }
}
