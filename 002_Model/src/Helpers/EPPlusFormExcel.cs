/*
 * Imports Excel workbooks through EPPlus in two styles. The instance methods read the worksheet
 * named after a task table template and check its header row against the template's fields. They
 * save one ledger record per data row, blank each saved row, mark it in the next free column and
 * write the workbook back over the source file. The static methods read a fixed workbook name:
 * they turn the day's stock sheet into filtered entity pairs tagged with risk sheet names, or save
 * index rows whose dates are not yet in a given list. Problems are mostly reported through message
 * boxes, with false, null or an early return as the signal, and the static riskWarningsCodes map
 * is shared state refilled by the two stock imports.
 */
using Infrastructure;
using Model.DatabaseObjects;
using OfficeOpenXml;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using WcfClient;

namespace Model.Helpers
{
    /// <summary>
    /// Wraps one workbook file. The instance methods read it and, when they finish or stop on an
    /// empty first-column cell, overwrite it with the edited package, so the file passed to the
    /// constructor must be writable.
    /// </summary>
    public class EPPlusFormExcel
    {
        /// <summary>
        /// Both the source and the destination of the two ledger imports; set once by the
        /// constructor and never reassigned afterwards.
        /// </summary>
        FileInfo fileInfo;
        /// <summary>
        /// Only stores the file; nothing is opened or read until one of the import methods runs.
        /// </summary>
        public EPPlusFormExcel(FileInfo fileInfo)
        {
            this.fileInfo = fileInfo;
        }

        /// <summary>
        /// Imports the sheet whose name equals template.Name into DatabaseObject_ShiWuTaiZhang
        /// records, treating row 1 as the header and every later row as one record. Returns true
        /// once the whole sheet was walked and the file rewritten, even if some rows failed to
        /// save; those rows keep their data and get no marker. Returns false after a message for a
        /// null template, a missing sheet, a header problem, an empty first-column cell or any
        /// exception.
        /// </summary>
        public bool ExcelToShiWuTaiZhang(DatabaseObject_TaskTableTemplate template)
        {
            // Any exception from EPPlus, the record save or the file I/O lands in the catch at the
            // end, which shows the message and returns false; records already saved by then stay
            // saved.
            try
            {
                if (template == null)
                {
                    MessageBox.Show("请选择台账", "错误信息");
                    return false;
                }
                // The constructor loads the workbook into memory; every edit below changes only
                // this copy until GetAsByteArray is written back to the same path.
                using (ExcelPackage package = new ExcelPackage(fileInfo))
                {
                    var workbook = package.Workbook;
                    // Sheet names are compared by exact, case-sensitive string equality, so the
                    // template name must match the sheet tab character for character.
                    if (!workbook.Worksheets.Select(s => s.Name).ToList().Contains(template.Name))
                    {
                        MessageBox.Show("Sheet表不存在：" + template.Name, "错误信息");
                        return false;
                    }
                    // The check above guarantees a match, so FirstOrDefault returns a sheet here.
                    // An empty sheet has a null Dimension, and the next line then throws into the
                    // outer catch.
                    var sheet = workbook.Worksheets.Where(w => w.Name == template.Name).FirstOrDefault();
                    if (sheet.Dimension.Start.Row != 1 && sheet.Dimension.Start.Column != 1)
                    {
                        MessageBox.Show("起始行（列）应为第一行（列）：" + sheet.Name, "错误信息");
                        return false;
                    }

                    // The last used column must equal the number of template fields. Once a run
                    // has marked any row, the marker sits one column past the fields, e.g. five
                    // fields put the marker in column 6, so End.Column becomes 6 and the same file
                    // is refused here on a later run.
                    if (sheet.Dimension.End.Column != template.ZiDuans.Count)
                    {
                        MessageBox.Show("表列数(" + sheet.Dimension.End.Column.ToString() + ")与模板列数(" + template.ZiDuans.Count.ToString() + ")不相等", "错误信息");
                        return false;
                    }

                    // Holds the header names in column order; its Count later decides the column
                    // that receives the success marker.
                    List<string> columnNames = new List<string>();
                    for (int c = sheet.Dimension.Start.Column; c <= sheet.Dimension.End.Column; c++)
                    {
                        string columnName = "";
                        // If reading Text throws, the header cell's number format is switched to
                        // yyyy-mm-dd and Text is read again; a second failure goes to the outer
                        // catch. The changed format stays in the package and is written to the
                        // file with the rest.
                        try
                        {
                            columnName = sheet.Cells[1, c].Text.Trim();
                        }
                        catch
                        {
                            sheet.Cells[1, c].Style.Numberformat.Format = "yyyy-mm-dd";
                            columnName = sheet.Cells[1, c].Text.Trim();
                        }
                        // A blank header stops the import; the message names row 1 and the column
                        // index, e.g. column 3 for the third header.
                        if (columnName.IsNullOrWhiteSpace())
                        {
                            MessageBox.Show("列名不能为空：" + 1.ToString() + "行" + c.ToString() + "列", "提示信息");
                            return false;
                        }
                        // Every header must be one of the template's field names. Together with
                        // the count check this still lets a header repeat a name; both columns
                        // then pass, and in the row loop the rightmost column's value wins in
                        // Profile.
                        if (!template.ZiDuans.Select(s => s.Name).ToList().Contains(columnName))
                        {
                            MessageBox.Show("列名不存在：" + columnName, "提示信息");
                            return false;
                        }
                        columnNames.Add(columnName);
                    }
                    // Templates whose IsValidation equals "是" must have both the "有效期" and
                    // "提前提醒天数" columns, because the row loop rewrites those two values into
                    // normalized text.
                    if (template.IsValidation == "是")
                    {
                        if (!columnNames.Contains("有效期") || !columnNames.Contains("提前提醒天数"))
                        {
                            MessageBox.Show("效验有效期有误，不存在列：'有效期'和'提前提醒天数'", "错误信息");
                            return false;
                        }
                    }
                    //读取数据
                    for (int r = 2; r <= sheet.Dimension.End.Row; r++)
                    {
                        // Each data row starts a fresh record carrying the template id and name,
                        // the user, agency and division ids from _InitLoginDatabaseObjects.Duser,
                        // and the time from UnixTimeConverter.CurrentTimeStamp; cell values then
                        // go into Profile keyed by header name.
                        var temp = new DatabaseObject_ShiWuTaiZhang();
                        temp.Template_id = template.GetId;
                        temp.TableName = template.Name;
                        temp.Duser_id = _InitLoginDatabaseObjects.Duser.GetId;
                        temp.Agency_id = _InitLoginDatabaseObjects.Duser.Agency_id;
                        temp.Division_id = _InitLoginDatabaseObjects.Duser.Division_id;
                        temp.Ts_update = UnixTimeConverter.CurrentTimeStamp;
                        // Each column's header is read again, with the same Text fallback as the
                        // header pass, so the cell value can be stored under that name.
                        for (int c = sheet.Dimension.Start.Column; c <= sheet.Dimension.End.Column; c++)
                        {
                            string columnName = "";
                            try
                            {
                                columnName = sheet.Cells[1, c].Text.Trim();
                            }
                            catch
                            {
                                sheet.Cells[1, c].Style.Numberformat.Format = "yyyy-mm-dd";
                                columnName = sheet.Cells[1, c].Text.Trim();
                            }
                            if (template.ZiDuans.Select(s => s.Name).ToList().Contains(columnName))
                            {
                                string text = "";
                                // Values come from the cell's formatted Text, so numbers and dates
                                // arrive as displayed. The fallback reformats this data cell as
                                // yyyy-mm-dd, and that format is saved into the file on
                                // write-back.
                                try
                                {
                                    text = sheet.Cells[r, c].Text.Trim();
                                }
                                catch
                                {
                                    sheet.Cells[r, c].Style.Numberformat.Format = "yyyy-mm-dd";
                                    text = sheet.Cells[r, c].Text.Trim();
                                }

                                // Column index 1 must be filled on every data row. A blank one
                                // shows the message, writes the package back with the rows already
                                // saved in this run blanked and marked, and returns false; the
                                // current row's record is not saved.
                                if (c == 1 && text.IsNullOrWhiteSpace())
                                {
                                    MessageBox.Show("导入中止：第一列所有的单元格不能为空", "错误信息");
                                    var bin = package.GetAsByteArray();
                                    File.WriteAllBytes(fileInfo.FullName, bin);
                                    return false;
                                }

                                // For a template whose IsValidation is "是", the "有效期" value is
                                // rewritten in yyyy-MM-dd form when DateTime.TryParse accepts it
                                // under the current culture; anything else, an empty cell
                                // included, becomes DateHelper.MinValue in the same form.
                                if (template.IsValidation == "是")
                                {
                                    if (columnName == "有效期")
                                    {
                                        DateTime time;
                                        if (DateTime.TryParse(text, out time))
                                            text = time.ToString("yyyy-MM-dd");
                                        else
                                            text = DateHelper.MinValue.ToString("yyyy-MM-dd");
                                    }
                                    // "提前提醒天数" keeps only whole numbers: "15" stays "15" and "+15"
                                    // becomes "15", while "1.5", "abc" or an empty cell become "0"
                                    // because Int32.TryParse rejects them.
                                    if (columnName == "提前提醒天数")
                                    {
                                        int _int;
                                        if (Int32.TryParse(text, out _int))
                                            text = _int.ToString();
                                        else
                                            text = "0";
                                    }
                                }
                                // Every value, normalized or not, is stored as a string under the
                                // header name.
                                temp.Profile[columnName] = text;
                            }
                        }
                        temp.TmpId = 0;
                        // Only a row whose Save(true) returns true is cleared: each column of the
                        // used range is set to an empty string and "导入成功" is written into column
                        // columnNames.Count + 1, e.g. column 6 for five fields. A row that fails
                        // to save keeps its values and gets no marker.
                        if (temp.Save(true))
                        {
                            //覆写列读取的数据
                            for (int c = sheet.Dimension.Start.Column; c <= sheet.Dimension.End.Column; c++)
                            {
                                sheet.SetValue(r, c, "");
                            }
                            //追加后的写
                            sheet.SetValue(r, columnNames.Count + 1, "导入成功");
                        }

                    }

                    // The edited package, with blanked rows, markers and any reformatted cells,
                    // replaces the source file; this happens inside the using block while the
                    // package is still open.
                    var bin2 = package.GetAsByteArray();
                    //写到源文件
                    File.WriteAllBytes(fileInfo.FullName, bin2);
                }
                // Reaching this point means every data row was visited; true does not mean every
                // row was saved.
                return true;
            }
            catch (Exception ex)
            {
                // Shows only the exception text. Records saved before the failure remain saved.
                MessageBox.Show("错误信息: " + ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Follows ExcelToShiWuTaiZhang step for step, with the same checks, return values,
        /// write-back and per-row marker, except that each data row becomes a
        /// DatabaseObject_GongZuoTaiZhang.
        /// </summary>
        public bool ExcelToGongZuoTaiZhang(DatabaseObject_TaskTableTemplate template)
        {
            // Exceptions from the workbook, the saves or the file write end in the catch at the
            // bottom with a message and false.
            try
            {
                if (template == null)
                {
                    MessageBox.Show("请选择台账", "错误信息");
                    return false;
                }
                // The workbook is edited in memory and only reaches disk through the explicit
                // writes further down.
                using (ExcelPackage package = new ExcelPackage(fileInfo))
                {
                    var workbook = package.Workbook;
                    // The sheet must be named exactly like the template, with case and spacing
                    // included.
                    if (!workbook.Worksheets.Select(s => s.Name).ToList().Contains(template.Name))
                    {
                        MessageBox.Show("Sheet表不存在：" + template.Name, "错误信息");
                        return false;
                    }
                    // A match exists at this point; a sheet with no content still has a null
                    // Dimension, which throws into the outer catch on the next line.
                    var sheet = workbook.Worksheets.Where(w => w.Name == template.Name).FirstOrDefault();
                    if (sheet.Dimension.Start.Row != 1 && sheet.Dimension.Start.Column != 1)
                    {
                        MessageBox.Show("起始行（列）应为第一行（列）：" + sheet.Name, "错误信息");
                        return false;
                    }

                    // The sheet's column count must equal the template's field count; a file
                    // already marked by an earlier run has one extra column and stops here.
                    if (sheet.Dimension.End.Column != template.ZiDuans.Count)
                    {
                        MessageBox.Show("表列数(" + sheet.Dimension.End.Column.ToString() + ")与模板列数(" + template.ZiDuans.Count.ToString() + ")不相等", "错误信息");
                        return false;
                    }

                    // Header names in column order; the marker column later sits right after the
                    // last of them.
                    List<string> columnNames = new List<string>();
                    for (int c = sheet.Dimension.Start.Column; c <= sheet.Dimension.End.Column; c++)
                    {
                        string columnName = "";
                        // When Text throws, the cell is given a yyyy-mm-dd number format and read
                        // once more; that format change is persisted with the file.
                        try
                        {
                            columnName = sheet.Cells[1, c].Text.Trim();
                        }
                        catch
                        {
                            sheet.Cells[1, c].Style.Numberformat.Format = "yyyy-mm-dd";
                            columnName = sheet.Cells[1, c].Text.Trim();
                        }
                        // Empty header cells are not allowed; the message shows the column number.
                        if (columnName.IsNullOrWhiteSpace())
                        {
                            MessageBox.Show("列名不能为空：" + 1.ToString() + "行" + c.ToString() + "列", "提示信息");
                            return false;
                        }
                        // Unknown header names stop the import. A repeated name is not caught
                        // here, and the later column then overwrites the earlier one in Profile.
                        if (!template.ZiDuans.Select(s => s.Name).ToList().Contains(columnName))
                        {
                            MessageBox.Show("列名不存在：" + columnName, "提示信息");
                            return false;
                        }
                        columnNames.Add(columnName);
                    }

                    // With IsValidation equal to "是", the columns "有效期" and "提前提醒天数" are required
                    // because both are normalized per row below.
                    if (template.IsValidation == "是")
                    {
                        if (!columnNames.Contains("有效期") || !columnNames.Contains("提前提醒天数"))
                        {
                            MessageBox.Show("效验有效期有误，不存在列：'有效期'和'提前提醒天数'", "错误信息");
                            return false;
                        }
                    }

                    //读取数据
                    for (int r = 2; r <= sheet.Dimension.End.Row; r++)
                    {
                        // New record per sheet row, stamped with the template, the logged-in ids
                        // from _InitLoginDatabaseObjects.Duser and the current time stamp before
                        // any cell is read.
                        var temp = new DatabaseObject_GongZuoTaiZhang();
                        temp.Template_id = template.GetId;
                        temp.TableName = template.Name;
                        temp.Duser_id = _InitLoginDatabaseObjects.Duser.GetId;
                        temp.Agency_id = _InitLoginDatabaseObjects.Duser.Agency_id;
                        temp.Division_id = _InitLoginDatabaseObjects.Duser.Division_id;
                        temp.Ts_update = UnixTimeConverter.CurrentTimeStamp;
                        // Walks the used columns again and looks up each header, using the same
                        // fallback as the header pass.
                        for (int c = sheet.Dimension.Start.Column; c <= sheet.Dimension.End.Column; c++)
                        {
                            string columnName = "";
                            try
                            {
                                columnName = sheet.Cells[1, c].Text.Trim();
                            }
                            catch
                            {
                                sheet.Cells[1, c].Style.Numberformat.Format = "yyyy-mm-dd";
                                columnName = sheet.Cells[1, c].Text.Trim();
                            }
                            if (template.ZiDuans.Select(s => s.Name).ToList().Contains(columnName))
                            {
                                string text = "";
                                try
                                {
                                    // Reads the formatted text of the data cell; on an exception
                                    // the cell is reformatted as yyyy-mm-dd, which also ends up in
                                    // the saved file.
                                    text = sheet.Cells[r, c].Text.Trim();
                                }
                                catch
                                {
                                    sheet.Cells[r, c].Style.Numberformat.Format = "yyyy-mm-dd";
                                    text = sheet.Cells[r, c].Text.Trim();
                                }

                                // A blank cell in column 1 aborts: the message is shown, the file
                                // is rewritten with the rows cleared so far and false is returned
                                // without saving this row.
                                if (c == 1 && text.IsNullOrWhiteSpace())
                                {
                                    MessageBox.Show("导入中止：第一列所有的单元格不能为空", "错误信息");
                                    var bin = package.GetAsByteArray();
                                    File.WriteAllBytes(fileInfo.FullName, bin);
                                    return false;
                                }
                                if (template.IsValidation == "是")
                                {
                                    // A parseable "有效期" value is stored as yyyy-MM-dd; an
                                    // unparseable or empty one becomes DateHelper.MinValue in that
                                    // form.
                                    if (columnName == "有效期")
                                    {
                                        DateTime time;
                                        if (DateTime.TryParse(text, out time))
                                            text = time.ToString("yyyy-MM-dd");
                                        else
                                            text = DateHelper.MinValue.ToString("yyyy-MM-dd");
                                    }
                                    // "提前提醒天数" is reduced to an integer string, with "0" for
                                    // anything Int32.TryParse refuses, such as "2.5" or an empty
                                    // cell.
                                    if (columnName == "提前提醒天数")
                                    {
                                        int _int;
                                        if (Int32.TryParse(text, out _int))
                                            text = _int.ToString();
                                        else
                                            text = "0";
                                    }
                                }
                                temp.Profile[columnName] = text;
                            }
                        }
                        temp.TmpId = 0;
                        // A successful save blanks the row across the used range and writes "导入成功"
                        // one column past the header names; a failed save leaves the row untouched
                        // for inspection.
                        if (temp.Save(true))
                        {
                            //覆写列读取的数据
                            for (int c = sheet.Dimension.Start.Column; c <= sheet.Dimension.End.Column; c++)
                            {
                                sheet.SetValue(r, c, "");
                            }
                            //追加后的写
                            sheet.SetValue(r, columnNames.Count + 1, "导入成功");
                        }

                    }

                    // The whole edited workbook overwrites the source file, including markers and
                    // any number formats changed by the fallbacks.
                    var bin2 = package.GetAsByteArray();
                    //写到源文件
                    File.WriteAllBytes(fileInfo.FullName, bin2);
                }
                // True means the loop reached the last row, not that every row was saved.
                return true;
            }
            catch (Exception ex)
            {
                // The exception message is shown and false returned; rows saved earlier stay
                // saved.
                MessageBox.Show("错误信息: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Shared by all callers: maps each kept stock code found on a risk sheet to warning text.
        /// Both stock imports replace it with a new, empty dictionary when they start, so it
        /// reflects only the latest call.
        /// </summary>
        public static Dictionary<string, string> riskWarningsCodes = new Dictionary<string, string>();
        /// <summary>
        /// Builds one DatabaseObject_StockCjdx and one DatabaseObject_StockCjdxDay for each row of
        /// the day's sheet that passes every filter, from "沪深A股.xlsx" inside filePath. The result
        /// pairs each entity with its day values and is empty when no row passes. Null comes back
        /// after a message for a missing folder, file or sheet, an empty sheet, a bad header or an
        /// exception. Entities listed on the risk sheets leave with RiskWarning filled.
        /// </summary>
        public static Dictionary<DatabaseObject_StockCjdx, DatabaseObject_StockCjdxDay> StockCjdxDetailsFormExcel(string filePath, DateTime riQi)
        {
            // Reset before any check, so a call that returns null before the risk sheets are read
            // leaves the shared map empty.
            riskWarningsCodes = new Dictionary<string, string>();
            var temp = new Dictionary<DatabaseObject_StockCjdx, DatabaseObject_StockCjdxDay>();
            // filePath is treated as a folder; the workbook is picked from its .xlsx files by
            // exact, case-sensitive name equality.
            DirectoryInfo dir = new DirectoryInfo(filePath);
            if (dir.Exists)
            {
                var files = dir.GetFiles("*.xlsx").Where(w => w.Name == "沪深A股.xlsx").ToList();
                if (files.Count > 0)
                {
                    FileInfo fi = files.FirstOrDefault();
                    try
                    {
                        using (ExcelPackage package = new ExcelPackage(fi))
                        {
                            var workbook = package.Workbook;
                            // The day's sheet is named "沪深Ａ股" followed by riQi as yyyyMMdd. The
                            // sheet name uses a full-width Ａ while the file name uses an ASCII A,
                            // and both must match exactly.
                            var sheets = workbook.Worksheets.Where(w => w.Name == "沪深Ａ股" + riQi.ToString("yyyyMMdd")).ToList();
                            if (sheets.Count > 0)
                            {
                                var sheet = sheets.FirstOrDefault();
                                // An empty sheet has no Dimension; checking here turns that case
                                // into a message and null rather than a null reference below.
                                if (sheet.Dimension == null || sheet.Dimension.Start == null || sheet.Dimension.End == null)
                                {
                                    MessageBox.Show("当前表为空：" + sheet.Name, "错误信息");
                                    return null;
                                }
                                if (sheet.Dimension.Start.Row != 1 && sheet.Dimension.Start.Column != 1)
                                {
                                    MessageBox.Show("起始行（列）应为第一行（列）：" + sheet.Name, "错误信息");
                                    return null;
                                }

                                List<string> columnNames = new List<string>();
                                for (int c = sheet.Dimension.Start.Column; c <= sheet.Dimension.End.Column; c++)
                                {
                                    string columnName = "";
                                    try
                                    {
                                        columnName = sheet.Cells[1, c].Text.Trim();
                                    }
                                    catch
                                    {
                                        sheet.Cells[1, c].Style.Numberformat.Format = "yyyy-mm-dd";
                                        columnName = sheet.Cells[1, c].Text.Trim();
                                    }
                                    if (columnName.IsNullOrWhiteSpace())
                                    {
                                        MessageBox.Show("列名不能为空：" + 1.ToString() + "行" + c.ToString() + "列", "提示信息");
                                        return null;
                                    }
                                    // Seventeen recognized names fill the entity and the seven in
                                    // the next test fill the day object, 24 in all; any other
                                    // header is ignored, so extra columns are allowed.
                                    if (columnName == "代码" || columnName == "名称" || columnName == "细分行业"
                                        || columnName == "流通股(亿)" || columnName == "财务更新"
                                        || columnName == "上市日期" || columnName == "投资收益(亿)"
                                        || columnName == "净利润(亿)" || columnName == "利润同比%" || columnName == "收入同比%"
                                        || columnName == "每股收益" || columnName == "权益比%" || columnName == "净益率%"
                                        || columnName == "毛利率%" || columnName == "营业利润率%" || columnName == "净利润率%"
                                        || columnName == "调整后净资")
                                        columnNames.Add(columnName);
                                    if (columnName == "现价" || columnName == "总量" || columnName == "今开" || columnName == "最高"
                                        || columnName == "最低" || columnName == "昨收" || columnName == "总金额")
                                        columnNames.Add(columnName);
                                }
                                // Matches are counted, not distinct names: a header that repeats
                                // one known name and lacks another still totals 24 and passes,
                                // while a single missing name with no repeat gives 23 and stops
                                // the import.
                                if (columnNames.Count != 24)
                                {
                                    MessageBox.Show("列名总数错误", "错误信息");
                                    return null;
                                }
                                //读取数据
                                for (int r = 2; r <= sheet.Dimension.End.Row; r++)
                                {
                                    // Each row starts a fresh pair; the day object takes only
                                    // riQi's date part, and valid turns false at the first filter
                                    // a cell fails.
                                    var entity = new DatabaseObject_StockCjdx();
                                    var entityDay = new DatabaseObject_StockCjdxDay();
                                    entityDay.RiQi = riQi.Date;
                                    bool valid = true;
                                    for (int c = sheet.Dimension.Start.Column; c <= sheet.Dimension.End.Column; c++)
                                    {
                                        // Cells are routed by their header text, so column order
                                        // does not matter and unknown headers fall through the
                                        // switch with no effect.
                                        string columnName = sheet.Cells[1, c].Text.Trim();
                                        switch (columnName)
                                        {
                                            case "代码":
                                                // The code is kept as trimmed text, leading zeros
                                                // included. It must parse as an integer from 1 to
                                                // 700000 inclusive: "000123" parses to 123 and
                                                // passes, "800000" fails. When parsing fails _int is
                                                // 0, so only the first test rejects it.
                                                entity.Code = sheet.Cells[r, c].Text.Trim();
                                                {
                                                    int _int;
                                                    if (!Int32.TryParse(entity.Code, out _int) || _int < 1)
                                                        valid = false;
                                                    if (_int > 700000)
                                                        valid = false;
                                                }
                                                break;
                                            case "名称":
                                                entity.Name = sheet.Cells[r, c].Text.Trim();
                                                // Names are tested in lower case; one containing
                                                // "st", and by the following test one containing "s"
                                                // anywhere, marks the row invalid.
                                                if (entity.Name.ToLower().Contains("st"))
                                                    valid = false;
                                                if (entity.Name.ToLower().Contains("s"))
                                                    valid = false;
                                                break;
                                            case "现价":
                                                decimal stockClose;
                                                // The price text passes through
                                                // StringHelper.StringConverToNumbers before
                                                // Decimal.TryParse; an unparseable value becomes 0,
                                                // and a 0 current price rejects the row.
                                                entityDay.StockClose = Decimal.TryParse(StringHelper.StringConverToNumbers(sheet.Cells[r, c].Text.Trim()), out stockClose) ? stockClose : 0;
                                                if (entityDay.StockClose == 0)
                                                    valid = false;
                                                break;
                                            case "总量":
                                                long stockVolume;
                                                // Volume, open, high, low and amount use the same
                                                // parse-or-0 pattern but never reject a row, so a
                                                // blank cell there is kept as 0.
                                                entityDay.StockVolume = Int64.TryParse(StringHelper.StringConverToNumbers(sheet.Cells[r, c].Text.Trim()), out stockVolume) ? stockVolume : 0;
                                                break;
                                            case "今开":
                                                decimal stockOpen;
                                                entityDay.StockOpen = Decimal.TryParse(StringHelper.StringConverToNumbers(sheet.Cells[r, c].Text.Trim()), out stockOpen) ? stockOpen : 0;
                                                break;
                                            case "最高":
                                                decimal stockHigh;
                                                entityDay.StockHigh = Decimal.TryParse(StringHelper.StringConverToNumbers(sheet.Cells[r, c].Text.Trim()), out stockHigh) ? stockHigh : 0;
                                                break;
                                            case "最低":
                                                decimal stockLow;
                                                entityDay.StockLow = Decimal.TryParse(StringHelper.StringConverToNumbers(sheet.Cells[r, c].Text.Trim()), out stockLow) ? stockLow : 0;
                                                break;
                                            case "昨收":
                                                decimal stockBeforeClose;
                                                // A zero or unparseable previous close rejects the
                                                // row, just like the current price.
                                                entityDay.StockBeforeClose = Decimal.TryParse(StringHelper.StringConverToNumbers(sheet.Cells[r, c].Text.Trim()), out stockBeforeClose) ? stockBeforeClose : 0;
                                                if (entityDay.StockBeforeClose == 0)
                                                    valid = false;
                                                break;
                                            case "总金额":
                                                decimal stockAmount;
                                                entityDay.StockAmount = Decimal.TryParse(StringHelper.StringConverToNumbers(sheet.Cells[r, c].Text.Trim()), out stockAmount) ? stockAmount : 0;
                                                break;
                                            case "细分行业":
                                                entity.Industry = sheet.Cells[r, c].Text.Trim();
                                                break;
                                            case "流通股(亿)":
                                                double currency;
                                                // "流通股(亿)" must lie between 1 and 100 inclusive: 0.8
                                                // or 150 reject the row, and an unparseable cell
                                                // gives 0, which rejects it too.
                                                entity.Currency = Double.TryParse(StringHelper.StringConverToNumbers(sheet.Cells[r, c].Text.Trim()), out currency) ? currency : 0;
                                                if (entity.Currency < 1)
                                                    valid = false;
                                                if (entity.Currency > 100)
                                                    valid = false;
                                                break;
                                            case "财务更新":
                                                // Dashes are inserted after the fourth and, in the
                                                // grown string, the seventh character, so eight
                                                // digits abcdefgh become abcd-ef-gh for
                                                // DateTime.TryParse. Fewer than four characters make
                                                // the first Insert throw, and four or five make the
                                                // second one throw; either ends the whole import
                                                // with null in the outer catch.
                                                string finance_riqi = StringHelper.StringConverToNumbers(sheet.Cells[r, c].Text.Trim());
                                                finance_riqi = finance_riqi.Insert(4, "-");
                                                finance_riqi = finance_riqi.Insert(7, "-");
                                                DateTime _financeRiqi;
                                                // A date that still fails to parse is stored as
                                                // DateHelper.MaxValue; this column never rejects a
                                                // row.
                                                entity.FinanceRiqi = DateTime.TryParse(finance_riqi, out _financeRiqi) ? _financeRiqi : DateHelper.MaxValue;
                                                break;
                                            case "上市日期":
                                                string shangshi_riqi = StringHelper.StringConverToNumbers(sheet.Cells[r, c].Text.Trim());
                                                shangshi_riqi = shangshi_riqi.Insert(4, "-");
                                                shangshi_riqi = shangshi_riqi.Insert(7, "-");
                                                DateTime _shangshiRiqi;
                                                entity.ShangShiRiQi = DateTime.TryParse(shangshi_riqi, out _shangshiRiqi) ? _shangshiRiqi : DateHelper.MaxValue;
                                                // The row is rejected when the listing date is later
                                                // than two years before the current time stamp, so
                                                // only stocks listed for at least two years remain;
                                                // a failed parse uses DateHelper.MaxValue in this
                                                // comparison.
                                                if (DateTime.Compare(entity.ShangShiRiQi, UnixTimeConverter.CurrentTimeStamp.AddYears(-2)) > 0)
                                                    valid = false;
                                                break;
                                            case "净利润(亿)":
                                                decimal cleanProfit;
                                                entity.CleanProfit = Decimal.TryParse(StringHelper.StringConverToNumbers(sheet.Cells[r, c].Text.Trim()), out cleanProfit) ? cleanProfit : 0;
                                                // Net profit must be strictly positive; the 0 from a
                                                // failed parse rejects the row as well.
                                                if (entity.CleanProfit <= 0)
                                                    valid = false;
                                                break;
                                            case "利润同比%":
                                                decimal cleanProfitCompare;
                                                entity.CleanProfitCompare = Decimal.TryParse(StringHelper.StringConverToNumbers(sheet.Cells[r, c].Text.Trim()), out cleanProfitCompare) ? cleanProfitCompare : 0;
                                                // The percentage columns share one rule: a value
                                                // above 10000 is replaced by 100, and then anything
                                                // at or below 0 rejects the row. For example 12500
                                                // becomes 100 and passes, 35.2 passes unchanged, and
                                                // -3 or an unparseable cell, which gives 0, rejects.
                                                if (entity.CleanProfitCompare > 10000)
                                                    entity.CleanProfitCompare = 100;
                                                if (entity.CleanProfitCompare <= 0)
                                                    valid = false;
                                                break;
                                            case "营业利润率%":
                                                decimal yingyeLiRunLv;
                                                // Same cap-then-positive rule as "利润同比%": above
                                                // 10000 becomes 100, at or below 0 rejects.
                                                entity.YingYeLiRunLv = Decimal.TryParse(StringHelper.StringConverToNumbers(sheet.Cells[r, c].Text.Trim()), out yingyeLiRunLv) ? yingyeLiRunLv : 0;
                                                if (entity.YingYeLiRunLv > 10000)
                                                    entity.YingYeLiRunLv = 100;
                                                if (entity.YingYeLiRunLv <= 0)
                                                    valid = false;
                                                break;
                                            case "净利润率%":
                                                decimal jingLiRunLv;
                                                // Net margin follows the same rule: capped to 100
                                                // above 10000 and rejected at zero or below.
                                                entity.JingLiRunLv = Decimal.TryParse(StringHelper.StringConverToNumbers(sheet.Cells[r, c].Text.Trim()), out jingLiRunLv) ? jingLiRunLv : 0;
                                                if (entity.JingLiRunLv > 10000)
                                                    entity.JingLiRunLv = 100;
                                                if (entity.JingLiRunLv <= 0)
                                                    valid = false;
                                                break;
                                            case "收入同比%":
                                                decimal incomeCompare;
                                                // Revenue growth is capped and filtered like the
                                                // other percentage columns.
                                                entity.IncomeCompare = Decimal.TryParse(StringHelper.StringConverToNumbers(sheet.Cells[r, c].Text.Trim()), out incomeCompare) ? incomeCompare : 0;
                                                if (entity.IncomeCompare > 10000)
                                                    entity.IncomeCompare = 100;
                                                if (entity.IncomeCompare <= 0)
                                                    valid = false;
                                                break;
                                            case "毛利率%":
                                                decimal maoLiLv;
                                                // Gross margin uses the cap of 100 above 10000 and
                                                // needs a positive value.
                                                entity.MaoLiLv = Decimal.TryParse(StringHelper.StringConverToNumbers(sheet.Cells[r, c].Text.Trim()), out maoLiLv) ? maoLiLv : 0;
                                                if (entity.MaoLiLv > 10000)
                                                    entity.MaoLiLv = 100;
                                                if (entity.MaoLiLv <= 0)
                                                    valid = false;
                                                break;
                                            case "投资收益(亿)":
                                                decimal investmentIncome;
                                                // Only a negative investment income rejects the row;
                                                // zero, including the 0 from an unparseable cell, is
                                                // accepted.
                                                entity.InvestmentIncome = Decimal.TryParse(StringHelper.StringConverToNumbers(sheet.Cells[r, c].Text.Trim()), out investmentIncome) ? investmentIncome : 0;
                                                if (entity.InvestmentIncome < 0)
                                                    valid = false;
                                                break;
                                            case "权益比%":
                                                decimal quanYiBi;
                                                // Capped at 100 above 10000 and must be positive,
                                                // like the other percentage columns.
                                                entity.QuanYiBi = Decimal.TryParse(StringHelper.StringConverToNumbers(sheet.Cells[r, c].Text.Trim()), out quanYiBi) ? quanYiBi : 0;
                                                if (entity.QuanYiBi > 10000)
                                                    entity.QuanYiBi = 100;
                                                if (entity.QuanYiBi <= 0)
                                                    valid = false;
                                                break;
                                            case "净益率%":
                                                decimal jingYiLv;
                                                // Same cap and positivity test as the percentage
                                                // columns above.
                                                entity.JingYiLv = Decimal.TryParse(StringHelper.StringConverToNumbers(sheet.Cells[r, c].Text.Trim()), out jingYiLv) ? jingYiLv : 0;
                                                if (entity.JingYiLv > 10000)
                                                    entity.JingYiLv = 100;
                                                if (entity.JingYiLv <= 0)
                                                    valid = false;
                                                break;
                                            case "调整后净资":
                                                decimal tiaoZhengJingZi;
                                                // Capped at 100 above 10000 like the percentages,
                                                // but zero is allowed here; only a negative value
                                                // rejects.
                                                entity.TiaoZhengJingZi = Decimal.TryParse(StringHelper.StringConverToNumbers(sheet.Cells[r, c].Text.Trim()), out tiaoZhengJingZi) ? tiaoZhengJingZi : 0;
                                                if (entity.TiaoZhengJingZi > 10000)
                                                    entity.TiaoZhengJingZi = 100;
                                                if (entity.TiaoZhengJingZi < 0)
                                                    valid = false;
                                                break;
                                            case "每股收益":
                                                decimal earnings;
                                                // Earnings per share must be strictly positive; an
                                                // unparseable cell gives 0 and rejects the row.
                                                entity.Earnings = Decimal.TryParse(StringHelper.StringConverToNumbers(sheet.Cells[r, c].Text.Trim()), out earnings) ? earnings : 0;
                                                if (entity.Earnings <= 0)
                                                    valid = false;
                                                break;
                                        }
                                        // Stops reading the row's remaining columns at the first
                                        // failed filter; the partly filled objects are then
                                        // dropped.
                                        if (!valid)
                                            break;
                                    }

                                    // Only a row that passed every filter it reached is added,
                                    // with its entity as the key and its day values as the value.
                                    if (valid)
                                        temp.Add(entity, entityDay);
                                }

                                // Codes of the kept rows, matched against the risk sheets by exact
                                // text; a risk sheet listing "123" does not match a kept "000123".
                                var list = temp.Keys.Select(s => s.Code).ToList();

                                // Six optional risk sheets are looked up by name; sheets that are
                                // missing, empty or whose used range does not start at A1 simply
                                // add nothing.
                                var sheets2 = workbook.Worksheets.Where(w => w.Name == "近期解禁" || w.Name == "业绩预降" || w.Name == "商誉减值" || w.Name == "股东减持" || w.Name == "拟减持" || w.Name == "F10风险提示").ToList();
                                if (sheets2.Count > 0)
                                {
                                    foreach (var ws in sheets2)
                                    {
                                        if (ws.Dimension != null && ws.Dimension.Start != null && ws.Dimension.End != null)
                                        {
                                            if (ws.Dimension.Start.Row == 1 && ws.Dimension.Start.Column == 1)
                                            {
                                                // Risk sheets are scanned from row 1 and only column
                                                // 1 is read; text that does not parse as an integer,
                                                // such as a header, is skipped by the TryParse test.
                                                for (int r = 1; r <= ws.Dimension.End.Row; r++)
                                                {
                                                    string code = ws.Cells[r, 1].Text.Trim();
                                                    int _int;
                                                    if (Int32.TryParse(code, out _int))
                                                    {
                                                        if (list.Contains(code))
                                                        {
                                                            // Each sheet that lists a kept code appends its name
                                                            // to that entity's RiskWarning, comma separated; a
                                                            // code on two sheets ends up as "近期解禁,商誉减值", and a
                                                            // code listed twice on one sheet gets that name
                                                            // twice.
                                                            var entity = temp.Keys.Where(w => w.Code == code).FirstOrDefault();
                                                            if (entity.RiskWarning.IsNullOrWhiteSpace())
                                                            {
                                                                entity.RiskWarning = ws.Name;
                                                            }
                                                            else
                                                            {
                                                                entity.RiskWarning += "," + ws.Name;
                                                            }
                                                            // The shared map takes a code only at its first
                                                            // match and stores the warning text as it was at
                                                            // that moment, e.g. just the first sheet name; later
                                                            // appends change the entity but not this entry.
                                                            if (!riskWarningsCodes.ContainsKey(code))
                                                            {
                                                                riskWarningsCodes.Add(code, entity.RiskWarning);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                            }
                            else
                            {
                                // No sheet carries riQi's name; the message shows the date as
                                // yyyyMMdd and the method returns null.
                                MessageBox.Show("不存在日期数据表" + riQi.ToString("yyyyMMdd"), "提示信息");
                                return null;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception, including an Insert failure in the date columns, ends the
                        // import here with a message and null.
                        MessageBox.Show("错误信息: " + ex.Message);
                        return null;
                    }
                }
                else
                {
                    // The folder exists but holds no file with exactly this name.
                    MessageBox.Show("目录中不存在沪深A股.xlsx", "提示信息");
                    return null;
                }
            }
            else
            {
                MessageBox.Show("目录不存在", "提示信息");
                return null;
            }
            // Reached only when the day's sheet was processed; an empty dictionary means no row
            // passed the filters.
            return temp;
        }

        /// <summary>
        /// Does the same as StockCjdxDetailsFormExcel, with the same workbook, sheet name,
        /// 24-column header check, row filters and risk-sheet tagging; only the types differ,
        /// DatabaseObject_StockSma and DatabaseObject_StockSmaDay. It also resets and refills the
        /// shared riskWarningsCodes, so after calling both methods the map reflects the later call.
        /// </summary>
        public static Dictionary<DatabaseObject_StockSma, DatabaseObject_StockSmaDay> StockSmaDetailsFormExcel(string filePath, DateTime riQi)
        {
            // The shared code map starts empty for this call and is filled only by the risk-sheet
            // pass near the end.
            riskWarningsCodes = new Dictionary<string, string>();
            var temp = new Dictionary<DatabaseObject_StockSma, DatabaseObject_StockSmaDay>();
            DirectoryInfo dir = new DirectoryInfo(filePath);
            if (dir.Exists)
            {
                // Exact-name match on "沪深A股.xlsx" among the folder's .xlsx files; any other
                // spelling leads to the missing-file message.
                var files = dir.GetFiles("*.xlsx").Where(w => w.Name == "沪深A股.xlsx").ToList();
                if (files.Count > 0)
                {
                    FileInfo fi = files.FirstOrDefault();
                    try
                    {
                        using (ExcelPackage package = new ExcelPackage(fi))
                        {
                            var workbook = package.Workbook;
                            // Sheet name is "沪深Ａ股" with a full-width Ａ followed by riQi in
                            // yyyyMMdd form.
                            var sheets = workbook.Worksheets.Where(w => w.Name == "沪深Ａ股" + riQi.ToString("yyyyMMdd")).ToList();
                            if (sheets.Count > 0)
                            {
                                var sheet = sheets.FirstOrDefault();
                                // Guards against a sheet without content, whose Dimension is null.
                                if (sheet.Dimension == null || sheet.Dimension.Start == null || sheet.Dimension.End == null)
                                {
                                    MessageBox.Show("当前表为空：" + sheet.Name, "错误信息");
                                    return null;
                                }
                                if (sheet.Dimension.Start.Row != 1 && sheet.Dimension.Start.Column != 1)
                                {
                                    MessageBox.Show("起始行（列）应为第一行（列）：" + sheet.Name, "错误信息");
                                    return null;
                                }

                                List<string> columnNames = new List<string>();
                                for (int c = sheet.Dimension.Start.Column; c <= sheet.Dimension.End.Column; c++)
                                {
                                    string columnName = "";
                                    try
                                    {
                                        columnName = sheet.Cells[1, c].Text.Trim();
                                    }
                                    catch
                                    {
                                        sheet.Cells[1, c].Style.Numberformat.Format = "yyyy-mm-dd";
                                        columnName = sheet.Cells[1, c].Text.Trim();
                                    }
                                    if (columnName.IsNullOrWhiteSpace())
                                    {
                                        MessageBox.Show("列名不能为空：" + 1.ToString() + "行" + c.ToString() + "列", "提示信息");
                                        return null;
                                    }
                                    // The same 17 entity columns and 7 day columns as in the other
                                    // stock import are counted; unrelated headers are ignored.
                                    if (columnName == "代码" || columnName == "名称" || columnName == "细分行业"
                                        || columnName == "流通股(亿)" || columnName == "财务更新"
                                        || columnName == "上市日期" || columnName == "投资收益(亿)"
                                        || columnName == "净利润(亿)" || columnName == "利润同比%" || columnName == "收入同比%"
                                        || columnName == "每股收益" || columnName == "权益比%" || columnName == "净益率%"
                                        || columnName == "毛利率%" || columnName == "营业利润率%" || columnName == "净利润率%"
                                        || columnName == "调整后净资")
                                        columnNames.Add(columnName);
                                    if (columnName == "现价" || columnName == "总量" || columnName == "今开" || columnName == "最高"
                                        || columnName == "最低" || columnName == "昨收" || columnName == "总金额")
                                        columnNames.Add(columnName);
                                }
                                // Counts occurrences rather than distinct names, so the total must
                                // be exactly 24 matches.
                                if (columnNames.Count != 24)
                                {
                                    MessageBox.Show("列名总数错误", "错误信息");
                                    return null;
                                }
                                //读取数据
                                for (int r = 2; r <= sheet.Dimension.End.Row; r++)
                                {
                                    // Fresh entity and day object per row; the day object is dated
                                    // with riQi's date part and the row starts out valid.
                                    var entity = new DatabaseObject_StockSma();
                                    var entityDay = new DatabaseObject_StockSmaDay();
                                    entityDay.RiQi = riQi.Date;
                                    bool valid = true;
                                    for (int c = sheet.Dimension.Start.Column; c <= sheet.Dimension.End.Column; c++)
                                    {
                                        string columnName = sheet.Cells[1, c].Text.Trim();
                                        switch (columnName)
                                        {
                                            case "代码":
                                                // Code text must parse to an integer between 1 and
                                                // 700000 inclusive; leading zeros stay in the stored
                                                // text.
                                                entity.Code = sheet.Cells[r, c].Text.Trim();
                                                {
                                                    int _int;
                                                    if (!Int32.TryParse(entity.Code, out _int) || _int < 1)
                                                        valid = false;
                                                    if (_int > 700000)
                                                        valid = false;
                                                }
                                                break;
                                            case "名称":
                                                entity.Name = sheet.Cells[r, c].Text.Trim();
                                                // Lower-cased names containing "st" or "s" make the
                                                // row invalid.
                                                if (entity.Name.ToLower().Contains("st"))
                                                    valid = false;
                                                if (entity.Name.ToLower().Contains("s"))
                                                    valid = false;
                                                break;
                                            case "现价":
                                                decimal stockClose;
                                                // Current price: an unparseable value becomes 0, and
                                                // 0 rejects the row.
                                                entityDay.StockClose = Decimal.TryParse(StringHelper.StringConverToNumbers(sheet.Cells[r, c].Text.Trim()), out stockClose) ? stockClose : 0;
                                                if (entityDay.StockClose == 0)
                                                    valid = false;
                                                break;
                                            case "总量":
                                                long stockVolume;
                                                // The remaining quote columns default to 0 on a
                                                // failed parse and never reject a row.
                                                entityDay.StockVolume = Int64.TryParse(StringHelper.StringConverToNumbers(sheet.Cells[r, c].Text.Trim()), out stockVolume) ? stockVolume : 0;
                                                break;
                                            case "今开":
                                                decimal stockOpen;
                                                entityDay.StockOpen = Decimal.TryParse(StringHelper.StringConverToNumbers(sheet.Cells[r, c].Text.Trim()), out stockOpen) ? stockOpen : 0;
                                                break;
                                            case "最高":
                                                decimal stockHigh;
                                                entityDay.StockHigh = Decimal.TryParse(StringHelper.StringConverToNumbers(sheet.Cells[r, c].Text.Trim()), out stockHigh) ? stockHigh : 0;
                                                break;
                                            case "最低":
                                                decimal stockLow;
                                                entityDay.StockLow = Decimal.TryParse(StringHelper.StringConverToNumbers(sheet.Cells[r, c].Text.Trim()), out stockLow) ? stockLow : 0;
                                                break;
                                            case "昨收":
                                                decimal stockBeforeClose;
                                                // Previous close must parse to a non-zero value or
                                                // the row is dropped.
                                                entityDay.StockBeforeClose = Decimal.TryParse(StringHelper.StringConverToNumbers(sheet.Cells[r, c].Text.Trim()), out stockBeforeClose) ? stockBeforeClose : 0;
                                                if (entityDay.StockBeforeClose == 0)
                                                    valid = false;
                                                break;
                                            case "总金额":
                                                decimal stockAmount;
                                                entityDay.StockAmount = Decimal.TryParse(StringHelper.StringConverToNumbers(sheet.Cells[r, c].Text.Trim()), out stockAmount) ? stockAmount : 0;
                                                break;
                                            case "细分行业":
                                                entity.Industry = sheet.Cells[r, c].Text.Trim();
                                                break;
                                            case "流通股(亿)":
                                                double currency;
                                                // Circulating shares must fall within 1 to 100
                                                // inclusive; a failed parse gives 0 and rejects.
                                                entity.Currency = Double.TryParse(StringHelper.StringConverToNumbers(sheet.Cells[r, c].Text.Trim()), out currency) ? currency : 0;
                                                if (entity.Currency < 1)
                                                    valid = false;
                                                if (entity.Currency > 100)
                                                    valid = false;
                                                break;
                                            case "财务更新":
                                                // Digits are turned into a date by inserting dashes
                                                // at positions 4 and 7; a value shorter than six
                                                // characters makes Insert throw and ends the import
                                                // with null.
                                                string finance_riqi = StringHelper.StringConverToNumbers(sheet.Cells[r, c].Text.Trim());
                                                finance_riqi = finance_riqi.Insert(4, "-");
                                                finance_riqi = finance_riqi.Insert(7, "-");
                                                DateTime _financeRiqi;
                                                entity.FinanceRiqi = DateTime.TryParse(finance_riqi, out _financeRiqi) ? _financeRiqi : DateHelper.MaxValue;
                                                break;
                                            case "上市日期":
                                                string shangshi_riqi = StringHelper.StringConverToNumbers(sheet.Cells[r, c].Text.Trim());
                                                shangshi_riqi = shangshi_riqi.Insert(4, "-");
                                                shangshi_riqi = shangshi_riqi.Insert(7, "-");
                                                DateTime _shangshiRiqi;
                                                // The listing date must be at least two years before
                                                // the current time stamp; an unparseable date
                                                // becomes DateHelper.MaxValue before the comparison.
                                                entity.ShangShiRiQi = DateTime.TryParse(shangshi_riqi, out _shangshiRiqi) ? _shangshiRiqi : DateHelper.MaxValue;
                                                if (DateTime.Compare(entity.ShangShiRiQi, UnixTimeConverter.CurrentTimeStamp.AddYears(-2)) > 0)
                                                    valid = false;
                                                break;
                                            case "净利润(亿)":
                                                decimal cleanProfit;
                                                entity.CleanProfit = Decimal.TryParse(StringHelper.StringConverToNumbers(sheet.Cells[r, c].Text.Trim()), out cleanProfit) ? cleanProfit : 0;
                                                // Net profit at or below zero rejects the row.
                                                if (entity.CleanProfit <= 0)
                                                    valid = false;
                                                break;
                                            case "利润同比%":
                                                decimal cleanProfitCompare;
                                                entity.CleanProfitCompare = Decimal.TryParse(StringHelper.StringConverToNumbers(sheet.Cells[r, c].Text.Trim()), out cleanProfitCompare) ? cleanProfitCompare : 0;
                                                // Percentages above 10000 are replaced by 100, and
                                                // then values at or below 0 reject, e.g. 15000
                                                // becomes 100 and is kept.
                                                if (entity.CleanProfitCompare > 10000)
                                                    entity.CleanProfitCompare = 100;
                                                if (entity.CleanProfitCompare <= 0)
                                                    valid = false;
                                                break;
                                            case "营业利润率%":
                                                decimal yingyeLiRunLv;
                                                // Operating margin uses the same cap and positivity
                                                // rule.
                                                entity.YingYeLiRunLv = Decimal.TryParse(StringHelper.StringConverToNumbers(sheet.Cells[r, c].Text.Trim()), out yingyeLiRunLv) ? yingyeLiRunLv : 0;
                                                if (entity.YingYeLiRunLv > 10000)
                                                    entity.YingYeLiRunLv = 100;
                                                if (entity.YingYeLiRunLv <= 0)
                                                    valid = false;
                                                break;
                                            case "净利润率%":
                                                decimal jingLiRunLv;
                                                // Net margin: same cap of 100 and rejection at zero
                                                // or below.
                                                entity.JingLiRunLv = Decimal.TryParse(StringHelper.StringConverToNumbers(sheet.Cells[r, c].Text.Trim()), out jingLiRunLv) ? jingLiRunLv : 0;
                                                if (entity.JingLiRunLv > 10000)
                                                    entity.JingLiRunLv = 100;
                                                if (entity.JingLiRunLv <= 0)
                                                    valid = false;
                                                break;
                                            case "收入同比%":
                                                decimal incomeCompare;
                                                // Revenue growth: same cap of 100 and rejection at
                                                // zero or below.
                                                entity.IncomeCompare = Decimal.TryParse(StringHelper.StringConverToNumbers(sheet.Cells[r, c].Text.Trim()), out incomeCompare) ? incomeCompare : 0;
                                                if (entity.IncomeCompare > 10000)
                                                    entity.IncomeCompare = 100;
                                                if (entity.IncomeCompare <= 0)
                                                    valid = false;
                                                break;
                                            case "毛利率%":
                                                decimal maoLiLv;
                                                // Gross margin: same cap of 100 and rejection at
                                                // zero or below.
                                                entity.MaoLiLv = Decimal.TryParse(StringHelper.StringConverToNumbers(sheet.Cells[r, c].Text.Trim()), out maoLiLv) ? maoLiLv : 0;
                                                if (entity.MaoLiLv > 10000)
                                                    entity.MaoLiLv = 100;
                                                if (entity.MaoLiLv <= 0)
                                                    valid = false;
                                                break;
                                            case "投资收益(亿)":
                                                decimal investmentIncome;
                                                // Investment income rejects only when negative, so
                                                // zero passes.
                                                entity.InvestmentIncome = Decimal.TryParse(StringHelper.StringConverToNumbers(sheet.Cells[r, c].Text.Trim()), out investmentIncome) ? investmentIncome : 0;
                                                if (entity.InvestmentIncome < 0)
                                                    valid = false;
                                                break;
                                            case "权益比%":
                                                decimal quanYiBi;
                                                // Equity ratio: same cap of 100 and rejection at
                                                // zero or below.
                                                entity.QuanYiBi = Decimal.TryParse(StringHelper.StringConverToNumbers(sheet.Cells[r, c].Text.Trim()), out quanYiBi) ? quanYiBi : 0;
                                                if (entity.QuanYiBi > 10000)
                                                    entity.QuanYiBi = 100;
                                                if (entity.QuanYiBi <= 0)
                                                    valid = false;
                                                break;
                                            case "净益率%":
                                                decimal jingYiLv;
                                                // Return on equity: same cap of 100 and rejection at
                                                // zero or below.
                                                entity.JingYiLv = Decimal.TryParse(StringHelper.StringConverToNumbers(sheet.Cells[r, c].Text.Trim()), out jingYiLv) ? jingYiLv : 0;
                                                if (entity.JingYiLv > 10000)
                                                    entity.JingYiLv = 100;
                                                if (entity.JingYiLv <= 0)
                                                    valid = false;
                                                break;
                                            case "调整后净资":
                                                decimal tiaoZhengJingZi;
                                                // Capped at 100 above 10000; zero passes and only
                                                // negative values reject.
                                                entity.TiaoZhengJingZi = Decimal.TryParse(StringHelper.StringConverToNumbers(sheet.Cells[r, c].Text.Trim()), out tiaoZhengJingZi) ? tiaoZhengJingZi : 0;
                                                if (entity.TiaoZhengJingZi > 10000)
                                                    entity.TiaoZhengJingZi = 100;
                                                if (entity.TiaoZhengJingZi < 0)
                                                    valid = false;
                                                break;
                                            case "每股收益":
                                                decimal earnings;
                                                // Earnings per share must be above zero.
                                                entity.Earnings = Decimal.TryParse(StringHelper.StringConverToNumbers(sheet.Cells[r, c].Text.Trim()), out earnings) ? earnings : 0;
                                                if (entity.Earnings <= 0)
                                                    valid = false;
                                                break;
                                        }
                                        // The first failed filter ends the column loop for this
                                        // row.
                                        if (!valid)
                                            break;
                                    }
                                    // Rows that passed every filter become dictionary entries; the
                                    // others are discarded.
                                    if (valid)
                                        temp.Add(entity, entityDay);
                                }
                                // Kept codes, compared as text against column 1 of each risk
                                // sheet.
                                var list = temp.Keys.Select(s => s.Code).ToList();

                                // The same six optional risk sheets as in the other stock import;
                                // missing sheets are ignored.
                                var sheets2 = workbook.Worksheets.Where(w => w.Name == "近期解禁" || w.Name == "业绩预降" || w.Name == "商誉减值" || w.Name == "股东减持" || w.Name == "拟减持" || w.Name == "F10风险提示").ToList();
                                if (sheets2.Count > 0)
                                {
                                    foreach (var ws in sheets2)
                                    {
                                        if (ws.Dimension != null && ws.Dimension.Start != null && ws.Dimension.End != null)
                                        {
                                            if (ws.Dimension.Start.Row == 1 && ws.Dimension.Start.Column == 1)
                                            {
                                                // Reads only column 1 from row 1 down; non-numeric
                                                // entries such as headers are skipped.
                                                for (int r = 1; r <= ws.Dimension.End.Row; r++)
                                                {
                                                    string code = ws.Cells[r, 1].Text.Trim();
                                                    int _int;
                                                    if (Int32.TryParse(code, out _int))
                                                    {
                                                        if (list.Contains(code))
                                                        {
                                                            var entity = temp.Keys.Where(w => w.Code == code).FirstOrDefault();
                                                            // Sheet names are appended to RiskWarning in the
                                                            // order the sheets are iterated, separated by
                                                            // commas.
                                                            if (entity.RiskWarning.IsNullOrWhiteSpace())
                                                            {
                                                                entity.RiskWarning = ws.Name;
                                                            }
                                                            else
                                                            {
                                                                entity.RiskWarning += "," + ws.Name;
                                                            }
                                                            // A code enters the shared map once, with the
                                                            // warning text held at that first match.
                                                            if (!riskWarningsCodes.ContainsKey(code))
                                                            {
                                                                riskWarningsCodes.Add(code, entity.RiskWarning);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                            }
                            else
                            {
                                // The day's sheet is missing; null is returned after the message.
                                MessageBox.Show("不存在日期数据表" + riQi.ToString("yyyyMMdd"), "提示信息");
                                return null;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions, including failed date Inserts, end the import with null.
                        MessageBox.Show("错误信息: " + ex.Message);
                        return null;
                    }
                }
                else
                {
                    MessageBox.Show("目录中不存在沪深A股.xlsx", "提示信息");
                    return null;
                }
            }
            else
            {
                MessageBox.Show("目录不存在", "提示信息");
                return null;
            }
            // An empty result means the sheet was read but no row survived the filters.
            return temp;
        }
        /// <summary>
        /// Saves index rows from sheet "999999" of filePath + "沪深A股.xlsx" as
        /// DatabaseObject_ShAindex. A row is saved only if its date is not already among aindexs,
        /// it is on or after a fixed cutoff date in the code, and the previous sheet row had a
        /// positive close. riQi appears only in the missing-sheet message. Errors show a message
        /// and return; nothing is returned to the caller.
        /// </summary>
        public static void UpdateShIndexFormExcel(List<DatabaseObject_ShAindex> aindexs, string filePath, DateTime riQi)
        {
            // Dates already stored, date part only; rows whose date is in this list are not saved
            // but still supply the previous close for the next row.
            var riqis = aindexs.OrderBy(o => o.RiQi).ToList().Select(s => s.RiQi.Date).ToList();

            // filePath is joined by plain concatenation, so it needs a trailing directory
            // separator; a path ending in "data" yields "data沪深A股.xlsx". A file that does not
            // exist opens as an empty EPPlus package and ends in the missing-sheet message.
            FileInfo fi = new FileInfo(filePath + "沪深A股.xlsx");
            try
            {
                using (ExcelPackage package = new ExcelPackage(fi))
                {
                    var workbook = package.Workbook;
                    // The index sheet has the fixed name "999999", independent of riQi.
                    var sheets = workbook.Worksheets.Where(w => w.Name == "999999").ToList();
                    if (sheets.Count > 0)
                    {
                        var sheet = sheets.FirstOrDefault();
                        // A sheet without content has a null Dimension; this turns that case into
                        // a message and an early return.
                        if (sheet.Dimension == null || sheet.Dimension.Start == null || sheet.Dimension.End == null)
                        {
                            MessageBox.Show("当前表为空：" + sheet.Name, "错误信息");
                            return;
                        }
                        if (sheet.Dimension.Start.Row != 1 && sheet.Dimension.Start.Column != 1)
                        {
                            MessageBox.Show("起始行（列）应为第一行（列）：" + sheet.Name, "错误信息");
                            return;
                        }

                        List<string> columnNames = new List<string>();
                        for (int c = sheet.Dimension.Start.Column; c <= sheet.Dimension.End.Column; c++)
                        {
                            string columnName = "";
                            try
                            {
                                columnName = sheet.Cells[1, c].Text.Trim();
                            }
                            catch
                            {
                                sheet.Cells[1, c].Style.Numberformat.Format = "yyyy-mm-dd";
                                columnName = sheet.Cells[1, c].Text.Trim();
                            }
                            if (columnName.IsNullOrWhiteSpace())
                            {
                                MessageBox.Show("列名不能为空：" + 1.ToString() + "行" + c.ToString() + "列", "提示信息");
                                return;
                            }
                            // Exactly eight known names are counted by occurrence; other headers
                            // are ignored.
                            if (columnName == "时间" || columnName == "开盘" || columnName == "最高" || columnName == "最低"
                                || columnName == "收盘" || columnName == "成交量" || columnName == "流通股" || columnName == "成交额")
                                columnNames.Add(columnName);
                        }
                        if (columnNames.Count != 8)
                        {
                            MessageBox.Show("列名总数错误", "错误信息");
                            return;
                        }
                        // Holds the close of the previous sheet row, saved or not. It starts at 0,
                        // so the first data row is never saved.
                        double last = 0;
                        for (int r = 2; r <= sheet.Dimension.End.Row; r++)
                        {
                            var entity = new DatabaseObject_ShAindex();
                            // Each cell is routed by its header text, so the eight columns may
                            // appear in any order.
                            for (int c = sheet.Dimension.Start.Column; c <= sheet.Dimension.End.Column; c++)
                            {
                                string columnName = sheet.Cells[1, c].Text.Trim();
                                // A blank cell shows a message naming its row and column and
                                // leaves that field at its default, but the row goes on. A blank
                                // "收盘" gives a close of 0, a change of -100 against the previous
                                // close, and a 0 in last, so the next row is not saved.
                                if (sheet.Cells[r, c].Text.Trim().IsNullOrWhiteSpace())
                                {
                                    MessageBox.Show("第" + r.ToString() + "行第" + c.ToString() + "列不能为空");
                                    continue;
                                }
                                switch (columnName)
                                {
                                    case "时间":
                                        // Slashes become dashes before
                                        // StringHelper.StringConverToNumbers and
                                        // DateTime.TryParse; a failed parse stores
                                        // DateHelper.MaxValue.
                                        string riqi = StringHelper.StringConverToNumbers(sheet.Cells[r, c].Text.Trim().Replace('/', '-'));
                                        DateTime _riqi;
                                        entity.RiQi = DateTime.TryParse(riqi, out _riqi) ? _riqi : DateHelper.MaxValue;
                                        break;
                                    case "开盘":
                                        double stockOpen;
                                        entity.StockOpen = Double.TryParse(StringHelper.StringConverToNumbers(sheet.Cells[r, c].Text.Trim()), out stockOpen) ? stockOpen : 0;
                                        break;
                                    case "最高":
                                        double stockHigh;
                                        entity.StockHigh = Double.TryParse(StringHelper.StringConverToNumbers(sheet.Cells[r, c].Text.Trim()), out stockHigh) ? stockHigh : 0;
                                        break;
                                    case "最低":
                                        double stockLow;
                                        entity.StockLow = Double.TryParse(StringHelper.StringConverToNumbers(sheet.Cells[r, c].Text.Trim()), out stockLow) ? stockLow : 0;
                                        break;
                                    case "收盘":
                                        double stockClose;
                                        entity.StockClose = Double.TryParse(StringHelper.StringConverToNumbers(sheet.Cells[r, c].Text.Trim()), out stockClose) ? stockClose : 0;
                                        break;
                                    case "成交量":
                                        long stockVolume;
                                        double _stockVolume = Convert.ToDouble(sheet.Cells[r, c].Text.Trim());
                                        entity.StockVolume = Int64.TryParse(StringHelper.StringConverToNumbers(_stockVolume.ToString()), out stockVolume) ? stockVolume : 0;
                                        break;
                                    case "流通股":
                                        double stockCurrency;
                                        entity.StockCurrency = Double.TryParse(StringHelper.StringConverToNumbers(sheet.Cells[r, c].Text.Trim()), out stockCurrency) ? stockCurrency : 0;
                                        break;
                                    case "成交额":
                                        double stockAmount;
                                        entity.StockAmount = Double.TryParse(StringHelper.StringConverToNumbers(sheet.Cells[r, c].Text.Trim()), out stockAmount) ? stockAmount : 0;
                                        break;
                                }

                            }
                            // Volume is divided by 10000 and amount by 100000000 before saving,
                            // e.g. an amount of 250000000 becomes 2.5 and a volume of 1230000
                            // becomes 123.
                            entity.StockVolume = entity.StockVolume / 10000;// 万手
                            entity.StockCurrency = entity.StockCurrency;// 万股
                            entity.StockAmount = entity.StockAmount / 100000000;// 亿
                            // Rows whose date is already stored are skipped; existing rows are
                            // never updated.
                            if (!riqis.Contains(entity.RiQi.Date))
                            {
                                // The percent change compares this close with the previous sheet
                                // row's close: a last of 2500 and a close of 2550 give (2550 -
                                // 2500) / 2500 * 100 = 2. Rows dated before the fixed cutoff date
                                // are not saved.
                                if (DateTime.Compare(entity.RiQi.Date, Convert.ToDateTime("2018-12-28").Date) >= 0 && last > 0)
                                {
                                    entity.StockQuotesChange = (entity.StockClose - last) / last * 100;
                                    entity.Save(true);
                                }
                            }
                            // Set for every row, skipped ones included, so the change always
                            // compares neighbouring sheet rows; the rows must be in date order for
                            // it to compare consecutive days.
                            last = entity.StockClose;
                        }
                    }
                    else
                    {
                        // riQi is used only here, to fill the message.
                        MessageBox.Show("不存在日期数据表" + riQi.ToString("yyyyMMdd"), "提示信息");
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the update; rows saved before it stay saved, and the message
                // names the method.
                MessageBox.Show("错误信息: UpdateShIndexFormExcel " + ex.Message);
            }
        }
    }
}
