/*
 * Reads one stock's daily price CSV into a list of row objects, in two methods that follow the
 * same steps and differ only in the row type they build. Each method turns the code into a file
 * name and checks a four-field header row for forward-adjusted daily data. It then checks a row of
 * seven column names and keeps data rows dated within the last three years and on or before the
 * requested date. Any validation failure shows a message box and returns null, and so does any
 * exception. On success the kept-row count is appended to the same file, so the file grows on
 * every successful call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Data;
using Microsoft.VisualBasic.FileIO;//导入csv文件时需要用到的,
using Model.DatabaseObjects;
using WcfClient;
using Infrastructure;
using System.Windows;

namespace Model.Helpers
{
    /// <summary>
    /// Has only static methods and no fields; each call opens, reads and appends to its file on its
    /// own.
    /// </summary>
    public class Csv
    {

        /// <summary>
        /// 读取清洗过的t1.csv数据
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="fileName"></param>
        /// <param name="riQi"></param>
        /// <returns></returns>
        public static List<DatabaseObject_StockSmaDay> StockSmaDayFormCsv(string filePath, string fileName, DateTime riQi)
        {

            // Rows are added here in file order and returned only if they pass the requested-date
            // check after parsing.
            List<DatabaseObject_StockSmaDay> result = new List<DatabaseObject_StockSmaDay>();
            try
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(filePath);
                if (!directoryInfo.Exists)
                {
                    MessageBox.Show("目录不存在" + filePath, "提示信息");
                    return null;
                }

                // The prefix comes from the first character: 0 or 3 gives SZ, 6 gives SH, and
                // anything else gets no prefix. An empty fileName makes Substring throw, which
                // lands in the catch and returns null.
                if (fileName.Substring(0, 1) == "0" || fileName.Substring(0, 1) == "3")
                {
                    fileName = "SZ" + fileName;
                }
                else
                if (fileName.Substring(0, 1) == "6")
                {
                    fileName = "SH" + fileName;
                }

                // Only eight-character names pass. 600519 becomes SH600519.CSV, and an already
                // prefixed SH600519 passes unchanged before the extension. 800001 stays six long
                // and is rejected.
                if (fileName.Length == 8)
                {
                    fileName += ".CSV";
                }
                else
                {
                    MessageBox.Show("代码不存在" + fileName, "提示信息");
                    return null;
                }


                // The path is joined by plain concatenation, so filePath must end with a directory
                // separator.
                FileInfo fileInfo = new FileInfo(filePath + fileName);
                if (!fileInfo.Exists)
                {
                    MessageBox.Show("文件不存在" + fileName, "提示信息");
                    return null;
                }

                // Both space and comma split fields, so a stock name containing a space arrives as
                // several fields.
                using (TextFieldParser parser = new TextFieldParser(fileInfo.FullName, System.Text.Encoding.Default))
                {
                    parser.TextFieldType = FieldType.Delimited;
                    parser.SetDelimiters(" ", ",");
                    parser.HasFieldsEnclosedInQuotes = true;
                    var read = parser.ReadFields().ToList();
                    // List.Remove drops only the first field that equals a single space.
                    read.Remove(" ");//把区间空格去除

                    // This rejoins a name split by the space delimiter. With 5 fields, fields 1
                    // and 2 merge; with 6 fields, fields 1 to 3 merge. For example [600519, AB,
                    // CD, 日线, 前复权] becomes [600519, ABCD, 日线, 前复权], so the space is lost. Seven or
                    // more fields stay as they are and fail the next check.
                    if (read.Count > 4)
                    {
                        if (read.Count == 5)
                        {
                            read = new List<string>() {read[0], read[1] + read[2]
                                , read[3], read[4]
                            };
                        }
                        if (read.Count == 6)
                        {
                            read = new List<string>() {read[0], read[1] + read[2]
                                + read[3], read[4], read[5]
                            };
                        }
                    }

                    if (read.Count != 4)
                    {
                        MessageBox.Show(fileInfo.FullName + "：第1行不为4个字段", "提示信息");
                        return null;
                    }

                    // The code field must parse as an integer from 1 to 700000 inclusive. Leading
                    // zeros still parse, so 000001 passes as 1.
                    if (int.TryParse(read.FirstOrDefault(), out int x1) == false || x1 < 1 || x1 > 700000)
                    {
                        MessageBox.Show(fileInfo.FullName + "：第1行第1个字段不是一个有效的代码", "提示信息");
                        return null;//代码
                    }

                    string stockCode = read[0].Trim();//代码
                    string stockName = read[1].Trim();//名称
                    string stockTimeLine = read[2].Trim();//时间线类型
                    string stockForwardBackward = read[3].Trim();//复权

                    // Only forward-adjusted (前复权) daily (日线) exports are accepted, and both fields
                    // must match exactly after trimming.
                    if (stockForwardBackward != "前复权" || stockTimeLine != "日线")
                    {
                        MessageBox.Show(fileInfo.FullName + "：复权或线类型错", "提示信息");
                        return null;
                    }



                    //第一行完成

                    read = parser.ReadFields().ToList().Where(w => !w.IsNullOrWhiteSpace()).ToList();
                    // Blank fields are filtered out first, so stray separators do not change the
                    // count. The seven names are counted but their text is not checked.
                    if (read.Count != 7)
                    {
                        MessageBox.Show("第2行应为7个列名组成", "提示信息");
                        return null;
                    }



                    // Each remaining line is read once. Lines that are neither the trailer nor
                    // start with a parsable date are skipped.
                    while (!parser.EndOfData)//第二行完成，游标从第3行开始
                    {
                        read = parser.ReadFields().ToList();//这个是逐行读取的
                        read.Remove(" ");//把区间空格去除

                        // A first field containing 数据来源 ends the read, and no line after it is
                        // looked at.
                        if (read.FirstOrDefault().Contains("数据来源")) //这是通达信数据的结束行，有可能会有多行说明
                        {
                            break;//退出整个read行
                        }

                        if (DateTime.TryParse(read.FirstOrDefault(), out DateTime RiQi) == true) //第3行开始了
                        {
                            // A row is kept only if its date is strictly later than three years
                            // before UnixTimeConverter.CurrentTimeStamp and it has exactly seven
                            // fields. A row still holding a second lone-space field therefore has
                            // eight fields and is dropped.
                            if (DateTime.Compare(RiQi, UnixTimeConverter.CurrentTimeStamp.AddYears(-3)) > 0 && read.Count == 7) //距当前日期3年以上，不入库
                            {
                                DatabaseObject_StockSmaDay dayTable = new DatabaseObject_StockSmaDay();
                                dayTable.RiQi = RiQi;
                                // A price that fails to parse is stored as 0 instead of rejecting
                                // the row.
                                dayTable.StockOpen = decimal.TryParse(read[1].Trim(), out decimal x3) ? x3 : 0;
                                dayTable.StockHigh = decimal.TryParse(read[2].Trim(), out decimal x4) ? x4 : 0;
                                dayTable.StockLow = decimal.TryParse(read[3].Trim(), out decimal x5) ? x5 : 0;
                                dayTable.StockClose = decimal.TryParse(read[4].Trim(), out decimal x6) ? x6 : 0;
                                // The previous close is not read from the file and is always 0.
                                dayTable.StockBeforeClose = 0;
                                // Volume is parsed as int, so a value above int.MaxValue also
                                // becomes 0.
                                dayTable.StockVolume = int.TryParse(read[5].Trim(), out int x2) ? x2 : 0;
                                dayTable.StockAmount = decimal.TryParse(read[6].Trim(), out decimal x7) ? x7 : 0;

                                // Rows after the requested date are dropped. With riQi on a
                                // Friday, the following Monday's row is not kept.
                                if (DateTime.Compare(dayTable.RiQi.Date, riQi.Date) <= 0)
                                {
                                    result.Add(dayTable);
                                }
                            }
                        }

                    }
                }

                // An empty result skips this check and goes on to be returned as an empty list. A
                // non-empty result must contain riQi itself: if the latest kept row is the day
                // before riQi, the method returns null and writes nothing.
                if (result.Count > 0)
                {//日期都不符合，就不导入了
                    if (result.Select(s => s.RiQi.Date).ToList().Contains(riQi.Date) == false)
                    {
                        return null;//csv文件中不包含查询日期
                    }
                }


                // The count is appended to the end of the same CSV on every successful call. It
                // starts on a new line, so repeated calls add one line each. A later read
                // stops at the trailer row before reaching it only if such a row exists.
                using (StreamWriter streamWriter = new StreamWriter(fileInfo.FullName, true))
                {
                    {//写入csv文件行数，方便读取
                        // When no rows were kept, this line writes 0.
                        streamWriter.Write(Environment.NewLine + result.Count.ToString());
                    }
                }
                // Null means failure; a list, even an empty one, means the count line was already
                // appended.
                return result;
            }
            catch (Exception e1)
            {
                // Exceptions from the file system, parser or Substring are passed to
                // ExErrorOut.HandleException as message text only, and no message box is shown
                // here.
                ExErrorOut.HandleException(e1.Message);
                return null;
            }


        }

        /// <summary>
        /// 读取清洗过的t23.csv数据
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="fileName"></param>
        /// <param name="riQi"></param>
        /// <returns></returns>
        public static List<DatabaseObject_StockCjdxDay> StockCjdxDayFormCsv(string filePath, string fileName, DateTime riQi)
        {

            // Follows the same steps as StockSmaDayFormCsv but fills DatabaseObject_StockCjdxDay
            // rows.
            List<DatabaseObject_StockCjdxDay> result = new List<DatabaseObject_StockCjdxDay>();
            try
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(filePath);
                if (!directoryInfo.Exists)
                {
                    MessageBox.Show("目录不存在" + filePath, "提示信息");
                    return null;
                }

                // Codes starting 0 or 3 get SZ and codes starting 6 get SH; an empty fileName
                // throws into the catch.
                if (fileName.Substring(0, 1) == "0" || fileName.Substring(0, 1) == "3")
                {
                    fileName = "SZ" + fileName;
                }
                else
                if (fileName.Substring(0, 1) == "6")
                {
                    fileName = "SH" + fileName;
                }

                // 000001 becomes SZ000001.CSV, while a seven-digit code reaches nine characters
                // and is rejected.
                if (fileName.Length == 8)
                {
                    fileName += ".CSV";
                }
                else
                {
                    MessageBox.Show("代码不存在" + fileName, "提示信息");
                    return null;
                }


                // filePath needs a trailing separator, because the two strings are joined
                // directly.
                FileInfo fileInfo = new FileInfo(filePath + fileName);
                if (!fileInfo.Exists)
                {
                    MessageBox.Show("文件不存在" + fileName, "提示信息");
                    return null;
                }

                using (TextFieldParser parser = new TextFieldParser(fileInfo.FullName, System.Text.Encoding.Default))
                {
                    parser.TextFieldType = FieldType.Delimited;
                    parser.SetDelimiters(" ", ",");
                    parser.HasFieldsEnclosedInQuotes = true;
                    var read = parser.ReadFields().ToList();
                    read.Remove(" ");//把区间空格去除

                    // A space inside the name splits it. Five fields merge positions 1 and 2, and
                    // six fields merge positions 1 to 3.
                    if (read.Count > 4)
                    {
                        if (read.Count == 5)
                        {
                            read = new List<string>() {read[0], read[1] + read[2]
                                , read[3], read[4]
                            };
                        }
                        if (read.Count == 6)
                        {
                            read = new List<string>() {read[0], read[1] + read[2]
                                + read[3], read[4], read[5]
                            };
                        }
                    }

                    if (read.Count != 4)
                    {
                        MessageBox.Show(fileInfo.FullName + "：第1行不为4个字段", "提示信息");
                        return null;
                    }

                    // Codes outside 1 to 700000, or fields that are not integers, stop the read
                    // here.
                    if (int.TryParse(read.FirstOrDefault(), out int x1) == false || x1 < 1 || x1 > 700000)
                    {
                        MessageBox.Show(fileInfo.FullName + "：第1行第1个字段不是一个有效的代码", "提示信息");
                        return null;//代码
                    }

                    string stockCode = read[0].Trim();//代码
                    string stockName = read[1].Trim();//名称
                    string stockTimeLine = read[2].Trim();//时间线类型
                    string stockForwardBackward = read[3].Trim();//复权

                    if (stockForwardBackward != "前复权" || stockTimeLine != "日线")
                    {
                        MessageBox.Show(fileInfo.FullName + "：复权或线类型错", "提示信息");
                        return null;
                    }



                    //第一行完成

                    read = parser.ReadFields().ToList().Where(w => !w.IsNullOrWhiteSpace()).ToList();
                    // Empty column names are removed before the count, and seven must remain.
                    if (read.Count != 7)
                    {
                        MessageBox.Show("第2行应为7个列名组成", "提示信息");
                        return null;
                    }



                    while (!parser.EndOfData)//第二行完成，游标从第3行开始
                    {
                        read = parser.ReadFields().ToList();//这个是逐行读取的
                        read.Remove(" ");//把区间空格去除

                        // The trailer test runs before the date test, so a trailer line is never
                        // parsed as data.
                        if (read.FirstOrDefault().Contains("数据来源")) //这是通达信数据的结束行，有可能会有多行说明
                        {
                            break;//退出整个read行
                        }

                        if (DateTime.TryParse(read.FirstOrDefault(), out DateTime RiQi) == true) //第3行开始了
                        {
                            // Rows from three or more years ago, and rows without exactly seven
                            // fields, are skipped without a message.
                            if (DateTime.Compare(RiQi, UnixTimeConverter.CurrentTimeStamp.AddYears(-3)) > 0 && read.Count == 7) //距当前日期3年以上，不入库
                            {
                                DatabaseObject_StockCjdxDay dayTable = new DatabaseObject_StockCjdxDay();
                                dayTable.RiQi = RiQi;
                                // Unparsable open, high, low, close or amount fields become 0
                                // while the row is still kept.
                                dayTable.StockOpen = decimal.TryParse(read[1].Trim(), out decimal x3) ? x3 : 0;
                                dayTable.StockHigh = decimal.TryParse(read[2].Trim(), out decimal x4) ? x4 : 0;
                                dayTable.StockLow = decimal.TryParse(read[3].Trim(), out decimal x5) ? x5 : 0;
                                dayTable.StockClose = decimal.TryParse(read[4].Trim(), out decimal x6) ? x6 : 0;
                                dayTable.StockBeforeClose = 0;
                                dayTable.StockVolume = int.TryParse(read[5].Trim(), out int x2) ? x2 : 0;
                                dayTable.StockAmount = decimal.TryParse(read[6].Trim(), out decimal x7) ? x7 : 0;

                                // Only rows dated on or before riQi are collected.
                                if (DateTime.Compare(dayTable.RiQi.Date, riQi.Date) <= 0)
                                {
                                    result.Add(dayTable);
                                }
                            }
                        }

                    }
                }

                // If rows exist but none falls on riQi, the method returns null before the file is
                // touched.
                if (result.Count > 0)
                {//日期都不符合，就不导入了
                    if (result.Select(s => s.RiQi.Date).ToList().Contains(riQi.Date) == false)
                    {
                        return null;//csv文件中不包含查询日期
                    }
                }
                // Appends the kept-row count to the source file on a new line, on every
                // successful call.
                using (StreamWriter streamWriter = new StreamWriter(fileInfo.FullName, true))
                {
                    {//写入csv文件行数，方便读取
                        // Each successful call adds one more count line to the end of the file.
                        streamWriter.Write(Environment.NewLine + result.Count.ToString());
                    }
                }
                return result;
            }
            catch (Exception e1)
            {
                // Any exception ends the read, is passed on as its message, and returns null.
                ExErrorOut.HandleException(e1.Message);
                return null;
            }


        }

    }
}
