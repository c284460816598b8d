/*
 * Builds an A5 PDF report with PdfSharpCore and returns it as bytes through a platform save
 * service. GeneratePdf picks one of two layouts. The first is an inspection protocol built page by
 * page from a SteelDetail, a SteelProtocol and the creating User. The second is a quality-check
 * report with four annex pages, used when a QualityCheck is passed. Each page helper appends its
 * own page or pages to the shared PdfDocument, draws by moving a vertical cursor in points, and
 * starts continuation pages when the cursor nears the bottom. Text widths come from an ITextMeter
 * resolved through Xamarin.Forms DependencyService and set line-count and row-height estimates.
 * Header wordmark and page numbers are added only after all pages exist, so the page total is
 * final.
 */
using System;
using PdfSharpCore.Drawing.Layout;
using PdfSharpCore;
using PdfSharpCore.Pdf;
using PdfSharpCore.Drawing;
using RackLog.Models;
using Xamarin.Forms;
using RackLog.Services.Document;
using System.IO;
using System.Collections.Generic;
using Newtonsoft.Json;
using RackLog.Utility.Helpers;

namespace RackLog.Utility.Helpers
{
    /// <summary>
    /// Holds no fields; every method gets the document and drawing inputs as parameters. The only
    /// outside state read is App.IsQCEnabled and App.DateFormat, plus services from
    /// DependencyService.
    /// </summary>
    public static class PdfHelper
    {
        #region Public Methods
        /// <summary>
        /// Generates the PDF.
        /// </summary>
        public static byte[] GeneratePdf(SteelDetail steel, SteelProtocol protocol, User user, string pdfName, QualityCheck qualityCheck = null)
        {
            // Stays null when anything inside the try throws. Callers therefore get null instead
            // of an exception when layout, Base64 decoding, image loading or saving fails.
            byte[] pdf = null;
            try
            {
                // One document collects all pages. Each Generate... call below appends to it, so
                // the order of the calls is the page order of the output.
                PdfDocument document = new PdfDocument();
                // Document metadata only; nothing drawn on the pages depends on these two values.
                document.Info.Author = "RackLog";
                document.Info.Keywords = "pdf document";
                // Shared 12-point size. It is passed by value, so a helper that changes its own
                // copy (the quality report does) changes only what it hands on to its own callees,
                // not this method's value.
                double fontHeight = 12;
                XFont boldFont = new XFont("Times New Roman", fontHeight, XFontStyle.Bold);
                XFont font = new XFont("Times New Roman", fontHeight, XFontStyle.Regular);

                // Passing a QualityCheck switches to the quality report; the steel and protocol
                // arguments are then not used for any drawing.
                if (qualityCheck == null)
                {
                    GenerateFirstPage(document, user, steel, protocol, fontHeight, boldFont, font);
                    GenerateSecondPage(document, user, steel, protocol, fontHeight, boldFont, font);
                    GenerateThirdPage(document, user, steel, protocol, fontHeight, boldFont, font);
                    // Exact string match. Only this value embeds the comment images under each log
                    // entry on the fourth page. Any other value, null included, draws the log
                    // without images and adds the fifth page as a separate image gallery.
                    if (protocol.PdfPictureType == "Protokollpunkt / Bild zusammen")
                    {
                        GenerateFourthPage(document, user, steel, protocol, fontHeight, boldFont, font, true);
                    }
                    else
                    {
                        GenerateFourthPage(document, user, steel, protocol, fontHeight, boldFont, font, false);
                        GenerateFifthPage(document, user, steel, protocol, fontHeight, boldFont, font);
                    }
                    // The sixth to eighth pages follow in both cases. The seventh and eighth are
                    // added only when their images are present, so the page count of the result
                    // varies.
                    GenerateSixthPage(document, user, steel, protocol, fontHeight, boldFont, font);
                    GenerateSeventhPage(document, user, steel, protocol, fontHeight, boldFont, font);
                    GenerateEigthPage(document, user, steel, protocol, fontHeight, boldFont, font);
                }
                else
                {
                    // The quality report adds its own main page, any continuation pages and the
                    // four annex pages in one call.
                    GenerateQualityReportPage(document, user, qualityCheck, fontHeight, boldFont, font);
                }

                // Runs last because it reads document.Pages.Count for the "of N" total and has to
                // reach continuation pages that the helpers added.
                AddPageNumbersToDocument(document);

                // The IPdfSave implementation is resolved from the platform project and its
                // returned bytes become the method result. ".pdf" is appended here, so callers
                // pass the name without an extension.
                pdf = DependencyService.Get<IPdfSave>().Save(document, $"{pdfName}.pdf");
            }
            catch (Exception ex)
            {
                // Only the message is written to the console. The stack trace is dropped and
                // execution falls through to return null.
                Console.WriteLine(ex.Message);
            }
            return pdf;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Draws wrapped text with the formatter; only the top-left format is used, so it maps to
        /// left and top alignment.
        /// </summary>
        private static void DrawString(this XTextFormatter tf, string text, XFont font, XBrush brush, XRect layoutRectangle, XStringFormat format)
        {
            // The format parameter is never read. A caller passing a centred or right-aligned
            // XStringFormat through this overload still gets left/top placement inside the
            // rectangle.
            tf.DrawString(text, font, brush, layoutRectangle, new TextFormatAlignment
            {
                Horizontal = XParagraphAlignment.Left,
                Vertical = PdfSharpCore.Drawing.Layout.enums.XVerticalAlignment.Top
            });
        }

        /// <summary>
        /// Adds the page numbers to document.
        /// </summary>
        /// <param name="document">Document.</param>
        private static void AddPageNumbersToDocument(PdfDocument document)
        {
            // Has its own catch, so a failure while stamping one page leaves the pages already
            // built in place and GeneratePdf still goes on to save the document.
            try
            {
                // Create smaller font for page numbers at bottom of page
                XFont pageNumberFont = new XFont("Times New Roman", 11, XFontStyle.Italic);
                // Wordmark font is bold 12 pt, one point larger than the italic page-number font
                // created just above.
                XFont wordMarkFont = new XFont("Times New Roman", 12, XFontStyle.Bold);

                int pageCount = document.Pages.Count;
                // Visits every page, continuation pages included, because it runs after all page
                // helpers. pageNum is zero-based, hence the +1 in the label.
                for (int pageNum = 0; pageNum < pageCount; pageNum++)
                {
                    // Get page object
                    PdfPage page = document.Pages[pageNum];

                    // Create XGraphics object from page so we can then draw on it
                    XGraphics gfx = XGraphics.FromPdfPage(page);

                    // Print text onto bottom of page
                    XRect pageNumRect = new XRect(0, page.Height - 25, page.Width, 11);
                    // Footer box spans the full page width, starts 25 points above the bottom edge
                    // and is 11 high. On an A5 page about 595 points tall that is y ≈ 570. The
                    // centred format places the label in the horizontal middle.
                    gfx.DrawString($"Siete {pageNum + 1} von {pageCount}", pageNumberFont, XBrushes.Black, pageNumRect, XStringFormats.Center);

                    // Print text onto top of page
                    XRect wordMarkRect = new XRect(0, 15, page.Width, 12);
                    // Header box at y 15 with height 12 sits above all content, which begins at 40
                    // (title box frame) or 50 on every page. The text depends on App.IsQCEnabled
                    // when the PDF is saved, not on which layout was generated.
                    gfx.DrawString(App.IsQCEnabled ? "RackLog® QC" : "RackLog®", wordMarkFont, XBrushes.Black, wordMarkRect, XStringFormats.Center);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Generates the first page.
        /// </summary>
        private static void GenerateFirstPage(PdfDocument document, User user, SteelDetail steel, SteelProtocol protocol, double fontHeight, XFont boldFont, XFont font)
        {

            // Each page helper sets A5 explicitly. The fixed layout constants below assume this
            // width of about 420 points: 50-point side margins and 180-wide image slots centred on
            // a quarter of the width.
            PdfPage page = document.AddPage();
            page.Size = PageSize.A5;
            XGraphics gfx = XGraphics.FromPdfPage(page);
            XTextFormatter tf = new XTextFormatter(gfx);
            // Checkbox graphics are loaded from files by name. Wherever they are used, the cross
            // image marks a set flag and the uncheck image an unset one.
            XImage cross = XImage.FromFile("pdfcross.png");
            XImage uncheck = XImage.FromFile("pdfuncheck.png");
            // Used only for measured widths that space the result row's boxes and words.
            ITextMeter textMeter = DependencyService.Resolve<ITextMeter>();

            // DrawTitleBox draws the shared header and returns the y where this page's content may
            // start: 168, or 190 when an extra status line is shown.
            double startPosition = DrawTitleBox(gfx, user, steel, protocol, page, fontHeight, boldFont, font);
            double margin = 10;
            double horizontalMargin = 50;
            // The creator's contact details are split over two lines separated by asterisks. Null
            // properties come out as empty text through interpolation.
            string part1 = $"Ersteller: {user.Name} * Mobil: {user.Phone}";
            string part2 = $"Email: {user.Email} * Dept: {user.DepartmentNo}";
            // x is 55, five points inside the 50-point frame drawn further down.
            XRect rect = new XRect(horizontalMargin + 5, startPosition, page.Width, fontHeight);
            gfx.DrawString(part1, font, XBrushes.Black, rect, XStringFormats.TopLeft);
            startPosition += fontHeight + margin;
            rect = new XRect(horizontalMargin + 5, startPosition, page.Width, fontHeight);
            gfx.DrawString(part2, font, XBrushes.Black, rect, XStringFormats.TopLeft);
            startPosition += fontHeight;

            //Draw rectangle
            double y1 = startPosition - (fontHeight) * 1 - (3 * margin);
            // Frames the two user lines. Trace with startPosition 168: part1 is at 168, part2 at
            // 190 and the cursor ends at 202. Then y1 = 202 − 12 − 30 = 160 and y2 = 212, giving a
            // box from 160 to 212 between x 50 and width − 50 that encloses both lines with
            // padding.
            double y2 = startPosition + margin;
            double x1 = horizontalMargin;
            double x2 = page.Width - horizontalMargin;
            gfx.DrawLine(XPens.Black, x1, y2, x2, y2);
            gfx.DrawLine(XPens.Black, x1, y1, x2, y1);
            gfx.DrawLine(XPens.Black, x1, y1, x1, y2);
            gfx.DrawLine(XPens.Black, x2, y1, x2, y2);

            // 30-point gap below the frame before the place and date block.
            startPosition += 30;
            // Right alignment inside a rect from 0 to width − 50 makes place and date end flush
            // with the right margin.
            rect = new XRect(0, startPosition, page.Width - horizontalMargin, fontHeight);
            gfx.DrawString($"Abnahmeort: {protocol.Place}", font, XBrushes.Black, rect, XStringFormats.TopRight);
            startPosition += fontHeight + margin;
            rect = new XRect(0, startPosition, page.Width - horizontalMargin, fontHeight);
            gfx.DrawString($"Datum: {protocol.TargetDate}", font, XBrushes.Black, rect, XStringFormats.TopRight);
            startPosition += fontHeight + margin;
            rect = new XRect(horizontalMargin, startPosition, page.Width, fontHeight);
            gfx.DrawString($"Behälterlieferant: {protocol.ContainerBuilder}", font, XBrushes.Black, rect, XStringFormats.TopLeft);
            startPosition += fontHeight + margin;
            rect = new XRect(horizontalMargin, startPosition, page.Width, fontHeight);
            gfx.DrawString($"Ansprechpartner: {protocol.ContactPerson}", font, XBrushes.Black, rect, XStringFormats.TopLeft);
            startPosition += fontHeight + 2 * margin;
            rect = new XRect(horizontalMargin, startPosition, page.Width, fontHeight);
            gfx.DrawString("Teilnehmerliste siehe Anhang", font, XBrushes.Black, rect, XStringFormats.TopLeft);
            startPosition += fontHeight + margin;
            // Horizontal cursor for the result row: the label, a 15×15 box, "ja", a second box,
            // then "nein". Each step adds a measured width plus a fixed gap so the items follow
            // one another without overlapping.
            double startLeftPosition = horizontalMargin;
            rect = new XRect(horizontalMargin, startPosition, page.Width, fontHeight);
            gfx.DrawString("Ergebnis: Behälter abgenommen:", font, XBrushes.Black, rect, XStringFormats.TopLeft);
            // The first box starts 10 points after the measured width of the label.
            startLeftPosition += textMeter.CalculateWidth("Ergebnis: Behälter abgenommen:") + 10;
            rect = new XRect(startLeftPosition, startPosition, 15, 15);
            // Yes and no are separate flags, so both boxes can show a cross, or both can be empty.
            gfx.DrawImage(protocol.IsContainerRemovedYes ? cross : uncheck, rect);
            // 25 points = the 15-point box plus a 10-point gap before the word.
            startLeftPosition += 25;
            rect = new XRect(startLeftPosition, startPosition, page.Width, 200);
            // Drawn through the text formatter; the 200-point-high rect only bounds wrapping for
            // these single words.
            tf.DrawString("ja", font, XBrushes.Black, rect, XStringFormats.TopLeft);
            startLeftPosition += textMeter.CalculateWidth("ja") + 20;
            rect = new XRect(startLeftPosition, startPosition, 15, 15);
            gfx.DrawImage(protocol.IsContainerRemovedNo ? cross : uncheck, rect);
            startLeftPosition += 25;
            rect = new XRect(startLeftPosition, startPosition, page.Width, 200);
            tf.DrawString("nein", font, XBrushes.Black, rect, XStringFormats.TopLeft);
            startPosition += fontHeight + margin;
            rect = new XRect(horizontalMargin, startPosition, page.Width - 2 * horizontalMargin, 200);
            tf.DrawString("Details und weitere Vorgehen siehe Blatt", font, XBrushes.Black, rect, XStringFormats.TopLeft);
            // 5 × margin = 50 points of space before the centred graphic.
            startPosition += fontHeight + 5 * margin;
            // Draw grafic
            if (!string.IsNullOrEmpty(protocol.LsoImageBase64String))
            {
                // 180×240 box centred with x = width/2 − 90. On an A5 width of about 420 that
                // spans x 120 to 300.
                XRect imageRect = new XRect(page.Width / 2 - 90, startPosition, 180, 240);
                // Convert.FromBase64String throws FormatException on malformed input. That reaches
                // GeneratePdf's catch, which then returns null for the whole document.
                var imageBytesTmp = Convert.FromBase64String(protocol.LsoImageBase64String);
                MemoryStream strm = new MemoryStream(imageBytesTmp);
                // The lambda hands this MemoryStream of decoded bytes to PdfSharpCore as the image
                // source.
                XImage img2 = XImage.FromStream(() => strm);
                gfx.DrawImage(img2, imageRect);
            }
            // The advance is fixed at 250 whether or not an image was drawn, so the caption always
            // sits 10 below the reserved 240-point image area.
            startPosition += 250;
            XRect rect1 = new XRect(0, startPosition, page.Width, fontHeight);
            gfx.DrawString("ISO Bild", font, XBrushes.Black, rect1, XStringFormats.Center);
            // Releases this page's drawing context. The cursor is local, so nothing carries over
            // into the next page.
            gfx.Dispose();
            gfx = null;
        }
        /// <summary>
        /// Generates the second page.
        /// </summary>
        private static void GenerateSecondPage(PdfDocument document, User user, SteelDetail steel, SteelProtocol protocol, double fontHeight, XFont boldFont, XFont font)
        {
            PdfPage page = document.AddPage();
            page.Size = PageSize.A5;
            XGraphics gfx = XGraphics.FromPdfPage(page);

            // Fixed 2×2 photo grid under the title box: front and right in the first row, left and
            // behind in the second.
            double startPosition = DrawTitleBox(gfx, user, steel, protocol, page, fontHeight, boldFont, font);

            if (!string.IsNullOrEmpty(protocol.FrontImageBase64String))
            {
                // The left column is centred on width/4 and the right on 3·width/4. At width 420
                // the images span x 15–195 and 225–405, leaving a 30-point gutter.
                XRect leftRect = new XRect(page.Width / 4 - 90, startPosition, 180, 240);
                var imageBytesTmp = Convert.FromBase64String(protocol.FrontImageBase64String);
                MemoryStream strm = new MemoryStream(imageBytesTmp);
                XImage img2 = XImage.FromStream(() => strm);
                gfx.DrawImage(img2, leftRect);
            }
            // Caption rect covers the left half and is centred, so "vorne" sits under the left
            // image, 250 below its top. Captions are drawn even when the photo is missing.
            XRect mainRectL1 = new XRect(0, startPosition + 250, page.Width / 2, fontHeight);
            gfx.DrawString("vorne", font, XBrushes.Black, mainRectL1, XStringFormats.Center);

            if (!string.IsNullOrEmpty(protocol.RightImageBase64String))
            {
                XRect rightRect = new XRect(3 * page.Width / 4 - 90, startPosition, 180, 240);
                var imageBytesTmp = Convert.FromBase64String(protocol.RightImageBase64String);
                MemoryStream strm = new MemoryStream(imageBytesTmp);
                XImage img2 = XImage.FromStream(() => strm);
                gfx.DrawImage(img2, rightRect);
            }
            XRect mainRectR1 = new XRect(page.Width / 2, startPosition + 250, page.Width / 2, fontHeight);
            gfx.DrawString("rechts", font, XBrushes.Black, mainRectR1, XStringFormats.Center);


            // The second row starts 290 below the first: 240 for the image, a 10-point gap, the
            // caption line and spacing.
            startPosition += 290;
            if (!string.IsNullOrEmpty(protocol.LeftImageBase64String))
            {
                XRect leftRect = new XRect(page.Width / 4 - 90, startPosition, 180, 240);
                var imageBytesTmp = Convert.FromBase64String(protocol.LeftImageBase64String);
                MemoryStream strm = new MemoryStream(imageBytesTmp);
                XImage img2 = XImage.FromStream(() => strm);
                gfx.DrawImage(img2, leftRect);
            }
            XRect mainRectL2 = new XRect(0, startPosition + 250, page.Width / 2, fontHeight);
            gfx.DrawString("links", font, XBrushes.Black, mainRectL2, XStringFormats.Center);

            if (!string.IsNullOrEmpty(protocol.BehindImageBase64String))
            {
                XRect rightRect = new XRect(3 * page.Width / 4 - 90, startPosition, 180, 240);
                var imageBytesTmp = Convert.FromBase64String(protocol.BehindImageBase64String);
                MemoryStream strm = new MemoryStream(imageBytesTmp);
                XImage img2 = XImage.FromStream(() => strm);
                gfx.DrawImage(img2, rightRect);
            }
            XRect mainRectR2 = new XRect(page.Width / 2, startPosition + 250, page.Width / 2, fontHeight);
            gfx.DrawString("hinten", font, XBrushes.Black, mainRectR2, XStringFormats.Center);

            gfx.Dispose();
            gfx = null;
        }
        /// <summary>
        /// Generates the third page.
        /// </summary>
        private static void GenerateThirdPage(PdfDocument document, User user, SteelDetail steel, SteelProtocol protocol, double fontHeight, XFont boldFont, XFont font)
        {
            PdfPage page = document.AddPage();
            page.Size = PageSize.A5;
            XGraphics gfx = XGraphics.FromPdfPage(page);

            double startPosition = DrawTitleBox(gfx, user, steel, protocol, page, fontHeight, boldFont, font);
            // Fixed 18-point row pitch for the technical data table and its extra rows.
            double rowHeight = 18;
            // Side margin; table and heading box run from x 50 to width − 50.
            double borderwidth = 50;
            //Draw rectangle
            gfx.DrawLine(XPens.Black, borderwidth, startPosition, page.Width - borderwidth, startPosition);
            // Together with the top line just above, these lines form an 18-point-high box that
            // frames the centred heading.
            gfx.DrawLine(XPens.Black, borderwidth, startPosition + rowHeight, page.Width - borderwidth, startPosition + rowHeight);
            gfx.DrawLine(XPens.Black, borderwidth, startPosition, borderwidth, startPosition + rowHeight);
            gfx.DrawLine(XPens.Black, page.Width - borderwidth, startPosition, page.Width - borderwidth, startPosition + rowHeight);

            // Heading text starts 2 points below the box top so it sits inside the 18-point band.
            XRect rect = new XRect(0, startPosition + 2, page.Width, fontHeight);
            gfx.DrawString("ÜBERSICHT TECHNISCHE DATEN *", font, XBrushes.Black, rect, XStringFormats.Center);

            // Leaves one empty row (2 × 18) between the heading box and the table.
            startPosition += 2 * rowHeight;
            // Kept so the three vertical grid lines can span the whole fixed table once all rows
            // are drawn.
            double startTablePosition = startPosition;

            // Each row draws its top separator first, then a label at x border + 5 and a value at
            // width/2 + 5, both 1 point below the separator. Null values print as empty text
            // through ?? "".
            gfx.DrawLine(XPens.Black, borderwidth, startPosition, page.Width - borderwidth, startPosition);
            rect = new XRect(borderwidth + 5, startPosition + 1, page.Width, fontHeight);
            gfx.DrawString($"Teilenummer", font, XBrushes.Black, rect, XStringFormats.TopLeft);
            rect = new XRect(page.Width / 2 + 5, startPosition + 1, page.Width, fontHeight);
            gfx.DrawString($"{ steel.TelephoneNumber ?? ""}", font, XBrushes.Black, rect, XStringFormats.TopLeft);

            startPosition += rowHeight;
            gfx.DrawLine(XPens.Black, borderwidth, startPosition, page.Width - borderwidth, startPosition);
            rect = new XRect(borderwidth + 5, startPosition + 1, page.Width, fontHeight);
            gfx.DrawString($"Firma / OEM *", font, XBrushes.Black, rect, XStringFormats.TopLeft);
            rect = new XRect(page.Width / 2 + 5, startPosition + 1, page.Width, fontHeight);
            gfx.DrawString($"{ steel.Company ?? ""}", font, XBrushes.Black, rect, XStringFormats.TopLeft);

            startPosition += rowHeight;
            gfx.DrawLine(XPens.Black, borderwidth, startPosition, page.Width - borderwidth, startPosition);
            rect = new XRect(borderwidth + 5, startPosition + 1, page.Width, fontHeight);
            gfx.DrawString($"Standort", font, XBrushes.Black, rect, XStringFormats.TopLeft);
            rect = new XRect(page.Width / 2 + 5, startPosition + 1, page.Width, fontHeight);
            gfx.DrawString($"{ steel.Location ?? ""}", font, XBrushes.Black, rect, XStringFormats.TopLeft);

            startPosition += rowHeight;
            gfx.DrawLine(XPens.Black, borderwidth, startPosition, page.Width - borderwidth, startPosition);
            rect = new XRect(borderwidth + 5, startPosition + 1, page.Width, fontHeight);
            gfx.DrawString($"Ansprechpartner", font, XBrushes.Black, rect, XStringFormats.TopLeft);
            rect = new XRect(page.Width / 2 + 5, startPosition + 1, page.Width, fontHeight);
            gfx.DrawString($"{ steel.ContactPerson ?? ""}", font, XBrushes.Black, rect, XStringFormats.TopLeft);

            startPosition += rowHeight;
            gfx.DrawLine(XPens.Black, borderwidth, startPosition, page.Width - borderwidth, startPosition);
            rect = new XRect(borderwidth + 5, startPosition + 1, page.Width, fontHeight);
            gfx.DrawString($"Behälter Nummer *", font, XBrushes.Black, rect, XStringFormats.TopLeft);
            rect = new XRect(page.Width / 2 + 5, startPosition + 1, page.Width, fontHeight);
            gfx.DrawString($"{ steel.ContainerNumber ?? ""}", font, XBrushes.Black, rect, XStringFormats.TopLeft);

            startPosition += rowHeight;
            gfx.DrawLine(XPens.Black, borderwidth, startPosition, page.Width - borderwidth, startPosition);
            rect = new XRect(borderwidth + 5, startPosition + 1, page.Width, fontHeight);
            gfx.DrawString($"Bauteilbezeichnung *", font, XBrushes.Black, rect, XStringFormats.TopLeft);
            rect = new XRect(page.Width / 2 + 5, startPosition + 1, page.Width, fontHeight);
            gfx.DrawString($"{ steel.ComponentName ?? ""}", font, XBrushes.Black, rect, XStringFormats.TopLeft);

            startPosition += rowHeight;
            gfx.DrawLine(XPens.Black, borderwidth, startPosition, page.Width - borderwidth, startPosition);
            rect = new XRect(borderwidth + 5, startPosition + 1, page.Width, fontHeight);
            gfx.DrawString($"Bauteilgewicht (kg)", font, XBrushes.Black, rect, XStringFormats.TopLeft);
            rect = new XRect(page.Width / 2 + 5, startPosition + 1, page.Width, fontHeight);
            gfx.DrawString($"{steel.ComponentWeight ?? ""}", font, XBrushes.Black, rect, XStringFormats.TopLeft);

            startPosition += rowHeight;
            gfx.DrawLine(XPens.Black, borderwidth, startPosition, page.Width - borderwidth, startPosition);
            rect = new XRect(borderwidth + 5, startPosition + 1, page.Width, fontHeight);
            gfx.DrawString($"Abmessung lxbxh (mm):", font, XBrushes.Black, rect, XStringFormats.TopLeft);
            rect = new XRect(page.Width / 2 + 5, startPosition + 1, page.Width, fontHeight);
            // The dimensions are joined with "X". A missing part leaves an empty slot: Length
            // "1200", Breadth null, Height "900" prints "1200XX900".
            gfx.DrawString($"{steel.Length ?? ""}X{steel.Breadth ?? ""}X{steel.Height ?? ""}", font, XBrushes.Black, rect, XStringFormats.TopLeft);

            startPosition += rowHeight;
            gfx.DrawLine(XPens.Black, borderwidth, startPosition, page.Width - borderwidth, startPosition);
            rect = new XRect(borderwidth + 5, startPosition + 1, page.Width, fontHeight);
            gfx.DrawString($"Tara Gewicht (kg)", font, XBrushes.Black, rect, XStringFormats.TopLeft);
            rect = new XRect(page.Width / 2 + 5, startPosition + 1, page.Width, fontHeight);
            gfx.DrawString($"{steel.Tara ?? ""}", font, XBrushes.Black, rect, XStringFormats.TopLeft);

            startPosition += rowHeight;
            gfx.DrawLine(XPens.Black, borderwidth, startPosition, page.Width - borderwidth, startPosition);
            rect = new XRect(borderwidth + 5, startPosition + 1, page.Width, fontHeight);
            gfx.DrawString("Inhalt", font, XBrushes.Black, rect, XStringFormats.TopLeft);
            rect = new XRect(page.Width / 2 + 5, startPosition + 1, page.Width, fontHeight);
            gfx.DrawString($"{steel.Content ?? ""}", font, XBrushes.Black, rect, XStringFormats.TopLeft);

            startPosition += rowHeight;
            gfx.DrawLine(XPens.Black, borderwidth, startPosition, page.Width - borderwidth, startPosition);
            rect = new XRect(borderwidth + 5, startPosition + 1, page.Width, fontHeight);
            gfx.DrawString("Stapelfaktor 1+", font, XBrushes.Black, rect, XStringFormats.TopLeft);
            rect = new XRect(page.Width / 2 + 5, startPosition + 1, page.Width, fontHeight);
            gfx.DrawString($"{steel.BatchFactor ?? ""}", font, XBrushes.Black, rect, XStringFormats.TopLeft);

            startPosition += rowHeight;
            gfx.DrawLine(XPens.Black, borderwidth, startPosition, page.Width - borderwidth, startPosition);
            rect = new XRect(borderwidth + 5, startPosition + 1, page.Width, fontHeight);
            gfx.DrawString("Stapelprinzip", font, XBrushes.Black, rect, XStringFormats.TopLeft);
            rect = new XRect(page.Width / 2 + 5, startPosition + 1, page.Width, fontHeight);
            gfx.DrawString($"{steel.StackingPrinciple ?? ""}", font, XBrushes.Black, rect, XStringFormats.TopLeft);

            startPosition += rowHeight;
            gfx.DrawLine(XPens.Black, borderwidth, startPosition, page.Width - borderwidth, startPosition);
            rect = new XRect(borderwidth + 5, startPosition + 1, page.Width, fontHeight);
            gfx.DrawString("Höhe geklappt:", font, XBrushes.Black, rect, XStringFormats.TopLeft);
            rect = new XRect(page.Width / 2 + 5, startPosition + 1, page.Width, fontHeight);
            gfx.DrawString($"{steel.HeightFolded ?? ""}", font, XBrushes.Black, rect, XStringFormats.TopLeft);

            startPosition += rowHeight;
            gfx.DrawLine(XPens.Black, borderwidth, startPosition, page.Width - borderwidth, startPosition);
            rect = new XRect(borderwidth + 5, startPosition + 1, page.Width, fontHeight);
            gfx.DrawString("Bemerkung:", font, XBrushes.Black, rect, XStringFormats.TopLeft);
            rect = new XRect(page.Width / 2 + 5, startPosition + 1, page.Width, fontHeight);
            gfx.DrawString($"{steel.Comment ?? ""}", font, XBrushes.Black, rect, XStringFormats.TopLeft);

            // The cursor now sits under the fourteenth fixed row, 14 × 18 = 252 points below
            // startTablePosition.
            startPosition += rowHeight;
            // Closing line of the fixed table; it also serves as the top edge of the first extra
            // row.
            gfx.DrawLine(XPens.Black, borderwidth, startPosition, page.Width - borderwidth, startPosition);

            //Draw lines
            gfx.DrawLine(XPens.Black, borderwidth, startTablePosition, borderwidth, startPosition);
            gfx.DrawLine(XPens.Black, page.Width - borderwidth, startTablePosition, page.Width - borderwidth, startPosition);
            // The middle divider at width/2 separates the label column from the value column.
            gfx.DrawLine(XPens.Black, page.Width / 2, startTablePosition, page.Width / 2, startPosition);

            // AdditionalInputsJson holds a JSON array of left/right text pairs. A literal JSON
            // null gives a null list, which the check below skips.
            var inputs = JsonConvert.DeserializeObject<List<RackLog.Models.AdditionalInput>>(steel.AdditionalInputsJson);
            //Draw extra grid
            if (inputs != null && inputs.Count > 0)
            {
                // Extra rows continue the table under the fixed rows. Each one draws its bottom
                // line and its own verticals, and uses the line above (the closing line or the
                // previous row's bottom) as its top edge.
                foreach (var input in inputs)
                {
                    // Check if we need to start a new page
                    if (startPosition > page.Height - 50)
                    {
                        // When the cursor passes 50 points above the bottom, the current context
                        // is released and a new A5 page begins at y 50 without a title box. page
                        // still refers to the first page and supplies width and height, which
                        // match because every page is A5.
                        gfx.Dispose();
                        gfx = null;
                        PdfPage tmpPage = document.AddPage();
                        tmpPage.Size = PageSize.A5;
                        gfx = XGraphics.FromPdfPage(tmpPage);
                        startPosition = 50;
                    }
                    // Left and right texts use the same x positions as the fixed rows, so the
                    // extra rows line up with the table columns.
                    rect = new XRect(borderwidth + 5, startPosition + 1, page.Width, fontHeight);
                    gfx.DrawString($"{input.LeftText ?? ""}", font, XBrushes.Black, rect, XStringFormats.TopLeft);
                    rect = new XRect(page.Width / 2 + 5, startPosition + 1, page.Width, fontHeight);
                    gfx.DrawString($"{input.RightText ?? ""}", font, XBrushes.Black, rect, XStringFormats.TopLeft);

                    // Bottom line of this row; the three verticals below close it on the left,
                    // right and middle.
                    gfx.DrawLine(XPens.Black, borderwidth, startPosition + rowHeight, page.Width - borderwidth, startPosition + rowHeight);

                    gfx.DrawLine(XPens.Black, borderwidth, startPosition, borderwidth, startPosition + rowHeight);
                    gfx.DrawLine(XPens.Black, page.Width - borderwidth, startPosition, page.Width - borderwidth, startPosition + rowHeight);
                    gfx.DrawLine(XPens.Black, page.Width / 2, startPosition, page.Width / 2, startPosition + rowHeight);

                    startPosition += rowHeight;
                }
            }
            gfx.Dispose();
            gfx = null;
        }
        /// <summary>
        /// Generates the fourth page.
        /// </summary>
        private static void GenerateFourthPage(PdfDocument document, User user, SteelDetail steel, SteelProtocol protocol, double fontHeight, XFont boldFont, XFont font, bool isTogether)
        {
            PdfPage page = document.AddPage();
            page.Size = PageSize.A5;
            XGraphics gfx = XGraphics.FromPdfPage(page);
            XTextFormatter tf = new XTextFormatter(gfx);
            // Resolved once for this page; used to estimate how many wrapped lines the log,
            // comment and component texts take.
            ITextMeter textMeter = DependencyService.Resolve<ITextMeter>();

            //Draw Title Box
            double startPosition = DrawTitleBox(gfx, user, steel, protocol, page, fontHeight, boldFont, font);

            // rowHeight is the pitch for the heading and header rows; innerRowOffset is the
            // spacing before and after each comment block under a log row.
            double rowHeight = 18;
            double innerRowOffset = 10;
            double borderwidth = 50;
            //Draw rectangle
            gfx.DrawLine(XPens.Black, borderwidth, startPosition, page.Width - borderwidth, startPosition);
            gfx.DrawLine(XPens.Black, borderwidth, startPosition + rowHeight, page.Width - borderwidth, startPosition + rowHeight);
            gfx.DrawLine(XPens.Black, borderwidth, startPosition, borderwidth, startPosition + rowHeight);
            gfx.DrawLine(XPens.Black, page.Width - borderwidth, startPosition, page.Width - borderwidth, startPosition + rowHeight);

            XRect rect = new XRect(0, startPosition + 2, page.Width, fontHeight);
            gfx.DrawString("ÄNDERUNGS- UND FREIGABEVEREINBARUNGEN", font, XBrushes.Black, rect, XStringFormats.Center);

            // One empty row between the heading box and the table header.
            startPosition += 2 * rowHeight;
            double startTablePosition = startPosition;

            // Header row of the change table: a line at its top and bottom, then the column
            // dividers below.
            gfx.DrawLine(XPens.Black, borderwidth, startPosition, page.Width - borderwidth, startPosition);
            startPosition += rowHeight;
            gfx.DrawLine(XPens.Black, borderwidth, startPosition, page.Width - borderwidth, startPosition);

            //Draw lines
            gfx.DrawLine(XPens.Black, borderwidth, startTablePosition, borderwidth, startPosition);
            // Column dividers over the inner width w1 = width − 100. "Pos" ends at 50 + w1/4 − 50;
            // the other dividers are at w1/2 and 3·w1/4. At width 420 (w1 320) the verticals fall
            // at x 50, 80, 210, 290 and 370.
            gfx.DrawLine(XPens.Black, borderwidth + ((page.Width - 2 * borderwidth) / 4) - 50, startTablePosition, borderwidth + ((page.Width - 2 * borderwidth) / 4) - 50, startPosition);
            gfx.DrawLine(XPens.Black, borderwidth + (2 * (page.Width - 2 * borderwidth) / 4), startTablePosition, borderwidth + (2 * (page.Width - 2 * borderwidth) / 4), startPosition);
            gfx.DrawLine(XPens.Black, borderwidth + (3 * (page.Width - 2 * borderwidth) / 4), startTablePosition, borderwidth + (3 * (page.Width - 2 * borderwidth) / 4), startPosition);
            gfx.DrawLine(XPens.Black, page.Width - borderwidth, startTablePosition, page.Width - borderwidth, startPosition);

            rect = new XRect(borderwidth + 5, startTablePosition + 2, page.Width, fontHeight);
            gfx.DrawString("Pos", font, XBrushes.Black, rect, XStringFormats.TopLeft);
            rect = new XRect(borderwidth + ((page.Width - 2 * borderwidth) / 4) - 50 + 5, startTablePosition + 2, page.Width, fontHeight);
            gfx.DrawString("Änderungen / Maßnahmen", font, XBrushes.Black, rect, XStringFormats.TopLeft);
            rect = new XRect(borderwidth + (2 * (page.Width - 2 * borderwidth) / 4) + 5, startTablePosition + 2, page.Width, fontHeight);
            gfx.DrawString("Verantwortlich", font, XBrushes.Black, rect, XStringFormats.TopLeft);
            rect = new XRect(borderwidth + (3 * (page.Width - 2 * borderwidth) / 4) + 5, startTablePosition + 2, page.Width, fontHeight);
            gfx.DrawString("Termin / erl. bis", font, XBrushes.Black, rect, XStringFormats.TopLeft);

            // One row of space after the header before the first log row.
            startPosition += rowHeight;
            // width2 = w1/2 − 10 is the width for the measure text, which runs across both the Pos
            // and measure columns because log rows have no Pos divider. width3 is for the
            // responsible party, and width4 for comments indented 20. At w1 320 these are 150, 70
            // and 300.
            double width1 = page.Width - 2 * borderwidth;
            double width2 = width1 / 2 - 10;
            double width3 = width1 / 4 - 10;
            double width4 = width1 - 20;

            // A null or empty log list goes straight to the accepted-components grid.
            var logs = protocol.ProtocolLogs;
            if (logs != null && logs.Count > 0)
            {
                foreach (var log in logs)
                {
                    double actionsWidth = textMeter.CalculateWidth(log.DisplayHeading);
                    double resWidth = textMeter.CalculateWidth(log.Responsible);
                    // Lines are estimated as whole multiples of the column width plus one. Height
                    // = lines × 12 + 6 per extra line + 10 padding, using whichever column needs
                    // more lines. Example: a heading measuring 320 and a responsible party
                    // measuring 40 give (int)(320/150)+1 = 3 and 1 lines, so the row is 3×12 + 2×6
                    // + 10 = 58 points.
                    int actionsLines = (int)(actionsWidth / width2) + 1;
                    int resLines = (int)(resWidth / width3) + 1;
                    double tmpRowHeight = (actionsLines > resLines) ? actionsLines * fontHeight + (actionsLines - 1) * 6 + 10 : resLines * fontHeight + (resLines - 1) * 6 + 10;

                    // Check if we need to start a new page
                    if (startPosition + tmpRowHeight > page.Height - 50)
                    {
                        // The check includes the row's own height, so a log row moves to a new
                        // page as a whole. The text formatter is rebuilt because it is bound to
                        // the context that was just disposed.
                        gfx.Dispose();
                        gfx = null;
                        PdfPage tmpPage = document.AddPage();
                        tmpPage.Size = PageSize.A5;
                        gfx = XGraphics.FromPdfPage(tmpPage);
                        tf = new XTextFormatter(gfx);
                        startPosition = 50;
                    }

                    // Draw events
                    startTablePosition = startPosition;
                    // The measure text wraps inside width2 × row height, and the responsible party
                    // inside width3. The target date is one plain line in the last column.
                    rect = new XRect(borderwidth + 5, startTablePosition + 2, width2, tmpRowHeight);
                    tf.DrawString($"{log.DisplayHeading ?? ""}", font, XBrushes.Black, rect, XStringFormats.TopLeft);
                    rect = new XRect(borderwidth + (2 * (page.Width - 2 * borderwidth) / 4) + 5, startTablePosition + 2, width3, tmpRowHeight);
                    tf.DrawString($"{log.Responsible ?? ""}", font, XBrushes.Black, rect, XStringFormats.TopLeft);
                    rect = new XRect(borderwidth + (3 * (page.Width - 2 * borderwidth) / 4) + 5, startTablePosition + 2, page.Width, fontHeight);
                    gfx.DrawString($"{log.TargetDate ?? ""}", font, XBrushes.Black, rect, XStringFormats.TopLeft);

                    // Draw top line
                    gfx.DrawLine(XPens.Black, borderwidth, startPosition, page.Width - borderwidth, startPosition);
                    // The row's top line is at its start and its bottom line at start +
                    // tmpRowHeight. The verticals below leave out the Pos divider so the measure
                    // text can run across it.
                    startPosition = startPosition + tmpRowHeight;

                    // Draw bottom line
                    gfx.DrawLine(XPens.Black, borderwidth, startPosition, page.Width - borderwidth, startPosition);

                    // Draw vertical lines
                    gfx.DrawLine(XPens.Black, borderwidth, startTablePosition, borderwidth, startPosition);
                    // x = 50 + w1/2 and 50 + 3·w1/4, the same positions as the header dividers.
                    gfx.DrawLine(XPens.Black, borderwidth + (2 * width1 / 4), startTablePosition, borderwidth + (2 * width1 / 4), startPosition);
                    gfx.DrawLine(XPens.Black, borderwidth + (3 * width1 / 4), startTablePosition, borderwidth + (3 * width1 / 4), startPosition);
                    gfx.DrawLine(XPens.Black, page.Width - borderwidth, startTablePosition, page.Width - borderwidth, startPosition);

                    //Draw comments
                    var comments = log.CommentsList;
                    // Comments are drawn below the row, outside the table grid and indented 20
                    // points.
                    if (comments != null && comments.Count > 0)
                    {
                        startPosition += innerRowOffset;

                        foreach (var comment in comments)
                        {
                            // Blank or whitespace-only comments are skipped and take no space.
                            if (!string.IsNullOrWhiteSpace(comment.DisplayComments))
                            {
                                double displayHeight = 0;
                                // Height is estimated per '\n'-separated part, and each part
                                // counts at least one line. With width4 300, parts measuring 450
                                // and 100 give 2 and 1 lines, so (24+6+5) + (12+0+5) = 52 points.
                                var strArray = comment.DisplayComments.Split('\n');
                                foreach (string text in strArray)
                                {
                                    int tmpLines = (int)(textMeter.CalculateWidth(text) / width4) + 1;
                                    displayHeight += (tmpLines * fontHeight + (tmpLines - 1) * 6 + 5);
                                }

                                // Check if we need to start a new page
                                if (startPosition + displayHeight > page.Height - 50)
                                {
                                    // A comment block that would end within 50 points of the
                                    // bottom starts on a new page at y 50 instead.
                                    gfx.Dispose();
                                    gfx = null;
                                    PdfPage tmpPage = document.AddPage();
                                    tmpPage.Size = PageSize.A5;
                                    gfx = XGraphics.FromPdfPage(tmpPage);
                                    tf = new XTextFormatter(gfx);
                                    startPosition = 50;
                                }
                                // Rect height equals the estimate; the formatter wraps the full
                                // text, keeping its own line breaks.
                                rect = new XRect(borderwidth + 20, startPosition, width4, displayHeight);
                                tf.DrawString($"{comment.DisplayComments ?? ""}", font, XBrushes.Black, rect, XStringFormats.TopLeft);

                                startPosition += displayHeight + innerRowOffset;
                            }
                        }

                        // Combined mode only: the images of this log's comments follow its texts
                        // in two columns, each captioned "#" plus the comment prefix.
                        if (isTogether)
                        {
                            bool isLeft = true;
                            bool hadLeft = false;
                            bool hadRight = false;

                            for (int index = 0; index < comments.Count; index++)
                            {
                                var comment = comments[index];
                                if (!string.IsNullOrEmpty(comment.ImageBase64String))
                                {
                                    // Check if we need to start a new page
                                    if (startPosition > page.Height - 250)
                                    {
                                        // An image slot needs about 260 points (240 for the image
                                        // plus the caption), so a new page starts once the cursor
                                        // is within 250 of the bottom.
                                        gfx.Dispose();
                                        gfx = null;
                                        PdfPage tmpPage = document.AddPage();
                                        tmpPage.Size = PageSize.A5;
                                        gfx = XGraphics.FromPdfPage(tmpPage);
                                        tf = new XTextFormatter(gfx);
                                        startPosition = 50;
                                    }

                                    // isLeft picks the column, centred on width/4 or on 3·width/4.
                                    // This is the same geometry as the second page's photo grid.
                                    XRect imageRect = isLeft ? new XRect(page.Width / 4 - 90, startPosition, 180, 240) : new XRect(3 * page.Width / 4 - 90, startPosition, 180, 240);
                                    var imageBytesTmp = Convert.FromBase64String(comment.ImageBase64String);
                                    MemoryStream strm = new MemoryStream(imageBytesTmp);
                                    XImage img2 = XImage.FromStream(() => strm);
                                    gfx.DrawImage(img2, imageRect);

                                    // The caption's y is always startPosition + 250 here, because
                                    // this block runs only for comments that have an image. A left
                                    // or right half-width rect centres it under its image.
                                    XRect labelRect = isLeft ? new XRect(0, !string.IsNullOrEmpty(comment.ImageBase64String) ? startPosition + 250 : startPosition, page.Width / 2, fontHeight) : new XRect(page.Width / 2, !string.IsNullOrEmpty(comment.ImageBase64String) ? startPosition + 250 : startPosition, page.Width / 2, fontHeight);

                                    gfx.DrawString($"#{comment.Prefix}", font, XBrushes.Black, labelRect, XStringFormats.Center);

                                    // The column toggles after each image. After a left image the
                                    // cursor stays put so the next image lands to its right; after
                                    // a right image the row is complete and the cursor moves down.
                                    isLeft = !isLeft;
                                    if (isLeft)
                                    {
                                        if ((hadLeft == true && hadRight == true))
                                        {
                                            startPosition += 30;
                                        }
                                        else
                                            startPosition += 290;

                                        hadLeft = false;
                                        hadRight = false;
                                    }
                                }
                            }
                            // An odd number of images leaves a lone left image, and this moves the
                            // cursor past it. With three images, images 1 and 2 share a row and
                            // advance 290 in the loop; image 3 sits on the left and advances 290
                            // here.
                            if (isLeft == false)
                            {
                                startPosition += 290;
                            }

                        }
                    }
                    // 18-point gap before the next log row.
                    startPosition += rowHeight;
                }
            }

            // Check if we need to start a new page
            if (startPosition > page.Height - 50)
            {
                // Keeps the components heading from starting within the bottom 50 points.
                gfx.Dispose();
                gfx = null;
                PdfPage tmpPage = document.AddPage();
                tmpPage.Size = PageSize.A5;
                gfx = XGraphics.FromPdfPage(tmpPage);
                tf = new XTextFormatter(gfx);
                startPosition = 50;
            }

            // Each entry's LeftText and RightText go under the "Bauteilbezeichnung" and "Nummer"
            // headings.
            var inputs = protocol.AcceptedComponents;
            //Draw extra grid for components
            if (inputs != null && inputs.Count > 0)
            {
                //Draw rectangle
                gfx.DrawLine(XPens.Black, borderwidth, startPosition, page.Width - borderwidth, startPosition);
                gfx.DrawLine(XPens.Black, borderwidth, startPosition + rowHeight, page.Width - borderwidth, startPosition + rowHeight);
                gfx.DrawLine(XPens.Black, borderwidth, startPosition, borderwidth, startPosition + rowHeight);
                gfx.DrawLine(XPens.Black, page.Width - borderwidth, startPosition, page.Width - borderwidth, startPosition + rowHeight);

                rect = new XRect(0, startPosition + 2, page.Width, fontHeight);
                gfx.DrawString("verwendete Bauteile bei Abnahme", font, XBrushes.Black, rect, XStringFormats.Center);
                // The column header row follows one empty row below the heading box.
                startPosition += 2 * rowHeight;

                rect = new XRect(borderwidth + 5, startPosition + 1, page.Width, fontHeight);
                tf.DrawString("Bauteilbezeichnung", font, XBrushes.Black, rect, XStringFormats.TopLeft);
                rect = new XRect(page.Width / 2 + 5, startPosition + 1, page.Width, fontHeight);
                tf.DrawString("Nummer", font, XBrushes.Black, rect, XStringFormats.TopLeft);

                gfx.DrawLine(XPens.Black, borderwidth, startPosition, page.Width - borderwidth, startPosition);
                gfx.DrawLine(XPens.Black, borderwidth, startPosition + rowHeight, page.Width - borderwidth, startPosition + rowHeight);
                gfx.DrawLine(XPens.Black, borderwidth, startPosition, borderwidth, startPosition + rowHeight);
                gfx.DrawLine(XPens.Black, page.Width - borderwidth, startPosition, page.Width - borderwidth, startPosition + rowHeight);
                gfx.DrawLine(XPens.Black, page.Width / 2, startPosition, page.Width / 2, startPosition + rowHeight);

                startPosition += 2 * rowHeight;
                // Both columns use width w1/2 (160 at width 420) for the line estimate and for
                // their text rects. The right text starts at width/2 + 5.
                double resWidth = width1 / 2;

                foreach (var input in inputs)
                {
                    double actionsWidth = textMeter.CalculateWidth(input.LeftText);
                    double resWidth1 = textMeter.CalculateWidth(input.RightText);
                    int actionsLines = (int)(actionsWidth / resWidth) + 1;
                    int resLines = (int)(resWidth1 / resWidth) + 1;
                    // Same height formula as the log rows. Example: a name measuring 200 gives
                    // (int)(200/160)+1 = 2 lines, so 24 + 6 + 10 = 40 points.
                    double tmpRowHeight = (actionsLines > resLines) ? actionsLines * fontHeight + (actionsLines - 1) * 6 + 10 : resLines * fontHeight + (resLines - 1) * 6 + 10;

                    // Check if we need to start a new page
                    if (startPosition + tmpRowHeight > page.Height - 50)
                    {
                        gfx.Dispose();
                        gfx = null;
                        PdfPage tmpPage = document.AddPage();
                        tmpPage.Size = PageSize.A5;
                        gfx = XGraphics.FromPdfPage(tmpPage);
                        tf = new XTextFormatter(gfx);
                        startPosition = 50;
                    }
                    rect = new XRect(borderwidth + 5, startPosition + 1, resWidth, tmpRowHeight);
                    tf.DrawString($"{input.LeftText ?? ""}", font, XBrushes.Black, rect, XStringFormats.TopLeft);
                    rect = new XRect(page.Width / 2 + 5, startPosition + 1, resWidth, tmpRowHeight);
                    tf.DrawString($"{input.RightText ?? ""}", font, XBrushes.Black, rect, XStringFormats.TopLeft);

                    // Each component row draws all four borders and the middle divider, so rows
                    // stay boxed even right after a page break.
                    gfx.DrawLine(XPens.Black, borderwidth, startPosition, page.Width - borderwidth, startPosition);
                    gfx.DrawLine(XPens.Black, borderwidth, startPosition + tmpRowHeight, page.Width - borderwidth, startPosition + tmpRowHeight);
                    gfx.DrawLine(XPens.Black, borderwidth, startPosition, borderwidth, startPosition + tmpRowHeight);
                    gfx.DrawLine(XPens.Black, page.Width - borderwidth, startPosition, page.Width - borderwidth, startPosition + tmpRowHeight);
                    gfx.DrawLine(XPens.Black, page.Width / 2, startPosition, page.Width / 2, startPosition + tmpRowHeight);

                    startPosition += tmpRowHeight;
                }
            }

            gfx.Dispose();
            gfx = null;
        }
        /// <summary>
        /// Generates the fifth page.
        /// </summary>
        private static void GenerateFifthPage(PdfDocument document, User user, SteelDetail steel, SteelProtocol protocol, double fontHeight, XFont boldFont, XFont font)
        {
            PdfPage page = document.AddPage();
            page.Size = PageSize.A5;
            XGraphics gfx = XGraphics.FromPdfPage(page);

            // Gallery page, added only in the separate-images mode; it starts under the title box.
            double startPosition = DrawTitleBox(gfx, user, steel, protocol, page, fontHeight, boldFont, font);

            double margin = 50;
            // Null or empty logs leave the gallery page with just its title box.
            var logs = protocol.ProtocolLogs;
            if (logs != null && logs.Count > 0)
            {
                // Flattens the comments of every log in log order; logs with a null comment list
                // add nothing.
                List<Comment> comments = new List<Comment>();
                foreach (var log in logs)
                {
                    if (log.CommentsList != null)
                    {
                        comments.AddRange(log.CommentsList);
                    }
                }

                bool isLeft = true;
                bool hadLeft = false;
                bool hadRight = false;

                // Same two-column placement as the combined mode on the fourth page. Comments
                // without an image are skipped and use no slot. No advance follows an odd last
                // image, since nothing else is drawn on this page.
                for (int index = 0; index < comments.Count; index++)
                {
                    var comment = comments[index];
                    if (!string.IsNullOrEmpty(comment.ImageBase64String))
                    {
                        // Check if we need to start a new page
                        if (startPosition > page.Height - 250)
                        {
                            // Continuation pages have no title box. The gallery resumes at y 50 in
                            // whichever column it had reached.
                            gfx.Dispose();
                            gfx = null;
                            PdfPage tmpPage = document.AddPage();
                            tmpPage.Size = PageSize.A5;
                            gfx = XGraphics.FromPdfPage(tmpPage);
                            startPosition = 50;
                        }

                        XRect imageRect = isLeft ? new XRect(page.Width / 4 - 90, startPosition, 180, 240) : new XRect(3 * page.Width / 4 - 90, startPosition, 180, 240);
                        var imageBytesTmp = Convert.FromBase64String(comment.ImageBase64String);
                        MemoryStream strm = new MemoryStream(imageBytesTmp);
                        XImage img2 = XImage.FromStream(() => strm);
                        gfx.DrawImage(img2, imageRect);

                        XRect labelRect = isLeft ? new XRect(0, !string.IsNullOrEmpty(comment.ImageBase64String) ? startPosition + 250 : startPosition, page.Width / 2, fontHeight) : new XRect(page.Width / 2, !string.IsNullOrEmpty(comment.ImageBase64String) ? startPosition + 250 : startPosition, page.Width / 2, fontHeight);

                        gfx.DrawString($"#{comment.Prefix}", font, XBrushes.Black, labelRect, XStringFormats.Center);

                        isLeft = !isLeft;
                        if (isLeft)
                        {
                            if ((hadLeft == true && hadRight == true))
                            {
                                startPosition += 30;
                            }
                            else
                                startPosition += 290;

                            hadLeft = false;
                            hadRight = false;
                        }
                    }
                }
            }

            gfx.Dispose();
            gfx = null;
        }
        /// <summary>
        /// Generates the sixth page.
        /// </summary>
        private static void GenerateSixthPage(PdfDocument document, User user, SteelDetail steel, SteelProtocol protocol, double fontHeight, XFont boldFont, XFont font)
        {
            PdfPage page = document.AddPage();
            page.Size = PageSize.A5;
            XGraphics gfx = XGraphics.FromPdfPage(page);
            XImage cross = XImage.FromFile("pdfcross.png");
            XImage uncheck = XImage.FromFile("pdfuncheck.png");

            double startPosition = DrawTitleBox(gfx, user, steel, protocol, page, fontHeight, boldFont, font);
            double margin = 10;
            double horizontalMargin = 50;
            XTextFormatter tf = new XTextFormatter(gfx);
            ITextMeter textMeter = DependencyService.Resolve<ITextMeter>();
            // Text width for the three sections: width − 100, which is 320 at width 420.
            var maxWidth = page.Width - 2 * horizontalMargin;

            XRect rect = new XRect(horizontalMargin, startPosition, page.Width, fontHeight);
            gfx.DrawString("Ergebnis:", boldFont, XBrushes.Black, rect, XStringFormats.TopLeft);
            startPosition += fontHeight + margin;
            // Whitespace-only text counts as empty.
            if (!string.IsNullOrWhiteSpace(protocol.ResultComments))
            {
                double maxHeight = 0;
                // Height is estimated per '\n'-separated part: lines = (int)(width / maxWidth) +
                // 1, and height grows by lines×12 + (lines−1)×6 + 5. A single part measuring 500
                // gives 2 lines, so 24 + 6 + 5 = 35 points.
                var resStrArray = protocol.ResultComments.Split('\n');
                foreach (string text in resStrArray)
                {
                    int reqLines = (int)(textMeter.CalculateWidth(text) / maxWidth) + 1;
                    maxHeight += (reqLines * fontHeight + (reqLines - 1) * 6 + 5);
                }
                rect = new XRect(horizontalMargin, startPosition, maxWidth, maxHeight);
                tf.DrawString(protocol.ResultComments, font, XBrushes.Black, rect, XStringFormats.TopLeft);
                startPosition += (maxHeight + margin);
            }
            else
            {
                // An empty section draws an empty string and reserves 50 points, so the next
                // heading keeps a fixed gap.
                rect = new XRect(horizontalMargin, startPosition, maxWidth, 200);
                tf.DrawString("", font, XBrushes.Black, rect, XStringFormats.TopLeft);
                startPosition += 5 * margin;
            }

            rect = new XRect(horizontalMargin, startPosition, page.Width, fontHeight);
            gfx.DrawString("weitere Vorgehensweise:", boldFont, XBrushes.Black, rect, XStringFormats.TopLeft);
            startPosition += fontHeight + margin;
            if (!string.IsNullOrWhiteSpace(protocol.ProceedComments))
            {
                double maxHeight = 0;
                var resStrArray = protocol.ProceedComments.Split('\n');
                foreach (string text in resStrArray)
                {
                    int reqLines = (int)(textMeter.CalculateWidth(text) / maxWidth) + 1;
                    maxHeight += (reqLines * fontHeight + (reqLines - 1) * 6 + 5);
                }
                rect = new XRect(horizontalMargin, startPosition, maxWidth, maxHeight);
                tf.DrawString(protocol.ProceedComments, font, XBrushes.Black, rect, XStringFormats.TopLeft);
                startPosition += (maxHeight + margin);
            }
            else
            {
                rect = new XRect(horizontalMargin, startPosition, page.Width - 2 * horizontalMargin, 200);
                tf.DrawString("", font, XBrushes.Black, rect, XStringFormats.TopLeft);
                startPosition += 5 * margin;
            }

            rect = new XRect(horizontalMargin, startPosition, page.Width, fontHeight);
            gfx.DrawString("Hinweis", boldFont, XBrushes.Black, rect, XStringFormats.TopLeft);
            startPosition += fontHeight + margin;
            if (!string.IsNullOrWhiteSpace(protocol.NoteComments))
            {
                double maxHeight = 0;
                var resStrArray = protocol.NoteComments.Split('\n');
                foreach (string text in resStrArray)
                {
                    int reqLines = (int)(textMeter.CalculateWidth(text) / maxWidth) + 1;
                    maxHeight += (reqLines * fontHeight + (reqLines - 1) * 6 + 5);
                }
                rect = new XRect(horizontalMargin, startPosition, maxWidth, maxHeight);
                tf.DrawString(protocol.NoteComments, font, XBrushes.Black, rect, XStringFormats.TopLeft);
                // The note section is followed by 50 points instead of 10, which separates it from
                // the date line.
                startPosition += (maxHeight + 5 * margin);
            }
            else
            {
                rect = new XRect(horizontalMargin, startPosition, page.Width - 2 * horizontalMargin, 200);
                tf.DrawString(protocol.NoteComments ?? "", font, XBrushes.Black, rect, XStringFormats.TopLeft);
                startPosition += 5 * margin;
            }


            rect = new XRect(horizontalMargin, startPosition, page.Width, fontHeight);
            // Prints the generation date (DateTime.Today), not protocol.TargetDate. It is
            // formatted with App.DateFormat under the current culture.
            gfx.DrawString(DateTime.Today.ToString(App.DateFormat), font, XBrushes.Black, rect, XStringFormats.TopLeft);
            startPosition += fontHeight + margin;
            rect = new XRect(horizontalMargin, startPosition, page.Width, fontHeight);
            gfx.DrawString("(elektronisch erstellt / ohne Unterschrift gültig)", font, XBrushes.Black, rect, XStringFormats.TopLeft);
            gfx.Dispose();
            gfx = null;
        }
        /// <summary>
        /// Generates the seventh page.
        /// </summary>
        private static void GenerateSeventhPage(PdfDocument document, User user, SteelDetail steel, SteelProtocol protocol, double fontHeight, XFont boldFont, XFont font)
        {
            // This page is added only when a participants image exists; otherwise it is skipped
            // and the footer totals count one page fewer.
            if (!string.IsNullOrEmpty(protocol.ParticipantsImageBase64String))
            {
                PdfPage page = document.AddPage();
                page.Size = PageSize.A5;
                XGraphics gfx = XGraphics.FromPdfPage(page);

                double startPosition = DrawTitleBox(gfx, user, steel, protocol, page, fontHeight, boldFont, font);

                double rowHeight = 18;
                double borderwidth = 50;
                //Draw rectangle
                gfx.DrawLine(XPens.Black, borderwidth, startPosition, page.Width - borderwidth, startPosition);
                gfx.DrawLine(XPens.Black, borderwidth, startPosition + rowHeight, page.Width - borderwidth, startPosition + rowHeight);
                gfx.DrawLine(XPens.Black, borderwidth, startPosition, borderwidth, startPosition + rowHeight);
                gfx.DrawLine(XPens.Black, page.Width - borderwidth, startPosition, page.Width - borderwidth, startPosition + rowHeight);

                XRect rect = new XRect(0, startPosition + 2, page.Width, fontHeight);
                gfx.DrawString("eigeladene Teilnehmer", font, XBrushes.Black, rect, XStringFormats.Center);

                // 30 below the box top: the 18-point box plus a 12-point gap.
                startPosition += 30;

                // Image box: x 100, width = width − 200 (220 at width 420), height from the cursor
                // down to 200 above the bottom. With the cursor at 198 on a 595-high page that is
                // 595 − 198 − 200 = 197. The image is drawn into this box.
                XRect imageRect = new XRect(borderwidth + 50, startPosition, page.Width - 2 * borderwidth - 100, page.Height - startPosition - 200);
                var imageBytesTmp = Convert.FromBase64String(protocol.ParticipantsImageBase64String);
                MemoryStream strm = new MemoryStream(imageBytesTmp);
                XImage img2 = XImage.FromStream(() => strm);
                gfx.DrawImage(img2, imageRect);
                gfx.Dispose();
            }
        }
        /// <summary>
        /// Generates the eigth page.
        /// </summary>
        private static void GenerateEigthPage(PdfDocument document, User user, SteelDetail steel, SteelProtocol protocol, double fontHeight, XFont boldFont, XFont font)
        {
            // Same layout as the participants page, using the steel detail's image under a
            // "Bauteilliste" heading; without that image no page is added.
            if (!string.IsNullOrEmpty(steel.ImageBase64String))
            {
                PdfPage page = document.AddPage();
                page.Size = PageSize.A5;
                XGraphics gfx = XGraphics.FromPdfPage(page);

                double startPosition = DrawTitleBox(gfx, user, steel, protocol, page, fontHeight, boldFont, font);

                double rowHeight = 18;
                double borderwidth = 50;
                //Draw rectangle
                gfx.DrawLine(XPens.Black, borderwidth, startPosition, page.Width - borderwidth, startPosition);
                gfx.DrawLine(XPens.Black, borderwidth, startPosition + rowHeight, page.Width - borderwidth, startPosition + rowHeight);
                gfx.DrawLine(XPens.Black, borderwidth, startPosition, borderwidth, startPosition + rowHeight);
                gfx.DrawLine(XPens.Black, page.Width - borderwidth, startPosition, page.Width - borderwidth, startPosition + rowHeight);

                XRect rect = new XRect(0, startPosition + 2, page.Width, fontHeight);
                gfx.DrawString("Bauteilliste", font, XBrushes.Black, rect, XStringFormats.Center);

                startPosition += 30;
                XRect imageRect = new XRect(borderwidth + 50, startPosition, page.Width - 2 * borderwidth - 100, page.Height - startPosition - 200);
                var imageBytesTmp = Convert.FromBase64String(steel.ImageBase64String);
                MemoryStream strm = new MemoryStream(imageBytesTmp);
                XImage img2 = XImage.FromStream(() => strm);
                gfx.DrawImage(img2, imageRect);
                gfx.Dispose();
            }
        }
        /// <summary>
        /// Generates the quality report page.
        /// </summary>
        private static void GenerateQualityReportPage(PdfDocument document, User user, QualityCheck qualityCheck, double fontHeight, XFont boldFont, XFont font)
        {
            PdfPage page = document.AddPage();
            page.Size = PageSize.A5;
            XGraphics gfx = XGraphics.FromPdfPage(page);
            XTextFormatter tf = new XTextFormatter(gfx);
            ITextMeter textMeter = DependencyService.Resolve<ITextMeter>();
            // 11-point regular font, used only for the report-type labels.
            var normalFont = new XFont("Times New Roman", 11, XFontStyle.Regular);
            XImage cross = XImage.FromFile("pdfcross.png");
            XImage uncheck = XImage.FromFile("pdfuncheck.png");
            XImage check = XImage.FromFile("pdfcheck.png");

            // QC pages place a logo at the top right instead of drawing the title box, and content
            // starts at a fixed y of 50.
            DrawLogoForQC(gfx, user, page);
            double startPosition = 50;
            double rowHeight = 18;
            double margin = 10;
            double horizontalMargin = 50;
            double horizontalMargin2 = 50;

            // A null argument becomes an empty check, so every field below reads defaults and the
            // ?? "" fallbacks print empty text.
            if (qualityCheck == null)
            {
                qualityCheck = new QualityCheck();
            }


            XRect rect = new XRect(0, startPosition, page.Width, fontHeight);
            gfx.DrawString("Abnahmeprotokoll für SLT-Behälter Nr.", boldFont, XBrushes.Black, rect, XStringFormats.Center);
            startPosition += fontHeight + 2 * margin;
            rect = new XRect(0, startPosition, page.Width, fontHeight);
            gfx.DrawString(qualityCheck.SltContainerNumber ?? "", boldFont, XBrushes.Black, rect, XStringFormats.Center);
            startPosition += fontHeight + 2 * margin;

            // The title's measured width is reused so the report-type row starts where the centred
            // title begins. Example: width 420 and a measured title of 220 give 50 + (320 − 220)/2
            // = 100.
            var header2Width = textMeter.CalculateWidth("Abnahmeprotokoll für SLT-Behälter Nr.");
            XImage uncheckImage = XImage.FromFile("pdfuncheck.png");
            var prevPosition = horizontalMargin + ((page.Width - 2 * horizontalMargin - header2Width) / 2);
            rect = new XRect(prevPosition, startPosition, 15, 15);
            // ReportType is a string compared with enum member names, so only an exact name match
            // crosses a box; any other value leaves all four unchecked.
            gfx.DrawImage(qualityCheck.ReportType == ReportTypeEnum.Prototyp.ToString() ? cross : uncheckImage, rect);
            // Each option is a 15-point box, a 20-point advance, then a label rect sized to the
            // measured width plus padding. The cursor then moves by that width to the next box.
            prevPosition += 20;
            double position = textMeter.CalculateWidth("Prototyp") + 2;
            rect = new XRect(prevPosition, startPosition, position, fontHeight);
            gfx.DrawString("Prototyp", normalFont, XBrushes.Black, rect, XStringFormats.TopLeft);
            prevPosition += position;
            rect = new XRect(prevPosition, startPosition, 15, 15);
            gfx.DrawImage(qualityCheck.ReportType == ReportTypeEnum.Vorserie.ToString() ? cross : uncheckImage, rect);
            prevPosition += 20;
            position = textMeter.CalculateWidth("Vorserie") + 10;
            rect = new XRect(prevPosition, startPosition, position, fontHeight);
            gfx.DrawString("Vorserie", normalFont, XBrushes.Black, rect, XStringFormats.TopLeft);
            prevPosition += position;
            rect = new XRect(prevPosition, startPosition, 15, 15);
            gfx.DrawImage(qualityCheck.ReportType == ReportTypeEnum.Serie.ToString() ? cross : uncheckImage, rect);
            prevPosition += 20;
            position = textMeter.CalculateWidth("Serie") + 10;
            rect = new XRect(prevPosition, startPosition, position, fontHeight);
            gfx.DrawString("Serie", normalFont, XBrushes.Black, rect, XStringFormats.TopLeft);
            prevPosition += position;
            rect = new XRect(prevPosition, startPosition, 15, 15);
            gfx.DrawImage(qualityCheck.ReportType == ReportTypeEnum.Umbau.ToString() ? cross : uncheckImage, rect);
            prevPosition += 20;
            position = textMeter.CalculateWidth("Umbau");
            rect = new XRect(prevPosition, startPosition, position, fontHeight);
            gfx.DrawString("Umbau", normalFont, XBrushes.Black, rect, XStringFormats.TopLeft);

            // 40 points below the report-type row.
            startPosition += 4 * margin;

            rect = new XRect(horizontalMargin2, startPosition, page.Width, fontHeight);
            gfx.DrawString("Umgebaut durch:", font, XBrushes.Black, rect, XStringFormats.TopLeft);
            // Each value starts 10 points after its measured label, so values follow their labels
            // directly instead of lining up in one column.
            double offset = textMeter.CalculateWidth("Umgebaut durch:") + 10;
            rect = new XRect(horizontalMargin2 + offset, startPosition, page.Width, fontHeight);
            gfx.DrawString(qualityCheck.RebuiltBy ?? "", font, XBrushes.Black, rect, XStringFormats.TopLeft);
            startPosition += fontHeight + margin;
            rect = new XRect(horizontalMargin2, startPosition, page.Width, fontHeight);
            gfx.DrawString("Ort der Prüfung:", font, XBrushes.Black, rect, XStringFormats.TopLeft);
            offset = textMeter.CalculateWidth("Ort der Prüfung:") + 10;
            rect = new XRect(horizontalMargin2 + offset, startPosition, page.Width, fontHeight);
            gfx.DrawString(qualityCheck.Place ?? "", font, XBrushes.Black, rect, XStringFormats.TopLeft);
            startPosition += fontHeight + margin;
            rect = new XRect(horizontalMargin2, startPosition, page.Width, fontHeight);
            gfx.DrawString("Ansprechpartner ALDATO:", font, XBrushes.Black, rect, XStringFormats.TopLeft);
            offset = textMeter.CalculateWidth("Ansprechpartner ALDATO:") + 10;
            rect = new XRect(horizontalMargin2 + offset, startPosition, page.Width, fontHeight);
            gfx.DrawString(qualityCheck.ContactPerson ?? "", font, XBrushes.Black, rect, XStringFormats.TopLeft);
            startPosition += fontHeight + margin;
            rect = new XRect(horizontalMargin2, startPosition, page.Width, fontHeight);
            gfx.DrawString("Prüfdatum:", font, XBrushes.Black, rect, XStringFormats.TopLeft);
            offset = textMeter.CalculateWidth("Prüfdatum:") + 10;
            rect = new XRect(horizontalMargin2 + offset, startPosition, page.Width, fontHeight);
            gfx.DrawString(qualityCheck.ReportDate ?? "", font, XBrushes.Black, rect, XStringFormats.TopLeft);
            startPosition += fontHeight + 3 * margin;
            rect = new XRect(horizontalMargin2, startPosition, page.Width, fontHeight);
            // Annex checklist, each box set from the data: A1 by a flag, A2 when the part-number
            // list has entries, A3 by a flag, A4 when the defect comments contain non-whitespace
            // text.
            gfx.DrawString("Anhang:", boldFont, XBrushes.Black, rect, XStringFormats.TopLeft);
            startPosition += fontHeight + 5;
            rect = new XRect(horizontalMargin2, startPosition, 15, 15);
            gfx.DrawImage(qualityCheck.IsA1Captured ? cross : uncheck, rect);
            rect = new XRect(horizontalMargin2 + 20, startPosition, page.Width, fontHeight);
            gfx.DrawString("A1: Bild des Ladungsträgers", font, XBrushes.Black, rect, XStringFormats.TopLeft);
            startPosition += fontHeight + 5;
            rect = new XRect(horizontalMargin2, startPosition, 15, 15);
            // For a null list, ?.Count is null and null > 0 is false, so the box stays unchecked.
            gfx.DrawImage(qualityCheck.A2PartNumberList?.Count > 0 ? cross : uncheck, rect);
            rect = new XRect(horizontalMargin2 + 20, startPosition, page.Width, fontHeight);
            gfx.DrawString("A2: Liste der Sachnummern, die in dem SLT transportiert werden können", font, XBrushes.Black, rect, XStringFormats.TopLeft);
            startPosition += fontHeight + 5;
            rect = new XRect(horizontalMargin2, startPosition, 15, 15);
            gfx.DrawImage(qualityCheck.IsA3Captured ? cross : uncheck, rect);
            rect = new XRect(horizontalMargin2 + 20, startPosition, page.Width, fontHeight);
            gfx.DrawString("A3: Prüfung Typenschild und Schablonierung", font, XBrushes.Black, rect, XStringFormats.TopLeft);
            startPosition += fontHeight + 5;
            rect = new XRect(horizontalMargin2, startPosition, 15, 15);
            gfx.DrawImage(!string.IsNullOrWhiteSpace(qualityCheck.A4Comments) ? cross : uncheck, rect);
            rect = new XRect(horizontalMargin2 + 20, startPosition, page.Width, fontHeight);
            gfx.DrawString("A4: Darstellung und Beschreibung von Mängeln", font, XBrushes.Black, rect, XStringFormats.TopLeft);
            startPosition += fontHeight + 3 * margin;
            rect = new XRect(horizontalMargin2, startPosition, page.Width, fontHeight);
            gfx.DrawString("Behälterverwendung in den Werken:", boldFont, XBrushes.Black, rect, XStringFormats.TopLeft);
            startPosition += fontHeight + 5;
            // Horizontal cursor for the factory row. Boxes and names flow left to right, each name
            // advancing by its measured width plus 5.
            double startPosition2 = horizontalMargin2;
            rect = new XRect(startPosition2, startPosition, 15, 15);
            gfx.DrawImage(qualityCheck.IsMunich ? cross : uncheck, rect);
            startPosition2 += 20;
            position = textMeter.CalculateWidth("München") + 5;
            rect = new XRect(startPosition2, startPosition, position, fontHeight);
            gfx.DrawString("München", font, XBrushes.Black, rect, XStringFormats.TopLeft);
            startPosition2 += position;
            rect = new XRect(startPosition2, startPosition, 15, 15);
            gfx.DrawImage(qualityCheck.IsSalzgitter ? cross : uncheck, rect);
            startPosition2 += 20;
            position = textMeter.CalculateWidth("Salzgitter") + 5;
            rect = new XRect(startPosition2, startPosition, position, fontHeight);
            gfx.DrawString("Salzgitter", font, XBrushes.Black, rect, XStringFormats.TopLeft);
            startPosition2 += position;
            rect = new XRect(startPosition2, startPosition, 15, 15);
            gfx.DrawImage(qualityCheck.IsKrakow ? cross : uncheck, rect);
            startPosition2 += 20;
            position = textMeter.CalculateWidth("Krakau") + 5;
            rect = new XRect(startPosition2, startPosition, position, fontHeight);
            gfx.DrawString("Krakau", font, XBrushes.Black, rect, XStringFormats.TopLeft);
            startPosition2 += position;
            rect = new XRect(startPosition2, startPosition, 15, 15);
            gfx.DrawImage(qualityCheck.IsSteyr ? cross : uncheck, rect);
            startPosition2 += 20;
            position = textMeter.CalculateWidth("Steyr") + 5;
            rect = new XRect(startPosition2, startPosition, position, fontHeight);
            gfx.DrawString("Steyr", font, XBrushes.Black, rect, XStringFormats.TopLeft);
            startPosition2 += position;
            rect = new XRect(startPosition2, startPosition, 15, 15);
            gfx.DrawImage(qualityCheck.IsOtherFactory ? cross : uncheck, rect);
            startPosition2 += 20;
            rect = new XRect(startPosition2, startPosition, page.Width, fontHeight);
            // Shows the free-text factory name, or a dotted fill-in line when it is empty.
            gfx.DrawString(!string.IsNullOrWhiteSpace(qualityCheck.OtherFactory) ? qualityCheck.OtherFactory : ".........................", font, XBrushes.Black, rect, XStringFormats.TopLeft);
            startPosition += fontHeight + 4 * margin;

            // Column edges are in twelfths of the inner width (width − 100), with dividers at
            // 4/12, 5/12, 6/12, 7/12 and 8/12. That gives a 4/12 feature column, four 1/12
            // checkbox columns and a 4/12 remark column. At width 420 a twelfth is about 26.7, so
            // the dividers fall near x 157, 183, 210, 237 and 263.
            double resWidth = 4 * (page.Width - 2 * horizontalMargin2) / 12;
            double resWidth1 = 5 * (page.Width - 2 * horizontalMargin2) / 12;
            double resWidth2 = 6 * (page.Width - 2 * horizontalMargin2) / 12;
            double resWidth3 = 7 * (page.Width - 2 * horizontalMargin2) / 12;
            double resWidth4 = 8 * (page.Width - 2 * horizontalMargin2) / 12;
            double resWidth5 = 4 * (page.Width - 2 * horizontalMargin2) / 12;
            double resWidth6 = 1 * (page.Width - 2 * horizontalMargin2) / 12;
            double resWidth7 = 4 * (page.Width - 2 * horizontalMargin2) / 12;
            // Header row height 3×12 + 20 = 56 points, enough for three 12-point lines when the
            // headings wrap inside the narrow 1/12 columns.
            double tableHeight = 3 * fontHeight + 2 * margin;

            double startTablePosition = startPosition;

            gfx.DrawLine(XPens.Black, horizontalMargin2, startPosition, page.Width - horizontalMargin, startPosition);
            startPosition += tableHeight;
            gfx.DrawLine(XPens.Black, horizontalMargin2, startPosition, page.Width - horizontalMargin, startPosition);

            //Draw lines
            gfx.DrawLine(XPens.Black, horizontalMargin2, startTablePosition, horizontalMargin2, startPosition);
            gfx.DrawLine(XPens.Black, horizontalMargin2 + resWidth, startTablePosition, horizontalMargin2 + resWidth, startPosition);
            gfx.DrawLine(XPens.Black, horizontalMargin2 + resWidth1, startTablePosition, horizontalMargin2 + resWidth1, startPosition);
            gfx.DrawLine(XPens.Black, horizontalMargin2 + resWidth2, startTablePosition, horizontalMargin2 + resWidth2, startPosition);
            gfx.DrawLine(XPens.Black, horizontalMargin2 + resWidth3, startTablePosition, horizontalMargin2 + resWidth3, startPosition);
            gfx.DrawLine(XPens.Black, horizontalMargin2 + resWidth4, startTablePosition, horizontalMargin2 + resWidth4, startPosition);
            gfx.DrawLine(XPens.Black, page.Width - horizontalMargin2, startTablePosition, page.Width - horizontalMargin2, startPosition);

            rect = new XRect(horizontalMargin2 + 5, startTablePosition + 2, resWidth5, fontHeight);
            tf.DrawString("Merkmal", boldFont, XBrushes.Black, rect, XStringFormats.TopLeft);
            rect = new XRect(horizontalMargin2 + resWidth + 5, startTablePosition + 2, resWidth6, tableHeight);
            tf.DrawString("i. O.", boldFont, XBrushes.Black, rect, XStringFormats.TopLeft);
            rect = new XRect(horizontalMargin2 + resWidth1 + 5, startTablePosition + 2, resWidth6, tableHeight);
            tf.DrawString("Nicht i. O.", boldFont, XBrushes.Black, rect, XStringFormats.TopLeft);
            rect = new XRect(horizontalMargin2 + resWidth2 + 5, startTablePosition + 2, resWidth6, tableHeight);
            tf.DrawString("Nicht bewe rtbar", boldFont, XBrushes.Black, rect, XStringFormats.TopLeft);
            rect = new XRect(horizontalMargin2 + resWidth3 + 5, startTablePosition + 2, resWidth6, tableHeight);
            tf.DrawString("Nicht rel.", boldFont, XBrushes.Black, rect, XStringFormats.TopLeft);
            rect = new XRect(horizontalMargin2 + resWidth4 + 5, startTablePosition + 2, resWidth7, tableHeight);
            tf.DrawString("Bemerkung", boldFont, XBrushes.Black, rect, XStringFormats.TopLeft);

            // 10 points between the header row and the first section name.
            startPosition += margin;
            var sections = qualityCheck.FeatureList;
            if (sections != null && sections.Count > 0)
            {
                // From here the local font height is 10. It sets the section heading rects, the
                // later block spacing and the size passed to the annex pages. It stays 12 when the
                // feature list is null or empty, so spacing from here on differs between those two
                // cases.
                fontHeight = 10;
                foreach (var section in sections)
                {
                    // Sections without metrics are skipped entirely, heading included.
                    if (section.MetricList != null && section.MetricList.Count > 0)
                    {
                        // Start a new page?
                        if (startPosition > page.Height - 50)
                        {
                            // These break checks compare only the cursor, not the height of the
                            // section or row about to be drawn.
                            gfx.Dispose();
                            gfx = null;
                            PdfPage tmpPage = document.AddPage();
                            tmpPage.Size = PageSize.A5;
                            gfx = XGraphics.FromPdfPage(tmpPage);
                            tf = new XTextFormatter(gfx);
                            startPosition = 50;
                        }

                        rect = new XRect(0, startPosition, page.Width, fontHeight);
                        // The section name is centred across the full width, in bold, above its
                        // rows.
                        gfx.DrawString(section.FeatureName ?? "", boldFont, XBrushes.Black, rect, XStringFormats.Center);
                        startPosition += fontHeight + margin;

                        foreach (var metric in section.MetricList)
                        {
                            // Start a new page?
                            if (startPosition > page.Height - 50)
                            {
                                gfx.Dispose();
                                gfx = null;
                                PdfPage tmpPage = document.AddPage();
                                tmpPage.Size = PageSize.A5;
                                gfx = XGraphics.FromPdfPage(tmpPage);
                                tf = new XTextFormatter(gfx);
                                startPosition = 50;
                            }

                            // Top of the row. Text and boxes are drawn first; the borders follow
                            // once the row height is known.
                            double startTablePosition1 = startPosition;

                            rect = new XRect(horizontalMargin2 + 5, startPosition + 5, resWidth5, 200);
                            // CustomMetricName is used only when MetricName is null or empty.
                            tf.DrawString(String.IsNullOrEmpty(metric.MetricName) ? metric.CustomMetricName ?? "" : metric.MetricName, font, XBrushes.Black, rect, XStringFormats.TopLeft);
                            rect = new XRect(horizontalMargin2 + resWidth + 5, startPosition + 5, 15, 15);
                            // The four flags are independent, so no box, one box or several boxes
                            // can be crossed.
                            XImage image = metric.IsOk ? cross : uncheck;
                            gfx.DrawImage(image, rect);
                            rect = new XRect(horizontalMargin2 + resWidth1 + 5, startPosition + 5, 15, 15);
                            image = metric.IsNotOk ? cross : uncheck;
                            gfx.DrawImage(image, rect);
                            rect = new XRect(horizontalMargin2 + resWidth2 + 5, startPosition + 5, 15, 15);
                            image = metric.IsNotAccessible ? cross : uncheck;
                            gfx.DrawImage(image, rect);
                            rect = new XRect(horizontalMargin2 + resWidth3 + 5, startPosition + 5, 15, 15);
                            image = metric.IsNotRel ? cross : uncheck;
                            gfx.DrawImage(image, rect);
                            rect = new XRect(horizontalMargin2 + resWidth4 + 5, startPosition + 5, resWidth7, 200);
                            tf.DrawString(metric.Comments ?? "", font, XBrushes.Black, rect, XStringFormats.TopLeft);

                            // The row height comes from whichever of name and remark measures
                            // wider. Both columns are 4/12 wide, so the wider text needs at least
                            // as many lines. Each line takes 18 points, plus 10 between lines and
                            // 10 padding. Example: a name of 250 in a column of about 106.7 gives
                            // (int)(2.34)+1 = 3 lines, so 54 + 20 + 10 = 84. With all three texts
                            // null the row is 28 points.
                            if (metric.MetricName != null || metric.CustomMetricName != null || metric.Comments != null)
                            {
                                // Measures MetricName when it is non-empty, otherwise
                                // CustomMetricName, matching the text drawn.
                                double width1 = !string.IsNullOrEmpty(metric.MetricName) ? textMeter.CalculateWidth(metric.MetricName) : textMeter.CalculateWidth(metric.CustomMetricName);
                                double width2 = textMeter.CalculateWidth(metric.Comments);
                                if (width1 > width2)
                                {
                                    double actionsLines1 = (int)(width1 / resWidth5) + 1;
                                    startPosition += actionsLines1 * rowHeight + (actionsLines1 - 1) * margin + margin;
                                }
                                else
                                {
                                    double actionsLines2 = (int)(width2 / resWidth7) + 1;
                                    startPosition += actionsLines2 * rowHeight + (actionsLines2 - 1) * margin + margin;
                                }
                            }
                            else
                                startPosition += rowHeight + margin;

                            // Borders of the finished row: top, bottom, both outer edges and all
                            // five inner dividers, at the header's x positions.
                            gfx.DrawLine(XPens.Black, horizontalMargin2, startTablePosition1, page.Width - horizontalMargin2, startTablePosition1);
                            gfx.DrawLine(XPens.Black, horizontalMargin2, startPosition, page.Width - horizontalMargin2, startPosition);
                            gfx.DrawLine(XPens.Black, horizontalMargin2, startTablePosition1, horizontalMargin2, startPosition);
                            gfx.DrawLine(XPens.Black, horizontalMargin2 + resWidth, startTablePosition1, horizontalMargin2 + resWidth, startPosition);
                            gfx.DrawLine(XPens.Black, horizontalMargin2 + resWidth1, startTablePosition1, horizontalMargin2 + resWidth1, startPosition);
                            gfx.DrawLine(XPens.Black, horizontalMargin2 + resWidth2, startTablePosition1, horizontalMargin2 + resWidth2, startPosition);
                            gfx.DrawLine(XPens.Black, horizontalMargin2 + resWidth3, startTablePosition1, horizontalMargin2 + resWidth3, startPosition);
                            gfx.DrawLine(XPens.Black, horizontalMargin2 + resWidth4, startTablePosition1, horizontalMargin2 + resWidth4, startPosition);
                            gfx.DrawLine(XPens.Black, page.Width - horizontalMargin2, startTablePosition1, page.Width - horizontalMargin2, startPosition);
                        }

                        // 10 points after each section, and another 10 after all sections.
                        startPosition += margin;
                    }
                }

                startPosition += margin;
            }

            // Start a new page?
            if (startPosition > page.Height - 50)
            {
                // The same break check comes before each block below. It looks only at the current
                // cursor, so a block starting just above the limit is drawn whole on the current
                // page.
                gfx.Dispose();
                gfx = null;
                PdfPage tmpPage = document.AddPage();
                tmpPage.Size = PageSize.A5;
                gfx = XGraphics.FromPdfPage(tmpPage);
                tf = new XTextFormatter(gfx);
                startPosition = 50;
            }
            rect = new XRect(horizontalMargin2, startPosition, page.Width, 200);
            tf.DrawString("Es wurden Abweichungen/ Mängel festgestellt:", boldFont, XBrushes.Black, rect, XStringFormats.TopLeft);
            startPosition += rowHeight + margin;

            // Start a new page?
            if (startPosition > page.Height - 50)
            {
                gfx.Dispose();
                gfx = null;
                PdfPage tmpPage = document.AddPage();
                tmpPage.Size = PageSize.A5;
                gfx = XGraphics.FromPdfPage(tmpPage);
                tf = new XTextFormatter(gfx);
                startPosition = 50;
            }

            double startPosition1 = horizontalMargin2;
            rect = new XRect(startPosition1, startPosition, 15, 15);
            // DefectFound is a string compared with Response member names. "nein" comes first and
            // is crossed for No; the second box is crossed for Yes.
            gfx.DrawImage(qualityCheck.DefectFound == Response.No.ToString() ? cross : uncheck, rect);
            startPosition1 += 25;
            rect = new XRect(startPosition1, startPosition, page.Width, 200);
            tf.DrawString("nein", font, XBrushes.Black, rect, XStringFormats.TopLeft);
            startPosition1 += textMeter.CalculateWidth("nein") + 10;
            rect = new XRect(startPosition1, startPosition, 15, 15);
            gfx.DrawImage(qualityCheck.DefectFound == Response.Yes.ToString() ? cross : uncheck, rect);
            startPosition1 += 25;
            rect = new XRect(startPosition1, startPosition, page.Width, 200);
            tf.DrawString("ja (Beschreibung im Anhang)", font, XBrushes.Black, rect, XStringFormats.TopLeft);

            // The advance uses the local fontHeight (10 or 12, as set above) plus 50.
            startPosition += fontHeight + 5 * margin;

            // Start a new page?
            if (startPosition > page.Height - 50)
            {
                gfx.Dispose();
                gfx = null;
                PdfPage tmpPage = document.AddPage();
                tmpPage.Size = PageSize.A5;
                gfx = XGraphics.FromPdfPage(tmpPage);
                tf = new XTextFormatter(gfx);
                startPosition = 50;
            }

            rect = new XRect(horizontalMargin2, startPosition, page.Width, 200);
            tf.DrawString("Das vorgestellte Muster wurde akzeptiert:", boldFont, XBrushes.Black, rect, XStringFormats.TopLeft);
            startPosition += rowHeight + margin;

            // Start a new page?
            if (startPosition > page.Height - 50)
            {
                gfx.Dispose();
                gfx = null;
                PdfPage tmpPage = document.AddPage();
                tmpPage.Size = PageSize.A5;
                gfx = XGraphics.FromPdfPage(tmpPage);
                tf = new XTextFormatter(gfx);
                startPosition = 50;
            }
            startPosition1 = horizontalMargin2;
            rect = new XRect(startPosition1, startPosition, 15, 15);
            // SampleAccepted picks one of three boxes by name: Yes, No or WithRestrictions. Each
            // label moves the cursor past the box by its measured width plus 10.
            gfx.DrawImage(qualityCheck.SampleAccepted == Response.Yes.ToString() ? cross : uncheck, rect);
            startPosition1 += 25;
            rect = new XRect(startPosition1, startPosition, page.Width, 200);
            tf.DrawString("ja", font, XBrushes.Black, rect, XStringFormats.TopLeft);
            startPosition1 += textMeter.CalculateWidth("ja") + 10;
            rect = new XRect(startPosition1, startPosition, 15, 15);
            gfx.DrawImage(qualityCheck.SampleAccepted == Response.No.ToString() ? cross : uncheck, rect);
            startPosition1 += 25;
            rect = new XRect(startPosition1, startPosition, page.Width, 200);
            tf.DrawString("nein (siehe Anhang A3)", font, XBrushes.Black, rect, XStringFormats.TopLeft);
            startPosition1 += (textMeter.CalculateWidth("nein (siehe Anhang A3)") + 10);
            rect = new XRect(startPosition1, startPosition, 15, 15);
            gfx.DrawImage(qualityCheck.SampleAccepted == Response.WithRestrictions.ToString() ? cross : uncheck, rect);
            startPosition1 += 25;
            rect = new XRect(startPosition1, startPosition, page.Width, 200);
            tf.DrawString("mit Einschränkungen (siehe Anhang A3)", font, XBrushes.Black, rect, XStringFormats.TopLeft);
            startPosition += fontHeight + 3 * margin;

            // Start a new page?
            if (startPosition > page.Height - 50)
            {
                gfx.Dispose();
                gfx = null;
                PdfPage tmpPage = document.AddPage();
                tmpPage.Size = PageSize.A5;
                gfx = XGraphics.FromPdfPage(tmpPage);
                tf = new XTextFormatter(gfx);
                startPosition = 50;
            }
            startPosition1 = horizontalMargin2;
            rect = new XRect(startPosition1, startPosition, 15, 15);
            gfx.DrawImage(qualityCheck.IsResubmissionAgreed ? cross : uncheck, rect);
            startPosition1 += 20;
            rect = new XRect(startPosition1, startPosition, page.Width, fontHeight);
            gfx.DrawString("Wiedervorlage des angepassten Behälters wurde nicht vereinbart.", font, XBrushes.Black, rect, XStringFormats.TopLeft);
            startPosition += fontHeight + 2 * margin;

            // Start a new page?
            if (startPosition > page.Height - 50)
            {
                gfx.Dispose();
                gfx = null;
                PdfPage tmpPage = document.AddPage();
                tmpPage.Size = PageSize.A5;
                gfx = XGraphics.FromPdfPage(tmpPage);
                tf = new XTextFormatter(gfx);
                startPosition = 50;
            }
            startPosition1 = horizontalMargin2;
            rect = new XRect(startPosition1, startPosition, 15, 15);
            gfx.DrawImage(qualityCheck.IsResubmissionFilled ? cross : uncheck, rect);
            startPosition1 += 20;
            rect = new XRect(startPosition1, startPosition, page.Width, fontHeight);
            // ResubmissionOn and ResubmissionWith are put into the sentence as they are; null
            // values leave empty slots.
            gfx.DrawString($"Wiedervorlage des angepassten Behälters am {qualityCheck.ResubmissionOn} mit {qualityCheck.ResubmissionWith}", font, XBrushes.Black, rect, XStringFormats.TopLeft);
            startPosition += fontHeight + 3 * margin;

            // Start a new page?
            if (startPosition > page.Height - 50)
            {
                gfx.Dispose();
                gfx = null;
                PdfPage tmpPage = document.AddPage();
                tmpPage.Size = PageSize.A5;
                gfx = XGraphics.FromPdfPage(tmpPage);
                tf = new XTextFormatter(gfx);
                startPosition = 50;
            }
            string paragraph1 = "Diese Abnahme beschränkt sich auf Umfang, Zeit und Ort der Inspektion. Sie entlässt den Lieferanten / Hersteller nicht aus der Pflicht, vertragsgemäß und mängelfrei zu liefern.";
            // Height estimate for the fixed disclaimer: lines = (int)(width / inner width) + 1,
            // height = lines × fontHeight + (lines − 1) × 10. A measured 900 with an inner width
            // of 320 gives 3 lines; at font height 10 that is 30 + 20 = 50, followed by 20 more
            // points of spacing.
            double textWidth = textMeter.CalculateWidth(paragraph1);
            int textLines = (int)(textWidth / (page.Width - 2 * horizontalMargin2)) + 1;
            double requiredHeight = textLines * fontHeight + (textLines - 1) * margin;
            rect = new XRect(horizontalMargin2, startPosition, page.Width - 2 * horizontalMargin2, 200);
            tf.DrawString(paragraph1, font, XBrushes.Black, rect, XStringFormats.TopLeft);
            startPosition += requiredHeight + 2 * margin;

            // Start a new page?
            if (startPosition > page.Height - 50)
            {
                gfx.Dispose();
                gfx = null;
                PdfPage tmpPage = document.AddPage();
                tmpPage.Size = PageSize.A5;
                gfx = XGraphics.FromPdfPage(tmpPage);
                tf = new XTextFormatter(gfx);
                startPosition = 50;
            }

            rect = new XRect(horizontalMargin2, startPosition, page.Width - 2 * horizontalMargin2, fontHeight);
            tf.DrawString("Bemerkung:", boldFont, XBrushes.Black, rect, XStringFormats.TopLeft);
            startPosition += fontHeight + margin;
            // Same estimate for the free-text remark. The drawing rect is 200 high either way;
            // only the cursor uses the estimate.
            textWidth = textMeter.CalculateWidth(qualityCheck.Comments);
            textLines = (int)(textWidth / (page.Width - 2 * horizontalMargin2)) + 1;
            requiredHeight = textLines * fontHeight + (textLines - 1) * margin;
            rect = new XRect(horizontalMargin2, startPosition, page.Width - 2 * horizontalMargin2, 200);
            tf.DrawString(qualityCheck.Comments ?? "", font, XBrushes.Black, rect, XStringFormats.TopLeft);
            startPosition += requiredHeight + 2 * margin;

            // Start a new page?
            if (startPosition > page.Height - 50)
            {
                gfx.Dispose();
                gfx = null;
                PdfPage tmpPage = document.AddPage();
                tmpPage.Size = PageSize.A5;
                gfx = XGraphics.FromPdfPage(tmpPage);
                tf = new XTextFormatter(gfx);
                startPosition = 50;
            }
            rect = new XRect(horizontalMargin2, startPosition, page.Width - 2 * horizontalMargin2, 200);
            // Closing sentence of the main report. The context is released before the annex
            // helpers add their own pages.
            tf.DrawString("Gibt es innerhalb zwei Wochen nach Erhalt des Protokolls keine Reklamationen gilt es als angenommen.", boldFont, XBrushes.Black, rect, XStringFormats.TopLeft);
            gfx.Dispose();
            gfx = null;

            // Annex pages A1–A4 are always appended in this order, one page each, even when their
            // content is empty. They receive the local fontHeight, which may have been reduced to
            // 10.
            GenerateQualityReportA1Page(document, user, qualityCheck, fontHeight, boldFont, font);
            GenerateQualityReportA2Page(document, user, qualityCheck, fontHeight, boldFont, font);
            GenerateQualityReportA3Page(document, user, qualityCheck, fontHeight, boldFont, font);
            GenerateQualityReportA4Page(document, user, qualityCheck, fontHeight, boldFont, font);
        }

        /// <summary>
        /// Annex A1: logo, bold heading at y 50, then the photo drawn into a box from x 100, width
        /// − 200 wide, reaching down to 200 above the bottom. Without a photo the page carries only
        /// the heading and logo.
        /// </summary>
        private static void GenerateQualityReportA1Page(PdfDocument document, User user, QualityCheck qualityCheck, double fontHeight, XFont boldFont, XFont font)
        {
            PdfPage page = document.AddPage();
            page.Size = PageSize.A5;
            XGraphics gfx = XGraphics.FromPdfPage(page);
            XTextFormatter tf = new XTextFormatter(gfx);
            ITextMeter textMeter = DependencyService.Resolve<ITextMeter>();
            var normalFont = new XFont("Times New Roman", 11, XFontStyle.Regular);

            DrawLogoForQC(gfx, user, page);
            double startPosition = 50;
            double margin = 10;
            double horizontalMargin = 50;

            XRect rect = new XRect(horizontalMargin, startPosition, page.Width, fontHeight);
            gfx.DrawString("Anhang A1: Bild des Ladungsträgers", boldFont, XBrushes.Black, rect, XStringFormats.TopLeft);
            // With fontHeight 12 the image starts at 50 + 12 + 30 = 92; on a 595-high page its box
            // is 595 − 92 − 200 = 303 tall.
            startPosition += fontHeight + 3 * margin;

            if (!string.IsNullOrEmpty(qualityCheck.A1ImageBase64String))
            {
                XRect imageRect = new XRect(horizontalMargin + 50, startPosition, page.Width - 2 * horizontalMargin - 100, page.Height - startPosition - 200);
                var imageBytesTmp = Convert.FromBase64String(qualityCheck.A1ImageBase64String);
                MemoryStream strm = new MemoryStream(imageBytesTmp);
                XImage img2 = XImage.FromStream(() => strm);

                gfx.DrawImage(img2, imageRect);
            }

            gfx.Dispose();
            gfx = null;
        }

        /// <summary>
        /// Annex A2: part-number table in the left half of the page, with a header row and one
        /// 20-point row per entry, limited to the rows that fit above the bottom margin.
        /// </summary>
        private static void GenerateQualityReportA2Page(PdfDocument document, User user, QualityCheck qualityCheck, double fontHeight, XFont boldFont, XFont font)
        {
            PdfPage page = document.AddPage();
            page.Size = PageSize.A5;
            XGraphics gfx = XGraphics.FromPdfPage(page);
            XTextFormatter tf = new XTextFormatter(gfx);
            ITextMeter textMeter = DependencyService.Resolve<ITextMeter>();
            var normalFont = new XFont("Times New Roman", 11, XFontStyle.Regular);
            XImage uncheck = XImage.FromFile("pdfuncheck.png");

            DrawLogoForQC(gfx, user, page);
            double startPosition = 50;
            double rowHeight = 18;
            double margin = 10;
            double horizontalMargin = 50;

            // The heading rect is 60 narrower than the text width and 200 high, so the long
            // heading wraps. The table starts 50 below its top however many lines the heading
            // takes.
            XRect rect = new XRect(horizontalMargin, startPosition, page.Width - 2 * horizontalMargin - 60, 200);
            tf.DrawString("Anhang A2: Liste der Sachnummern, die in dem SLT transportiert werden können", boldFont, XBrushes.Black, rect, XStringFormats.TopLeft);
            startPosition += 5 * margin;

            // Table width is half the inner width minus 10 (150 at width 420). It is split into a
            // part-number column of half minus 20 (55) and a check column of half plus 20 (95).
            double resWidth = (page.Width - 2 * horizontalMargin) / 2 - 10;
            double resWidth1 = resWidth / 2 - 20;
            double resWidth2 = resWidth / 2 + 20;
            double startPosition2 = horizontalMargin;
            double startTablePosition = startPosition;

            if (qualityCheck == null)
            {
                qualityCheck = new QualityCheck();
            }

            rect = new XRect(startPosition2 + 5, startPosition + 5, resWidth1, fontHeight);
            gfx.DrawString("Sachnummer", boldFont, XBrushes.Black, rect, XStringFormats.TopLeft);
            rect = new XRect(startPosition2 + resWidth1 + 5, startPosition + 5, resWidth2, fontHeight);
            gfx.DrawString("Mit Bauteil geprüft*)", boldFont, XBrushes.Black, rect, XStringFormats.TopLeft);
            // Header row height is fontHeight + 15: 27 at 12, 25 at 10.
            startPosition += fontHeight + margin + 5;

            startPosition2 = horizontalMargin;
            gfx.DrawLine(XPens.Black, startPosition2, startTablePosition, startPosition2 + resWidth, startTablePosition);
            gfx.DrawLine(XPens.Black, startPosition2, startPosition, startPosition2 + resWidth, startPosition);
            gfx.DrawLine(XPens.Black, startPosition2, startTablePosition, startPosition2, startPosition);
            gfx.DrawLine(XPens.Black, startPosition2 + resWidth1, startTablePosition, startPosition2 + resWidth1, startPosition);
            gfx.DrawLine(XPens.Black, startPosition2 + resWidth, startTablePosition, startPosition2 + resWidth, startPosition);

            var PartNumberListUsed = qualityCheck.A2PartNumberList;

            if (PartNumberListUsed?.Count > 0)
            {
                // Rows that fit = space from the cursor to 50 above the bottom, divided by 20. At
                // fontHeight 12 the cursor is 50 + 50 + 27 = 127 and the space is 595 − 50 − 127 =
                // 418, giving 20. The loop runs index 1 to 19, so at most 19 entries are printed
                // and any further entries are not drawn.
                var totalSpace = (double)page.Height - 50 - startPosition;
                rowHeight = 20;
                var totalNumberOfRows = (int)(totalSpace / rowHeight);
                for (int index = 1; index < totalNumberOfRows; index++)
                {
                    // index is one-based and entry index − 1 is drawn. Indexes past the list's
                    // count draw nothing, and no empty rows are added.
                    if (index <= PartNumberListUsed?.Count)
                    {
                        startTablePosition = startPosition;
                        startPosition = startPosition + rowHeight;

                        startPosition2 = horizontalMargin;
                        gfx.DrawLine(XPens.Black, startPosition2, startTablePosition, startPosition2 + resWidth, startTablePosition);
                        gfx.DrawLine(XPens.Black, startPosition2, startPosition, startPosition2 + resWidth, startPosition);
                        gfx.DrawLine(XPens.Black, startPosition2, startTablePosition, startPosition2, startPosition);
                        gfx.DrawLine(XPens.Black, startPosition2 + resWidth1, startTablePosition, startPosition2 + resWidth1, startPosition);
                        gfx.DrawLine(XPens.Black, startPosition2 + resWidth, startTablePosition, startPosition2 + resWidth, startPosition);

                        // Text sits 2.5 below the row top inside the 20-point row.
                        rect = new XRect(startPosition2 + 5, startTablePosition + 2.5, resWidth1, fontHeight);
                        gfx.DrawString(qualityCheck.A2PartNumberList[index - 1].LeftText ?? "", font, XBrushes.Black, rect, XStringFormats.TopLeft);
                        rect = new XRect(startPosition2 + resWidth1 + 5, startTablePosition + 2.5, resWidth2, fontHeight);
                        gfx.DrawString(qualityCheck.A2PartNumberList[index - 1].RightText ?? "", font, XBrushes.Black, rect, XStringFormats.TopLeft);

                    }
                }
            }

            gfx.Dispose();
            gfx = null;
        }

        /// <summary>
        /// Same layout as annex A1, using A3ImageBase64String under the A3 heading; without an
        /// image only the heading and logo appear.
        /// </summary>
        private static void GenerateQualityReportA3Page(PdfDocument document, User user, QualityCheck qualityCheck, double fontHeight, XFont boldFont, XFont font)
        {
            PdfPage page = document.AddPage();
            page.Size = PageSize.A5;
            XGraphics gfx = XGraphics.FromPdfPage(page);
            XTextFormatter tf = new XTextFormatter(gfx);
            ITextMeter textMeter = DependencyService.Resolve<ITextMeter>();
            var normalFont = new XFont("Times New Roman", 11, XFontStyle.Regular);
            XImage uncheck = XImage.FromFile("pdfuncheck.png");

            DrawLogoForQC(gfx, user, page);
            double startPosition = 50;
            double margin = 10;
            double horizontalMargin = 50;

            XRect rect = new XRect(horizontalMargin, startPosition, page.Width, fontHeight);
            gfx.DrawString("Anhang A3: Typschild- und Schablonierungsprüfung", boldFont, XBrushes.Black, rect, XStringFormats.TopLeft);
            startPosition += fontHeight + 3 * margin;

            if (!string.IsNullOrEmpty(qualityCheck.A3ImageBase64String))
            {
                XRect imageRect = new XRect(horizontalMargin + 50, startPosition, page.Width - 2 * horizontalMargin - 100, page.Height - startPosition - 200);
                var imageBytesTmp = Convert.FromBase64String(qualityCheck.A3ImageBase64String);
                MemoryStream strm = new MemoryStream(imageBytesTmp);
                XImage img2 = XImage.FromStream(() => strm);

                gfx.DrawImage(img2, imageRect);
            }

            gfx.Dispose();
            gfx = null;
        }

        /// <summary>
        /// Annex A4: heading plus the defect description, wrapped into a box across the inner
        /// width; a null description prints nothing.
        /// </summary>
        private static void GenerateQualityReportA4Page(PdfDocument document, User user, QualityCheck qualityCheck, double fontHeight, XFont boldFont, XFont font)
        {
            PdfPage page = document.AddPage();
            page.Size = PageSize.A5;
            XGraphics gfx = XGraphics.FromPdfPage(page);
            XTextFormatter tf = new XTextFormatter(gfx);
            ITextMeter textMeter = DependencyService.Resolve<ITextMeter>();
            var normalFont = new XFont("Times New Roman", 11, XFontStyle.Regular);

            DrawLogoForQC(gfx, user, page);
            double startPosition = 50;
            double margin = 10;
            double horizontalMargin = 50;

            XRect rect = new XRect(horizontalMargin, startPosition, page.Width, fontHeight);
            gfx.DrawString("Anhang A4: Darstellung und Beschreibung von Mängeln", boldFont, XBrushes.Black, rect, XStringFormats.TopLeft);
            startPosition += fontHeight + 3 * margin;

            rect = new XRect(horizontalMargin, startPosition, page.Width - 2 * horizontalMargin, 400);
            // The box height is fixed at 400 points and no continuation page is added for this
            // text.
            tf.DrawString(qualityCheck.A4Comments ?? "", font, XBrushes.Black, rect, XStringFormats.TopLeft);

            gfx.Dispose();
        }

        /// <summary>
        /// Draws the user's logo, when there is one, in a 90×50 box at x = width − 150 and y 50.
        /// That is the size the title box uses, but 30 points higher.
        /// </summary>
        private static void DrawLogoForQC(XGraphics gfx, User user, PdfPage page)
        {
            double margin = 50;
            double horizontalMargin = 50;

            if (!string.IsNullOrEmpty(user.ImageBase64String))
            {
                XRect metricLogoRect = new XRect(page.Width - horizontalMargin - 100, margin, 90, 50);

                // Malformed Base64 throws FormatException, which ends generation through
                // GeneratePdf's catch.
                var imageBytesTmp = Convert.FromBase64String(user.ImageBase64String);
                MemoryStream strm = new MemoryStream(imageBytesTmp);
                XImage img2 = XImage.FromStream(() => strm);

                gfx.DrawImage(img2, metricLogoRect);
            }
        }
        /// <summary>
        /// Drawtitlebox the specified gfx, steel, page, fontHeight, boldFont and font.
        /// </summary>
        /// <returns>The titlebox.</returns>
        /// <param name="gfx">Gfx.</param>
        /// <param name="steel">Steel.</param>
        /// <param name="page">Page.</param>
        /// <param name="fontHeight">Font height.</param>
        /// <param name="boldFont">Bold font.</param>
        /// <param name="font">Font.</param>
        private static double DrawTitleBox(XGraphics gfx, User user, SteelDetail steel, SteelProtocol protocol, PdfPage page, double fontHeight, XFont boldFont, XFont font)
        {
            // Cursor for the title lines. The frame's top line is at startTopPosition 40, ten
            // points above the first text line.
            double startPosition = 50;
            // rowHeight here is the gap between status lines. textWidth holds the measured text
            // width used for the underline.
            double rowHeight = 10;
            double textWidth = 0;
            double horizontalMargin = 50;
            double startLeftPosition = 0;
            double startTopPosition = 40;
            ITextMeter textMeter = DependencyService.Resolve<ITextMeter>();

            // Logo at x = width − 150, y 80: inside the frame and to the right of the centred
            // status lines.
            if (!string.IsNullOrEmpty(user.ImageBase64String))
            {
                XRect rect1 = new XRect(page.Width - horizontalMargin - 100, startPosition + 30, 90, 50);

                var imageBytesTmp = Convert.FromBase64String(user.ImageBase64String);
                MemoryStream strm = new MemoryStream(imageBytesTmp);
                XImage img2 = XImage.FromStream(() => strm);

                gfx.DrawImage(img2, rect1);
            }

            XRect rect = new XRect(0, startPosition, page.Width, fontHeight);
            gfx.DrawString($"ABNAHMEPROTOKOLL für {steel.ComponentName}", boldFont, XBrushes.Black, rect, XStringFormats.Center);
            // 12 + 20 = 32 points below the title, so the first status line is at 82.
            startPosition += fontHeight + 2 * rowHeight;

            rect = new XRect(0, startPosition, page.Width, fontHeight);
            string header1 = "Prototype";
            // The three fixed status labels are always printed. The one equal to protocol.Status
            // is bold and underlined; a Status matching none of them leaves all three plain.
            gfx.DrawString(header1, protocol.Status == header1 ? boldFont : font, XBrushes.Black, rect, XStringFormats.Center);
            if (protocol.Status == header1)
            {
                textWidth = textMeter.CalculateWidth(header1);

                // Underline start: 50 + (width − 100 − textWidth)/2 equals (width − textWidth)/2,
                // the left edge of text centred on the full page. It is as long as the measured
                // width and sits 2 points below the text box. Example: width 420 and textWidth 80
                // give x 170 to 250.
                startLeftPosition = horizontalMargin + ((page.Width - 2 * horizontalMargin - textWidth) / 2);
                gfx.DrawLine(XPens.Black, startLeftPosition, startPosition + fontHeight + 2, startLeftPosition + textWidth, startPosition + fontHeight + 2);
            }

            startPosition += fontHeight + rowHeight;
            header1 = "Änderungsschleife";
            rect = new XRect(0, startPosition, page.Width, fontHeight);
            gfx.DrawString(header1, protocol.Status == header1 ? boldFont : font, XBrushes.Black, rect, XStringFormats.Center);
            if (protocol.Status == header1)
            {
                textWidth = textMeter.CalculateWidth(header1);

                startLeftPosition = horizontalMargin + ((page.Width - 2 * horizontalMargin - textWidth) / 2);
                gfx.DrawLine(XPens.Black, startLeftPosition, startPosition + fontHeight + 2, startLeftPosition + textWidth, startPosition + fontHeight + 2);
            }

            startPosition += fontHeight + rowHeight;
            header1 = "Serienabnahme";
            rect = new XRect(0, startPosition, page.Width, fontHeight);
            gfx.DrawString(header1, protocol.Status == header1 ? boldFont : font, XBrushes.Black, rect, XStringFormats.Center);
            if (protocol.Status == header1)
            {
                textWidth = textMeter.CalculateWidth(header1);

                startLeftPosition = horizontalMargin + ((page.Width - 2 * horizontalMargin - textWidth) / 2);
                gfx.DrawLine(XPens.Black, startLeftPosition, startPosition + fontHeight + 2, startLeftPosition + textWidth, startPosition + fontHeight + 2);
            }

            // A non-blank OtherStatus adds a fourth line that is always bold and underlined,
            // whatever Status says. Everything below it moves down by 22 points.
            if (!string.IsNullOrWhiteSpace(protocol.OtherStatus))
            {
                startPosition += fontHeight + rowHeight;
                rect = new XRect(0, startPosition, page.Width, fontHeight);
                gfx.DrawString(protocol.OtherStatus, boldFont, XBrushes.Black, rect, XStringFormats.Center);
                textWidth = textMeter.CalculateWidth(protocol.OtherStatus);

                startLeftPosition = horizontalMargin + ((page.Width - 2 * horizontalMargin - textWidth) / 2);
                gfx.DrawLine(XPens.Black, startLeftPosition, startPosition + fontHeight + 2, startLeftPosition + textWidth, startPosition + fontHeight + 2);

            }

            // Trace without OtherStatus: lines at 50, 82, 104 and 126; the cursor becomes 126 + 12
            // = 138, the bottom frame line is at 148 and 168 is returned. With OtherStatus the
            // fourth line is at 148, the bottom line at 170 and the return value is 190.
            startPosition += fontHeight;

            //Draw boundary
            gfx.DrawLine(XPens.Black, horizontalMargin, startPosition + rowHeight, page.Width - horizontalMargin, startPosition + rowHeight);
            // Frame: top at 40, bottom 10 below the last text line, sides at x 50 and width − 50.
            gfx.DrawLine(XPens.Black, horizontalMargin, startTopPosition, page.Width - horizontalMargin, startTopPosition);
            gfx.DrawLine(XPens.Black, horizontalMargin, startTopPosition, horizontalMargin, startPosition + rowHeight);
            gfx.DrawLine(XPens.Black, page.Width - horizontalMargin, startTopPosition, page.Width - horizontalMargin, startPosition + rowHeight);

            // 20 points below the frame's bottom line; every caller starts its content here.
            return startPosition + 30;
        }
        #endregion
    }
}
