/*
 * Report export formats: ExcelFormat 0, CsvFormat 1, PdfFormat 2.
 */
namespace NCheck.Core.Reports
{
    public enum ExportFormat
    {
        ExcelFormat,
        CsvFormat,
        PdfFormat
    }
}
