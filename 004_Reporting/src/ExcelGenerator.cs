/*
 * Builds an .xls workbook in memory with NPOI's HSSF classes and returns its bytes, ready to send
 * as a file. The headers and rows arrive as plain lists, such as those that
 * ReportBase.GetReportData fills.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NPOI.HSSF.UserModel;

namespace Reporting.Helpers
{
    public static class ExcelGenerator
    {
        /// <summary>
        /// One sheet: the headers in the first row, then one row a report row; numbers stay
        /// numbers, everything else is written as text.
        /// </summary>
        public static byte[] ExportReportToExcelNPOI(List<string> headers, List<List<object>> rows)
        {
            var workbook = new HSSFWorkbook();
            var sheet = workbook.CreateSheet("Справка");
            var headerRow = sheet.CreateRow(0);
            for (int i = 0; i < headers.Count; i++)
            {
                headerRow.CreateCell(i).SetCellValue(headers[i]);
            }
            for (int r = 0; r < rows.Count; r++)
            {
                // Row 0 holds the headers, so report row r goes to sheet row r + 1. The .xls
                // format stops at 65,536 rows.
                var row = sheet.CreateRow(r + 1);
                for (int c = 0; c < rows[r].Count; c++)
                {
                    var value = rows[r][c];
                    var cell = row.CreateCell(c);
                    // Only these six boxed types count as numbers. A byte, a uint or a string of
                    // digits is written as text.
                    if (value is int || value is long || value is decimal || value is double || value is float || value is short)
                    {
                        // Excel cells hold doubles, so a decimal with more than about 15
                        // significant digits loses precision.
                        cell.SetCellValue(Convert.ToDouble(value));
                    }
                    else
                    {
                        cell.SetCellValue(value == null ? string.Empty : Convert.ToString(value));
                    }
                }
            }
            using (var stream = new MemoryStream())
            {
                workbook.Write(stream);
                return stream.ToArray();
            }
        }
    }
}
