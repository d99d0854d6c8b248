using NPOI.OpenXmlFormats.Wordprocessing;
using NPOI.XWPF.UserModel;

namespace Besst.Core.ViewModels.Implementations.MainWindow.SystemDiagnosis;

/// <summary>
/// Builds the styled paragraphs of the diagnosis report (Word, NPOI).
/// </summary>
public class NpoiWordParagraphTextStyleHelper
{
    public static readonly NpoiWordParagraphTextStyleHelper Instance = new();

    /// <summary>
    /// A body paragraph of the document.
    /// </summary>
    public XWPFParagraph ParagraphInstanceSetting(XWPFDocument document, string text, bool isBold, int fontSize,
        string fontFamily, ParagraphAlignment alignment, bool isItalic)
    {
        var paragraph = document.CreateParagraph();
        paragraph.Alignment = alignment;
        var run = paragraph.CreateRun();
        run.SetText(text);
        run.IsBold = isBold;
        run.IsItalic = isItalic;
        run.FontSize = fontSize;
        run.FontFamily = fontFamily;
        return paragraph;
    }

    /// <summary>
    /// A paragraph for a cell of the table.
    /// </summary>
    public XWPFParagraph SetTableParagraphInstanceSetting(XWPFDocument document, XWPFTable table, string text,
        ParagraphAlignment alignment, int textPosition, bool isBold = false, int fontSize = 10)
    {
        var paragraph = new XWPFParagraph(new CT_P(), table.Body);
        paragraph.Alignment = alignment;
        var run = paragraph.CreateRun();
        run.SetText(text);
        run.IsBold = isBold;
        run.FontSize = fontSize;
        run.TextPosition = textPosition;
        return paragraph;
    }
}
