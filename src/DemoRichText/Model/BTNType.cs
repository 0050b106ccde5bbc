/*
 * Twenty formatting and action kinds, implicitly numbered 0 (Bold) to 19 (FontSize).
 */
namespace DemoRichText.Model
{
   public enum BTNType
    {
        Bold, Italic, UnderLine, Font, BGColor, ForeColor,
        Left, Center, Right, Indent, OutIndent, Ul,
        StrikeLine, SubScript, SuperScript, Pic, Print, Search, Del,
        FontSize
    }
}
