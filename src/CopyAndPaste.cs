/*
 * Copies cell values from one worksheet into a Word document as new paragraphs. The arguments are
 * the workbook path, the sheet name, the document path, then one or more cell addresses. Start
 * checks the arguments, the files and, on Windows NT, access rights, logging and returning 1, 2 or
 * 3 at the first failure. It then reads every value and closes the workbook before it opens the
 * document for editing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using SharedStringItem = DocumentFormat.OpenXml.Spreadsheet.SharedStringItem;

namespace PasteToWord
{
    class CopyAndPaste
    {
        string[] _args;
        TinyLog _log;

        public CopyAndPaste(string[] args, TinyLog log)
        {
            _args = args;
            _log = log;
        }

        public int Start()
        {
            // At least one cell address must follow the first three arguments, so exactly three is
            // an argument error.
            if (_args.Length < 4)
            {
                _log.Warn("ERROR_ARGUMENTS", 1);
                return 1;
            }

            string excelPath = _args[0];
            string sheetName = _args[1];
            string wordPath = _args[2];

            foreach (var path in new[] { excelPath, wordPath })
            {
                if (!Helper.CheckFileExist(path))
                {
                    _log.Warn("ERROR_FILE_NOT_FOUND," + path, 2);
                    return 2;
                }
            }

            // Access rights are checked only on Windows NT; elsewhere the Open calls below are the
            // first to touch the files.
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                var security = new CurrentUserSecurity();
                if (!security.HasAccess(new FileInfo(excelPath), FileSystemRights.Read))
                {
                    _log.Warn("ERROR_ACCESS_DENIED," + excelPath, 3);
                    return 3;
                }
                if (!security.HasAccess(new FileInfo(wordPath), FileSystemRights.Write))
                {
                    _log.Warn("ERROR_ACCESS_DENIED," + wordPath, 3);
                    return 3;
                }
            }

            var values = new List<string>();
            using (var spreadsheet = SpreadsheetDocument.Open(excelPath, false))
            {
                var workbookPart = spreadsheet.WorkbookPart;
                var worksheet = workbookPart.GetWorksheetPart(sheetName).Worksheet;
                // A workbook without a shared string part yields an empty sequence instead of
                // null.
                var sharedStrings = workbookPart.SharedStringTablePart?.SharedStringTable.Elements<SharedStringItem>()
                    ?? Enumerable.Empty<SharedStringItem>();
                foreach (var address in _args.Skip(3))
                {
                    // Splits the address at its first non-letter: "AB12" gives column "AB" and row
                    // 12.
                    string column = new string(address.TakeWhile(char.IsLetter).ToArray());
                    uint row = uint.Parse(address.Substring(column.Length));
                    values.Add(worksheet.GetCell(column, row).GetCellValue(sharedStrings));
                }
            }

            using (var document = WordprocessingDocument.Open(wordPath, true))
            {
                var body = document.MainDocumentPart.Document.Body;
                foreach (var value in values)
                {
                    // Each paragraph goes just before the section properties, so the values keep
                    // the order of the addresses, follow the existing content and leave the
                    // section properties last.
                    body.InsertBefore(new Paragraph(new Run(new Text(value))), body.GetFirstChild<SectionProperties>());
                }
            }

            _log.Info("SUCCESS", 0);
            return 0;
        }
    }
}
