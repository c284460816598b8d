/*
 * Builds a two-page A4 PDF from the first two stored steel records when GeneratePDF runs. It loads
 * the records from App.Database and decodes each record's base64 image once into a byte array.
 * Those arrays fill the page's two image views and are drawn into the PDF. The document then goes
 * to a platform IPdfSave service, whose returned bytes are written to the cache directory and
 * handed to the system share sheet.
 */
using PdfSharp.Xamarin.Forms;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;
using RackLog.Services.Document;
using System;
using System.ComponentModel;
using System.IO;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace RackLog
{
    [DesignTimeVisible(false)]
    public partial class MainPage : ContentPage
    {
        public MainPage()
        {
            InitializeComponent();
        }
        private async void GeneratePDF(object sender, EventArgs args)
        {

            var data = await App.Database.GetSteelsAsync();
            // The first two stored rows give the two photos, so fewer rows end here with an error.
            if (data.Count < 2)
            {
                await DisplayAlert("Error", "Two stored steel containers are needed", "Ok");
                return;
            }
            byte[] bytes = Convert.FromBase64String(data[0].ImageBase64String);
            // The lambda builds a new MemoryStream over the same array each time the view reads
            // it, so the array stays free for the PDF drawing below.
            image.Source = ImageSource.FromStream(() => new MemoryStream(bytes));
            byte[] bytes2 = Convert.FromBase64String(data[1].ImageBase64String);
            image2.Source = ImageSource.FromStream(() => new MemoryStream(bytes2));



            // Create a new PDF document
            PdfDocument document = new PdfDocument();
            // Information and various options
            document.Info.Author = "Jordan Sample";
            document.Info.Keywords = "PdfSharp, Examples, C#";


            PdfPage page = document.AddPage();
            page.Size = PdfSharpCore.PageSize.A4;
            XGraphics gfx = XGraphics.FromPdfPage(page);
            double fontsize = 36;
            XFont font = new XFont("Times New Roman", fontsize, XFontStyle.BoldItalic);
            // Text starts at the vertical middle of the page, and each line moves down by the font
            // size, so 36 points per line.
            double Y = page.Height / 2;
            XRect rect = new XRect(0, Y, page.Width, fontsize);
            gfx.DrawString("Hello, World! ", font, XBrushes.Black, rect, XStringFormats.Center);
            Y = Y + fontsize;
            rect = new XRect(0, Y , page.Width, fontsize);
            gfx.DrawString("This is some long text that will not auto-wrap when the edge of the page is reached", font, XBrushes.Black, rect, XStringFormats.TopLeft);
            Y = Y + fontsize;
            var strm = new MemoryStream(bytes);
            XImage img = XImage.FromStream(() => strm);
            // The image sits at x 30, y 130, 150 by 150 points, above the text, which starts
            // around 421 points on an A4 page.
            gfx.DrawImage(img, 30, 130, 150, 150);

            var strm1 = new MemoryStream(bytes2);
            XImage img1 = XImage.FromStream(() => strm1);
            // The second image goes on its own page at the same position and size.
            PdfPage page2 = document.AddPage();
            page2.Size = PdfSharpCore.PageSize.A4;
            XGraphics gfx1 = XGraphics.FromPdfPage(page2);
            gfx1.DrawImage(img1, 30, 130, 150, 150);

            // Send the document to the back end for using platform specific APIs to save, display and share
            // that document.




            await System.Threading.Tasks.Task.Run(() =>
           {
               // Task.Run only posts this work to the UI thread, so the await ends once it is
               // queued, not when sharing finishes.
               Device.BeginInvokeOnMainThread(async () =>
               {
                   var filename = "SinglePage.pdf";
                   var pdfCoreObject = DependencyService.Get<IPdfSave>().Save(document, filename);

                   string sFilename = "singleNew.pdf";
                   string sFilePath = Path.Combine(FileSystem.CacheDirectory, sFilename);
                   // Any earlier file with this name in the cache is overwritten.
                   File.WriteAllBytes(sFilePath, pdfCoreObject);

                   var shareFile = new ShareFileRequest();
                   shareFile.Title = "RackLog2020.pdf";
                   shareFile.File = new ShareFile(sFilePath);
                   await Share.RequestAsync(shareFile);
               });
           });



        }
    }

}
