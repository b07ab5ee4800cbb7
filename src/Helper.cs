/*
 * Extension helpers for reading an Open XML spreadsheet, plus a file-existence check and a
 * timestamp string. GetWorksheetPart finds a sheet by name. GetCell goes through GetRow to locate
 * a cell by column letters and row number, and GetCellValue turns the cell into text, resolving
 * shared strings from the list the caller passes in.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace PasteToWord
{
    static class Helper
    {
        /// <summary>
        /// Any exception from the existence check is reported as false.
        /// </summary>
        internal static bool CheckFileExist(string path)
        {
            try
            {
                return File.Exists(path);
            }
            catch (Exception)
            {
                return false;
            }
        }

        internal static string Date => DateTime.Now.ToString("yyyy/MM/dd,HH:mm:ss");

        internal static WorksheetPart GetWorksheetPart(this WorkbookPart workbookPart, string sheetName)
        {
            // First throws if no sheet has this name; the matched sheet's Id is the relationship
            // id of its worksheet part.
            string relId = workbookPart.Workbook.Descendants<Sheet>().First(s => sheetName.Equals(s.Name)).Id;
            return (WorksheetPart)workbookPart.GetPartById(relId);
        }

        internal static Row GetRow(this Worksheet worksheet, uint rowIndex)
        {
            var allRow = worksheet.GetFirstChild<SheetData>().Elements<Row>();

            // If any row carries a RowIndex, rows are matched by that index and a missing row
            // gives null; otherwise rows are taken by position, so rowIndex 3 is the third row
            // element.
            if (allRow.Any(r => r.RowIndex != null))
            {
                return allRow.Where(r => r.RowIndex == rowIndex).FirstOrDefault();
            }
            else
            {
                if(allRow.Count() >= rowIndex)
                {
                    return allRow.ElementAt(Convert.ToInt32(rowIndex - 1));
                }
                else
                {
                    return null;
                }
            }
        }

        internal static Cell GetCell(this Worksheet worksheet, string columnName, uint rowIndex)
        {
            var row = GetRow(worksheet, rowIndex);

            if (row == null)
            {
                return null;
            }

            var allCell = row.Elements<Cell>();
            // Same two modes as GetRow: cells are matched case-insensitively by reference such as
            // "B3", or, when no cell has a reference, by zero-based position from GetColumnNumber.
            if (allCell.Any(c => c.CellReference != null))
            {
                return allCell.Where(c => string.Compare(c.CellReference.Value,columnName + rowIndex.ToString(), true) == 0).FirstOrDefault();
            }
            else
            {
                var cno = GetColumnNumber(columnName);
                if (allCell.Count() > cno)
                {
                    return allCell.ElementAt(cno);
                }
                else
                {
                    return null;
                }
            }
        }

        internal static string GetCellValue(this Cell cell, IEnumerable<SharedStringItem> sharedStringItems)
        {
            string result = string.Empty;

            if (cell?.DataType != null)
            {
                if (cell.DataType == CellValues.SharedString)
                {
                    int iSid;
                    if (int.TryParse(cell.InnerText, out iSid))
                    {
                        // The cell text is an index into the shared string list, so the caller
                        // must pass that list in its stored order.
                        SharedStringItem ssi = sharedStringItems.ElementAt(iSid);
                        if (ssi.Text != null)
                            result = ssi.Text.Text;
                        else if (ssi.InnerText != null)
                            result = ssi.InnerText;
                        else if (ssi.InnerXml != null)
                            result = ssi.InnerXml;
                    }
                }
                else
                {
                    result = cell.CellValue?.Text ?? "";
                }
            }
            else
            {
                // A null cell or one without a value yields an empty string.
                result = cell?.CellValue?.Text ?? "";
            }
            return result;
        }

        /// <summary>
        /// Reads the letters as a base-26 number with A=1 and returns it zero-based; for "AB", B
        /// adds 2 and A adds 1×26, giving 28 and then 27. Only uppercase letters A–Z give
        /// meaningful results.
        /// </summary>
        internal static int GetColumnNumber(this string name)
        {
            int number = 0;
            int pow = 1;
            for (int i = name.Length - 1; i >= 0; i--)
            {
                number += (name[i] - 'A' + 1) * pow;
                pow *= 26;
            }
            return number - 1;
        }
    }
}
