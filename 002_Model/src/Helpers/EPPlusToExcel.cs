/*
 * Builds an xlsx workbook in memory and lets the user save it through a WPF file dialog. Each
 * ExportToExcel call adds one worksheet where every dictionary key becomes a header in row 1 with
 * its list values beneath it. CreateHeader separately derives a list of column names from a type's
 * writable simple properties. The expected order is one or more ExportToExcel calls, then Save,
 * which disposes the package, so the object cannot be used afterwards.
 */
using OfficeOpenXml;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Infrastructure;

namespace Model.Helpers
{
    public class EPPlusToExcel : IDisposable
    {
        //把DictonaryList的sheet名，key作为列表的Header，List放到Header下
        //新Sheet实现

        ExcelPackage _package;
        public EPPlusToExcel()
        {
            // The package is backed by a MemoryStream, so nothing reaches disk until Save writes
            // it with SaveAs.
            _package = new ExcelPackage(new MemoryStream());
        }
        /// <summary>
        /// Passed to each AutoFit call below as the minimum column width.
        /// </summary>
        double collWidth;
        public void ExportToExcel(string sheetName, Dictionary<string, List<string>> sheetDatas)
        {
            //ExcelSheet
            //  key value List<string>
            ExcelWorksheet sheet = _package.Workbook.Worksheets.Add(sheetName);

            //Format Worksheet
            sheet.Cells.Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Center;
            sheet.Cells.Style.VerticalAlignment = OfficeOpenXml.Style.ExcelVerticalAlignment.Center;
            sheet.Cells.Style.Font.Size = 10;

            //Print Setting
            sheet.PrinterSettings.Orientation = eOrientation.Portrait;//Set Print Direction Portrait
            sheet.PrinterSettings.PaperSize = ePaperSize.A4;//Set Print Paper Size Select

            int exCol = 1;

            // Columns follow the dictionary's enumeration order, so {"Name":["a","b"],
            // "Qty":["3"]} gives A1 Name, A2 a, A3 b, B1 Qty, B2 3.
            foreach (var keyValue in sheetDatas)
            {
                // The row counter is reset for each key so every column starts at row 1, and lists
                // of different lengths leave columns of different heights.
                var headerRowIndex = 1;
                sheet.Cells[headerRowIndex, exCol].Value = keyValue.Key;
                sheet.Cells[headerRowIndex, exCol].Style.Border.BorderAround(OfficeOpenXml.Style.ExcelBorderStyle.Thin);
                // AutoFit runs again after every cell is written, so the column width ends up
                // sized for its widest entry.
                sheet.Column(exCol).AutoFit(collWidth);
                headerRowIndex++;
                foreach (var model in keyValue.Value)
                {
                    // Entries the StringHelper check flags are written as an empty string, but the
                    // cell still gets its border.
                    sheet.Cells[headerRowIndex, exCol].Value = StringHelper.IsNullOrWhiteSpace(model) ? "" : model;
                    sheet.Cells[headerRowIndex, exCol].Style.Border.BorderAround(OfficeOpenXml.Style.ExcelBorderStyle.Thin);
                    sheet.Column(exCol).AutoFit(collWidth);
                    headerRowIndex++;
                }

                exCol++;
            }
            // Calculate evaluates any formulas in the workbook before it is saved, although the
            // values written here are plain text.
            _package.Workbook.Calculate();
        }

        public static List<string> CreateHeader(Type dbType)
        {
            var props = dbType.GetProperties();
            List<string> header = new List<string>();

            List<string> currentHeader = new List<string>();

            // These four names serve only as an exclusion list: properties with these names are
            // skipped, and the names themselves are never returned.
            header.Add("Item");
            header.Add("InputNote");
            header.Add("InputFilename");
            header.Add("EditStatus");

            List<object> planItemColumn = new List<object>();

            for (int i = 0; i < props.Length; i++)
            {
                if (!props[i].CanWrite)
                {
                    continue;
                }
                // Matches the exact property type, so nullable forms must be listed separately,
                // and types such as bool or enums are left out.
                if (Array.IndexOf(new Type[]
                    {
                        typeof(int),typeof(int?),
                        typeof(float),typeof(float?),
                        typeof(double),typeof(double?),
                        typeof(decimal), typeof(decimal?),
                        typeof(long), typeof(long?),
                        typeof(string),
                        typeof(DateTime),typeof(DateTime?)
                    }, props[i].PropertyType) >= 0)
                {
                    if (!header.Contains(props[i].Name))
                    {
                        currentHeader.Add(props[i].Name);
                    }
                }
            }

            for (int i = 0; i < planItemColumn.Count; i++)
            {
                currentHeader.Insert(i + 1, planItemColumn[i].ToString());
            }


            // The order follows GetProperties, which reflection does not guarantee to be
            // declaration order.
            return currentHeader;
        }
        public void Save(string fileName)
        {
            Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
            saveFileDialog.FileName = Path.GetFileNameWithoutExtension(fileName);
            saveFileDialog.DefaultExt = Path.GetExtension(fileName);
            saveFileDialog.Filter = "Excel files (*.xlsx)|*.xlsx";

            // ShowDialog returns bool?, so only an explicit true leads to a save, and cancelling
            // goes straight to disposal.
            if (saveFileDialog.ShowDialog() == true)
            {
                try
                {
                    _package.SaveAs(new FileInfo(saveFileDialog.FileName));
                    System.Windows.MessageBox.Show("操作成功");
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show("错误信息:文件被可能被占用." + ex.Message);
                }
            }

            // This runs whether the user saved, cancelled or the save failed, so the workbook's
            // contents are gone after this call.
            Dispose();
        }

        #region IDisposable Members
        /// <summary>
        /// Dispose Excel package
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Protected dispose
        /// </summary>
        /// <param name="disposing">Disposing</param>
        protected virtual void Dispose(bool disposing)
        {
            // Setting the field to null makes a repeated Dispose do nothing.
            if (disposing && this._package != null)
            {
                this._package.Dispose();
                this._package = null;
            }
        }

        #endregion

    }
}
