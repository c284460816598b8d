/*
 * Registers TextMeter with the Xamarin.Forms DependencyService and measures how wide a string is
 * in points. It uses 12-point regular Times New Roman inside a measure-only context sized 595 by
 * 842 points.
 */
using System;
using PdfSharpCore.Drawing;
using RackLog.Services.Document;
using Xamarin.Forms;

[assembly: Dependency(typeof(TextMeter))]
namespace RackLog.Services.Document
{
    /// <summary>
    /// Measures text in PDF points, in the font PdfHelper draws its body text with.
    /// </summary>
    public class TextMeter : ITextMeter
    {
        public double CalculateWidth(string text)
        {
            // Null or empty text has zero width, and the method returns before any graphics
            // context is created.
            if (string.IsNullOrEmpty(text))
                return 0;

            // A fresh measure context is created and disposed on every call, so no state is shared
            // between calls.
            using (var gfx = XGraphics.CreateMeasureContext(new XSize(595, 842), XGraphicsUnit.Point, XPageDirection.Downwards))
            {
                // The width grows linearly with repeated text: a word written twice over measures
                // twice the single width.
                return gfx.MeasureString(text, new XFont("Times New Roman", 12, XFontStyle.Regular)).Width;
            }
        }

        public double MeasureTextSize(string text, double width, double fontSize, string fontName = null)
        {
            throw new NotSupportedException();
        }

        public double GetRequiredSizeForText(string text, double width, double fontSize, string fontName = null)
        {
            throw new NotSupportedException();
        }
    }
}
