/*
 * Declares text measuring calls; two of them take a width, a font size and an optional font name
 * that defaults to null.
 */
namespace RackLog.Services.Document
{
    public interface ITextMeter
    {
        double MeasureTextSize(string text, double width, double fontSize, string fontName = null);

        double GetRequiredSizeForText(string text, double width, double fontSize, string fontName = null);

        double CalculateWidth(string text);
    }
}
