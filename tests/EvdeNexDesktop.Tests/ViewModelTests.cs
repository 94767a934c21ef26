/*
 * Checks that DataFormatHelper.GetDataTable, called with the flags that printing uses, drops blank
 * and whitespace-only lines and prefixes each kept line with two full-width spaces.
 */
using System.Linq;
using ViewModel.ReportRegion;
using Xunit;

namespace EvdeNexDesktop.Tests
{
    /// <summary>
    /// 打印通知时把正文拆成各行（AsTongZhiViewModel.SetDataSource 的调用方式）
    /// </summary>
    public class DataFormatHelperTests
    {
        [Fact]
        public void GetDataTable_AsPrintCallsIt_DropsBlankLinesAndIndentsEachLine()
        {
            string content = "第一行\n\n   \n  第二行 text\n第三行";

            var items = DataFormatHelper.GetDataTable(" ", content, false, true, true, true, true, true);

            // Leading spaces of a line are trimmed while inner spaces stay, and each item after
            // the first starts with a newline.
            Assert.Equal(new[] { "　　第一行", "\n　　第二行 text", "\n　　第三行" }, items.Select(i => i.Content));
        }
    }
}
