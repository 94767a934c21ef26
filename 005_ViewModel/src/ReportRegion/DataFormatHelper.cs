/*
 * Breaks titled text into print lines of roughly fixed byte width, and separately computes a row
 * value from page counts. GetDataTable prepends the title and splits the text on '\n', then trims
 * and indents each line. For table text it emits one TaskPublicItem per line. Otherwise it cuts
 * each line into chunks of about 55 bytes, padded with spaces to 56. IsAddSymbolLen lets closing
 * punctuation stay on the chunk it ends. SetBottomParameter works only on the numbers it is given.
 */
using Infrastructure;
using Model.DataSource;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace ViewModel.ReportRegion
{
    public class DataFormatHelper
    {

        /// <summary>
        /// The title is glued to the start of the content. Only the first chunk of the first kept
        /// line takes the title as its item title, and the title text is removed from that chunk.
        /// </summary>
        public static List<TaskPublicItem> GetDataTable(string title, string content, bool isUnderline = false, bool firstLineIndent = true, bool lineIndent = true, bool addWhiteSpaceLength = true, bool removeWhiteLine = true, bool isTable = false)
        {
            content = title + content;
            List<TaskPublicItem> tempList = new List<TaskPublicItem>();
            var authorizedUserWorkList = new List<string>(content.Split('\n'));
            int count = 0;
            foreach (var user in authorizedUserWorkList)
            {
                // Whitespace-only lines are dropped only when removeWhiteLine is true. count
                // counts kept lines, so "first line" below means the first kept one. Because the
                // split is on '\n' alone, a '\r' from CRLF text stays at the end of the line and
                // is measured.
                if (!(StringHelper.IsNullOrWhiteSpace(user) && removeWhiteLine))
                {

                    string userStr = user;
                    if (title.Contains("　　"))
                    {
                        userStr = user;
                    }
                    else
                    {
                        // TrimStart with an empty array strips leading whitespace. The first line
                        // keeps its leading spaces only when the title contains the double space;
                        // later lines are always trimmed.
                        userStr = user.TrimStart(new char[] { });
                    }
                    if (count > 0)
                    {
                        userStr = user.TrimStart(new char[] { });
                    }

                    // firstLineIndent alone indents only the first kept line, lineIndent alone
                    // indents every later line, both together indent all lines, and neither
                    // indents none.
                    if (firstLineIndent && !lineIndent)
                    {

                        if (count == 0)
                        {
                            userStr = DbcHelper.ToSBC("  ") + userStr;
                        }

                    }
                    else if (!firstLineIndent & lineIndent)
                    {

                        if (count != 0)
                        {
                            userStr = DbcHelper.ToSBC("  ") + userStr;
                        }

                    }
                    else if (firstLineIndent & lineIndent)
                    {
                        userStr = DbcHelper.ToSBC("  ") + userStr;
                    }

                    string userStrLine = userStr;
                    // Table text is not wrapped. Every line after the first starts with '\n' so
                    // that the lines stay separate when joined.
                    if (isTable)
                    {
                        if (count > 0)
                        {
                            tempList.Add(new TaskPublicItem("", "\n" + userStrLine, false));
                        }
                        else
                        {
                            tempList.Add(new TaskPublicItem("", userStrLine, false));

                        }
                        count++;

                    }
                    else
                    {
                        int i;
                        for (int j = 0; j < userStrLine.Length; j += i)
                        {
                            i = 0;
                            int StrLen = 0;
                            // i counts characters and StrLen counts their bytes under
                            // Encoding.Default. Example with single-byte text: after 55 letters
                            // StrLen is 55. A following comma is still taken (56), and so is a
                            // second one (57). The next character then breaks the loop.
                            for (int k = 0; k < userStrLine.Substring(j).Length; k++)
                            {
                                string symbol = userStrLine.Substring(j)[k].ToString();
                                if (StrLen >= 55 && !IsAddSymbolLen(symbol, StrLen)) break;
                                StrLen += Encoding.Default.GetByteCount(symbol);
                                i++;
                            }
                            // Padding tops a chunk up to 56 bytes. For example, a last chunk of 20
                            // bytes gets 36 spaces, and chunks of 56 or 57 bytes get none.
                            int addWhiteSpaceLengthInt = 56 - StrLen;
                            string WhiteSpaceLength = "";
                            if (addWhiteSpaceLengthInt > 0 & addWhiteSpaceLength)
                            {
                                for (int k = 0; k < addWhiteSpaceLengthInt; k++)
                                {
                                    WhiteSpaceLength += " ";
                                }

                            }
                            if (userStrLine.Substring(j).Length < i)
                            {
                                if (j == 0 && count == 0)
                                {
                                    tempList.Add(new TaskPublicItem(title, userStrLine.Substring(j).Replace(title, "") + WhiteSpaceLength, isUnderline));
                                }
                                else
                                {
                                    tempList.Add(new TaskPublicItem("", userStrLine.Substring(j) + WhiteSpaceLength, isUnderline));
                                }

                            }
                            else
                            {
                                if (j == 0 && count == 0)
                                {
                                    tempList.Add(new TaskPublicItem(title, userStrLine.Substring(j, i).Replace(title, "") + WhiteSpaceLength, isUnderline));
                                }
                                else
                                {
                                    tempList.Add(new TaskPublicItem("", userStrLine.Substring(j, i)+ WhiteSpaceLength, isUnderline));

                                }



                            }

                        }
                        // An empty line produces no chunk, yet it still advances count.
                        count++;
                    }

                }
            }

            return tempList;
        }
        /// <summary>
        /// 该方法是为能保证部分内容，放入页尾部分显示
        /// </summary>
        public static int SetBottomParameter(int totalRow, int remainder)
        {
            // The block size starts at 22 rows. A totalRow from 0 up to 22 returns 9 at once.
            int stiffenValue = 9;//中间行数
            int row = (4 * 4) + (2 * 3);
            if (totalRow == 0)
            {
                return stiffenValue;
            }
            if (totalRow <= 22)
            {
                return stiffenValue;
            }
            // Each check fires when the remainder of totalRow over the current block is above zero
            // and at most remainder. It then lowers the result by remainder and grows the block by
            // the same amount. Example: totalRow 45 with remainder 2 gives 45 % 22 = 1, so the
            // result becomes 7 and the block 24. Since 45 % 24 = 21, the later checks fail and 7
            // is returned. A remainder of 0 or less never matches.
            if (totalRow % (22) <= remainder && totalRow % (22) > 0)
            {
                stiffenValue = stiffenValue - remainder;
                row += remainder;
            }
            if (totalRow % (row) <= remainder && totalRow % (row) > 0)
            {
                stiffenValue = stiffenValue - remainder;

                row += remainder;
            }
            if (totalRow % (row) <= remainder && totalRow % (row) > 0)
            {
                stiffenValue = stiffenValue - remainder;
                row += remainder;
            }
            if (totalRow % (row) <= remainder && totalRow % (row) > 0)
            {
                // If a small remainder is still left after three adjustments, the result is reset
                // to 10 and the earlier subtractions are discarded.
                stiffenValue = 10;
            }
            return stiffenValue;
        }
        /// <summary>
        /// Returns true only when the character is one of the listed marks and the byte count is
        /// exactly 55 or 56. At most two marks can therefore pass the cut point.
        /// </summary>
        public static bool IsAddSymbolLen(string symbol,int strLen)
        {
            Regex regex = new Regex("[，,。.；;？?！!：:'”’】）)%]");
            if (regex.IsMatch(symbol))
            {
                if (strLen == 56 || strLen == 55)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
