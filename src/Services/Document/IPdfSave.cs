/*
 * Declares a contract that turns a PdfSharpCore PdfDocument into a byte array, given a file name.
 */
using PdfSharpCore.Pdf;

namespace RackLog.Services.Document
{
    public interface IPdfSave
    {
        byte[] Save(PdfDocument doc, string fileName);
    }
}
