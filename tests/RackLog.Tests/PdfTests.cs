/*
 * Checks PDF output end to end. A fully filled protocol with a picture in every slot is stored on
 * a container, opened on page two and exported. The test then reads the file path from the console
 * log and counts the pages with PdfSharpCore. Other tests cover the alert when no user is set,
 * text measuring, and the two-container PDF made from the main page.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using PdfSharpCore.Pdf.IO;
using RackLog.Models;
using RackLog.Services.Document;
using RackLog.Utility.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace RackLog.Tests
{
    public class PdfTests : AppTest
    {
        /// <summary>
        /// Loaded once from the build output folder, and the same image fills every picture slot
        /// below.
        /// </summary>
        static readonly string Picture = Convert.ToBase64String(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "pdfcross.png")));

        /// <summary>
        /// Every rendered field is filled: five side pictures, the participants picture, two logs
        /// (the first with two comments, one of them with a picture) and one accepted component.
        /// </summary>
        static SteelProtocol FullProtocol() => new SteelProtocol
        {
            Status = "Prototype", Place = "Kiel", ContainerBuilder = "Stahlbau Nord", ContactPerson = "Herr Lange", Comments = "Erste Abnahme",
            IsFrontCaptured = true, FrontImageBase64String = Picture, IsRightCaptured = true, RightImageBase64String = Picture,
            IsLeftCaptured = true, LeftImageBase64String = Picture, IsBehindCaptured = true, BehindImageBase64String = Picture,
            IsLsoCaptured = true, LsoImageBase64String = Picture, IsParticipantsCaptured = true, ParticipantsImageBase64String = Picture, TargetDate = "01.02.2027",
            ProtocolLogs = new ObservableCollection<SteelLog>
            {
                new SteelLog
                {
                    Heading = "Rahmen", Prefix = "1", Responsible = "Herr Lange", TargetDate = "01.02.2027",
                    CommentsList = new ObservableCollection<Comment>
                    {
                        new Comment { Comments = "Strebe richten", Prefix = "1.1", IsCaptured = true, ImageBase64String = Picture },
                        new Comment { Comments = "Naht prüfen", Prefix = "1.2" }
                    }
                },
                new SteelLog { Heading = "Boden", Prefix = "2", Responsible = "Herr Lange", TargetDate = "01.02.2027" }
            },
            AcceptedComponents = new ObservableCollection<AdditionalInput> { new AdditionalInput { LeftText = "Strebe", RightText = "4711" } },
            ResultComments = "in Ordnung", ProceedComments = "Serie freigeben", IsContainerRemovedYes = true,
            PdfName = "Protokoll_Prototype"
        };

        /// <summary>
        /// Opens the stored full protocol on page 2 with the given picture layout.
        /// </summary>
        string OpenFullProtocol(string pictureType)
        {
            OpenContainer(Picture, FullProtocol());
            Tap("Protokoll_Prototype");
            Tap("WEITER");
            Pick("Protokollpunkt / Bild getrennt", pictureType);
            // The expected name is the prefix, then status Prototype, container number 12,
            // component Rahmen and target date 01.02.2027, as the matching name in ProtocolTests
            // shows.
            return "RackLog_App_Protokoll_Prototype_12_Rahmen_01.02.2027";
        }

        /// <summary>
        /// Opens the file in import mode only to read its page count.
        /// </summary>
        static int PageCount(string path) => PdfReader.Open(path, PdfDocumentOpenMode.Import).PageCount;

        /// <summary>
        /// Both picture layouts must give eight pages for the full protocol.
        /// </summary>
        [Theory]
        [InlineData("Protokollpunkt / Bild getrennt")]
        [InlineData("Protokollpunkt / Bild zusammen")]
        public void PdfProtocolIsSavedIntoTheDocumentsFolderAndOpened(string pictureType)
        {
            var pdfName = OpenFullProtocol(pictureType);

            Tap("pdf Protokoll erstellen");

            // Creating the PDF writes it to a Documents folder under local application data and
            // then opens it.
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Documents", pdfName + ".pdf");
            Assert.Contains($"[open] {path}", Console.ToString());
            Assert.Equal(8, PageCount(path));
        }

        [Fact]
        public void SharedPdfIsStoredWrittenToTheCacheAndShared()
        {
            var pdfName = OpenFullProtocol("Protokollpunkt / Bild zusammen");

            Tap("teilen / versenden");

            // Sharing writes to the cache directory instead, and it also stores the chosen picture
            // layout on the protocol.
            var path = Path.Combine(FileSystem.CacheDirectory, pdfName + ".pdf");
            Assert.Contains($"[share] \"{pdfName}\": {path}", Console.ToString());
            Assert.Equal(8, PageCount(path));
            Assert.Equal("Protokollpunkt / Bild zusammen", Assert.Single(StoredProtocols()).PdfPictureType);
        }

        [Fact]
        public void WithoutAPdfTheUserIsTold()
        {
            OpenFullProtocol("Protokollpunkt / Bild getrennt");
            // Without a current user, both create and share fail with the same alert, and after
            // Retry the share button still works.
            App.CurrentUser = null;

            Tap("pdf Protokoll erstellen");

            ExpectAlert("Permissions denied. Failed to generate pdf");
            Answer("Retry");
            Tap("teilen / versenden");
            ExpectAlert("Permissions denied. Failed to generate pdf");
        }

        [Fact]
        public void TextIsMeasuredInPdfPoints()
        {
            StartLicensed();
            var meter = DependencyService.Get<ITextMeter>();

            // Null and empty give 0, one word gives a plausible 12-point width, and the doubled
            // word must give twice that width to three decimals.
            Assert.Equal(0, meter.CalculateWidth(null));
            Assert.Equal(0, meter.CalculateWidth(""));
            var width = meter.CalculateWidth("Behälter");
            Assert.InRange(width, 30, 70);
            Assert.Equal(2 * width, meter.CalculateWidth("BehälterBehälter"), 3);
        }

        [Fact]
        public void MainPageSharesATwoPagePdfOfTwoContainerPicturesAndNeedsBoth()
        {
            StartLicensed();
            // Builds a stored container with a picture; only the container number differs between
            // the two.
            SteelDetail Container(string number) => new SteelDetail { ComponentName = "Rahmen", ContainerNumber = number, IsCaptured = true, ImageBase64String = Picture };
            Stored(() => App.Database.SaveSteelAsync(Container("1")));
            App.NavigationManager.PushAsync(IocHelper.Resolve<MainPage>());
            Phone.Settle();
            Tap("Generate PDF");
            // With one stored container the PDF is refused; once a second is saved, one page per
            // container is produced.
            ExpectAlert("Two stored steel containers are needed");
            Answer("Ok");
            Stored(() => App.Database.SaveSteelAsync(Container("2")));

            Tap("Generate PDF");

            var path = Path.Combine(FileSystem.CacheDirectory, "singleNew.pdf");
            // The file is written as singleNew.pdf but shared under the title RackLog2020.pdf.
            Assert.Contains($"[share] \"RackLog2020.pdf\": {path}", Console.ToString());
            Assert.Equal(2, PageCount(path));
        }
    }
}
