/*
 * Runs the PasteToWord executable end to end. Each test gets its own temporary folder, builds its
 * input files there, runs the program in the current application domain and checks the exit code,
 * the document body and the log written beside the binaries. The constructor deletes that log, so
 * each test reads only what its own run wrote, and Dispose removes the folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using DocumentFormat.OpenXml.Packaging;
using Xunit;
using S = DocumentFormat.OpenXml.Spreadsheet;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace PasteToWord.Tests
{
    public class CopyAndPasteTests : IDisposable
    {
        static readonly string BinFolder = AppDomain.CurrentDomain.BaseDirectory;
        static readonly string LogPath = Path.Combine(BinFolder, "PasteToWord.log");

        readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        readonly string _excel;
        readonly string _word;

        public CopyAndPasteTests()
        {
            Directory.CreateDirectory(_folder);
            _excel = Path.Combine(_folder, "book.xlsx");
            _word = Path.Combine(_folder, "report.docx");
            File.Delete(LogPath);
            MakeDocument(_word);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        static int Run(params string[] args)
        {
            // ExecuteAssembly returns the value returned by the program's entry point, so the exit
            // code can be asserted directly.
            return AppDomain.CurrentDomain.ExecuteAssembly(Path.Combine(BinFolder, "PasteToWord.exe"), args);
        }

        static string Log()
        {
            // The log is read as Shift-JIS; another encoding would garble any non-ASCII text
            // written to it.
            return File.ReadAllText(LogPath, Encoding.GetEncoding("Shift-JIS"));
        }

        static void MakeWorkbook(string path, bool references)
        {
            using (var book = SpreadsheetDocument.Create(path, DocumentFormat.OpenXml.SpreadsheetDocumentType.Workbook))
            {
                var workbookPart = book.AddWorkbookPart();
                // The sheet's Id matches the relationship id given to the worksheet part below,
                // which ties the name "Sheet1" to its data.
                workbookPart.Workbook = new S.Workbook(new S.Sheets(new S.Sheet { Name = "Sheet1", SheetId = 1, Id = "rId1" }));
                // Index 0 is "Name" and 1 is "東京"; A1 and A2 hold these indices, while B1 and B2
                // hold plain numbers.
                workbookPart.AddNewPart<SharedStringTablePart>().SharedStringTable = new S.SharedStringTable(
                    new S.SharedStringItem(new S.Text("Name")), new S.SharedStringItem(new S.Text("東京")));
                var sheetData = new S.SheetData(
                    new S.Row(
                        new S.Cell { CellReference = "A1", DataType = S.CellValues.SharedString, CellValue = new S.CellValue("0") },
                        new S.Cell { CellReference = "B1", CellValue = new S.CellValue("42") }) { RowIndex = 1 },
                    new S.Row(
                        new S.Cell { CellReference = "A2", DataType = S.CellValues.SharedString, CellValue = new S.CellValue("1") },
                        new S.Cell { CellReference = "B2", CellValue = new S.CellValue("3.5") }) { RowIndex = 2 });
                // Without references, rows and cells have only their position, so B2 must be found
                // as the second cell of the second row.
                if (!references)
                {
                    foreach (var row in sheetData.Elements<S.Row>())
                    {
                        row.RowIndex = null;
                        foreach (var cell in row.Elements<S.Cell>())
                        {
                            cell.CellReference = null;
                        }
                    }
                }
                workbookPart.AddNewPart<WorksheetPart>("rId1").Worksheet = new S.Worksheet(sheetData);
            }
        }

        static void MakeDocument(string path)
        {
            using (var document = WordprocessingDocument.Create(path, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
            {
                document.AddMainDocumentPart().Document = new W.Document(new W.Body(
                    new W.Paragraph(new W.Run(new W.Text("Report"))),
                    new W.SectionProperties()));
            }
        }

        static W.Body ReadBody(string path)
        {
            using (var document = WordprocessingDocument.Open(path, false))
            {
                // The body is cloned so it stays usable after the package is disposed.
                return (W.Body)document.MainDocumentPart.Document.Body.CloneNode(true);
            }
        }

        [Fact]
        public void PastesCellValuesAsParagraphsBeforeSectionProperties()
        {
            MakeWorkbook(_excel, true);

            // C9 is not in the sheet; the expected output shows it as an empty paragraph, not a
            // failure.
            Assert.Equal(0, Run(_excel, "Sheet1", _word, "A2", "B1", "C9", "A1"));

            var body = ReadBody(_word);
            // Pasted paragraphs follow the existing "Report" paragraph in the order the addresses
            // were given.
            Assert.Equal(new[] { "Report", "東京", "42", "", "Name" }, body.Elements<W.Paragraph>().Select(p => p.InnerText));
            Assert.IsType<W.SectionProperties>(body.LastChild);
            Assert.Contains(Log().Split('\n'), l => l.StartsWith("INFO:") && l.Contains(",0,SUCCESS"));
        }

        [Fact]
        public void ReadsSheetWithoutRowAndCellReferencesByPosition()
        {
            MakeWorkbook(_excel, false);

            Assert.Equal(0, Run(_excel, "Sheet1", _word, "A1", "B2"));

            Assert.Equal(new[] { "Report", "Name", "3.5" }, ReadBody(_word).Elements<W.Paragraph>().Select(p => p.InnerText));
        }

        [Fact]
        public void TooFewArgumentsReturnsOne()
        {
            // With only three arguments the argument check fails first, so the missing workbook is
            // never reported.
            Assert.Equal(1, Run(_excel, "Sheet1", _word));

            Assert.Contains(Log().Split('\n'), l => l.StartsWith("WARN:") && l.Contains(",1,ERROR_ARGUMENTS"));
        }

        [Fact]
        public void MissingFileReturnsTwo()
        {
            // This test never creates the workbook, so the file check fails on the workbook path.
            Assert.Equal(2, Run(_excel, "Sheet1", _word, "A1"));

            Assert.Contains("ERROR_FILE_NOT_FOUND," + _excel, Log());
        }

        [Fact]
        public void UnknownSheetReturnsNinetyNine()
        {
            MakeWorkbook(_excel, true);

            // An unknown sheet name is expected to end in exit code 99, with an
            // unhandled-exception entry in the log.
            Assert.Equal(99, Run(_excel, "Nope", _word, "A1"));

            Assert.Contains("ERROR_UNHANDLED_EXCEPTION", Log());
        }
    }
}
