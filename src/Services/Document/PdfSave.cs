using System.IO;
using PdfSharpCore.Pdf;
using RackLog.Services.Document;
using Xamarin.Forms;

[assembly: Dependency(typeof(PdfSave))]
namespace RackLog.Services.Document
{
    /// <summary>
    /// Writes the document into memory and hands back its bytes.
    /// </summary>
    public class PdfSave : IPdfSave
    {
        public byte[] Save(PdfDocument doc, string fileName)
        {
            using (var stream = new MemoryStream())
            {
                doc.Save(stream, false);
                return stream.ToArray();
            }
        }
    }
}
