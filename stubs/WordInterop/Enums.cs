// Stand-in for the Word interop enums (Microsoft.Office.Interop.Word): only the values the program passes, with Word's numbers.
namespace Microsoft.Office.Interop.Word
{
    public enum WdColor
    {
        wdColorBlack = 0
    }

    public enum WdParagraphAlignment
    {
        wdAlignParagraphLeft = 0
    }

    public enum WdSaveFormat
    {
        wdFormatRTF = 6,
        wdFormatXPS = 18
    }

    public enum WdSaveOptions
    {
        wdDoNotSaveChanges = 0
    }

    public enum WdUnits
    {
        wdLine = 5,
        wdStory = 6
    }

    public enum WdGoToItem
    {
        wdGoToLine = 3
    }

    public enum WdGoToDirection
    {
        wdGoToLast = -1
    }
}
