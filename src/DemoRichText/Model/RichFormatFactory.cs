/*
 * Maps each BTNType value to a formatting action and defines those actions, each of which takes
 * the editor's RichTextBox and changes it in place. CreateRichFormat returns a fresh object on
 * every call, so the actions keep no state between uses. The underline, strikethrough, colour and
 * delete actions work on the current selection: they read the current value with GetPropertyValue
 * and toggle it with ApplyPropertyValue. Bold, italic, font and alignment instead change
 * properties of the whole control or document. Most actions end by calling Focus, which hands
 * keyboard focus back to the editor.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DemoRichText.Model
{
    public class RichFormatFactory
    {
        /// <summary>
        /// Returns a new action object for btnType. Any value without its own case falls to
        /// DefaultRichFormat, so the result is never null and callers can call SetFormat on it
        /// directly.
        /// </summary>
        public static IRichFormat CreateRichFormat(BTNType btnType)
        {
            IRichFormat richFormat;
            switch (btnType)
            {
                case BTNType.Bold:
                    richFormat = new BoldRichFormat();
                    break;
                case BTNType.BGColor:
                    richFormat = new BgColorRichFormat();
                    break;
                case BTNType.Center:
                    richFormat = new CenterRichFormat();
                    break;
                case BTNType.Del:
                    richFormat = new DelRichFormat();
                    break;
                case BTNType.Font:
                    richFormat = new FontRichFormat();
                    break;
                case BTNType.ForeColor:
                    richFormat = new ForeColorRichFormat();
                    break;
                case BTNType.FontSize:
                    richFormat = new FontSizeRichFormat();
                    break;
                case BTNType.Indent:
                    richFormat = new IndentRichFormat();
                    break;
                case BTNType.Italic:
                    richFormat = new ItalicRichFormat();
                    break;
                case BTNType.Left:
                    richFormat = new LeftRichFormat();
                    break;
                case BTNType.OutIndent:
                    richFormat = new OutIndentRichFormat();
                    break;
                case BTNType.Pic:
                    richFormat = new PicRichFormat();
                    break;
                case BTNType.Print:
                    richFormat = new PrintRichFormat();
                    break;
                case BTNType.Right:
                    richFormat = new RightRichFormat();
                    break;
                case BTNType.Search:
                    richFormat = new SearchRichFormat();
                    break;
                case BTNType.StrikeLine:
                    richFormat = new StrikeLineRichFormat();
                    break;
                case BTNType.SubScript:
                    richFormat = new SubScriptRichFormat();
                    break;
                case BTNType.SuperScript:
                    richFormat = new SuperScriptRichFormat();
                    break;
                case BTNType.Ul:
                    richFormat = new UlRichFormat();
                    break;
                case BTNType.UnderLine:
                    richFormat = new UnderLineRichFormat();
                    break;
                default:
                    richFormat = new DefaultRichFormat();
                    break;
            }
            return richFormat;
        }
    }

    /// <summary>
    /// 缺省的
    /// </summary>
    public class DefaultRichFormat : BaseRichFormat
    {
        /// <summary>
        /// Does nothing, so a button type with no case of its own leaves the editor untouched.
        /// </summary>
        public override void SetFormat(RichTextBox rtbInfo)
        {
        }
    }
    /// <summary>
    /// 加粗
    /// </summary>
    public class BoldRichFormat : BaseRichFormat
    {
        /// <summary>
        /// 加粗
        /// </summary>
        /// <param name="rtbInfo"></param>
        public override void SetFormat(RichTextBox rtbInfo)
        {
            // Reads the control-wide FontWeight, not the selection's, so the toggle reaches only
            // text that inherits its weight from the control; runs with a weight of their own keep
            // it.
            FontWeight bold = rtbInfo.FontWeight;
            FontWeight targetWeight = FontWeights.Normal;
            // Only an exact Bold weight switches back to Normal; any other weight, for example
            // SemiBold, becomes Bold.
            if (bold.Equals(FontWeights.Bold))
            {
                targetWeight = FontWeights.Normal;
            }
            else
            {
                targetWeight = FontWeights.Bold;
            }

            rtbInfo.FontWeight = targetWeight;
        }
    }

    /// <summary>
    /// 斜体
    /// </summary>
    public class ItalicRichFormat : BaseRichFormat
    {
        /// <summary>
        /// 斜体
        /// </summary>
        /// <param name="rtbInfo"></param>
        public override void SetFormat(RichTextBox rtbInfo)
        {
            FontStyle style = rtbInfo.FontStyle;
            FontStyle targetStyle = FontStyles.Normal;
            // Only Italic maps back to Normal; both Normal and Oblique become Italic. Like bold,
            // this acts on the control's inherited style, not on the selection.
            if (style.Equals(FontStyles.Italic))
            {
                targetStyle = FontStyles.Normal;
            }
            else
            {
                targetStyle = FontStyles.Italic;
            }

            rtbInfo.FontStyle = targetStyle;
            // Returns keyboard focus to the editor once the style is set.
            rtbInfo.Focus();
        }
    }

    /// <summary>
    /// 下划线
    /// </summary>
    public class UnderLineRichFormat : BaseRichFormat
    {

        /// <summary>
        /// 下划线
        /// </summary>
        /// <param name="rtbInfo"></param>
        public override void SetFormat(RichTextBox rtbInfo)
        {
            try
            {
                TextSelection textRange = rtbInfo.Selection;

                // Underline on or off; formatting other than text decorations is kept.
                TextDecorationCollection decorations = textRange.GetPropertyValue(Inline.TextDecorationsProperty) as TextDecorationCollection;
                // A selection with mixed decorations returns DependencyProperty.UnsetValue, so the
                // as cast yields null and the whole selection gets underlined. The underline is
                // turned off when any entry in the collection is an underline.
                if (decorations != null && decorations.Any(d => d.Location == TextDecorationLocation.Underline))
                {
                    // Passing null clears every text decoration on the selection, so a
                    // strikethrough on the same text is removed along with the underline.
                    textRange.ApplyPropertyValue(Inline.TextDecorationsProperty, null);
                    // The finally block still runs on this early return, so focus goes back to the
                    // editor here too.
                    return;
                }

                textRange.ApplyPropertyValue(Inline.TextDecorationsProperty, TextDecorations.Underline);
            }
            catch (Exception exp)
            {
                // Failures are only written to the console and never reach the caller.
                Console.WriteLine(exp.Message);
            }
            finally
            {
                rtbInfo.Focus();
            }
        }
    }

    /// <summary>
    /// 删除线
    /// </summary>
    public class StrikeLineRichFormat : BaseRichFormat
    {
        /// <summary>
        /// 删除线
        /// </summary>
        /// <param name="rtbInfo"></param>
        public override void SetFormat(RichTextBox rtbInfo)
        {
            try
            {
                TextSelection textRange = rtbInfo.Selection;

                // Strikethrough on or off; formatting other than text decorations is kept.
                TextDecorationCollection decorations = textRange.GetPropertyValue(Inline.TextDecorationsProperty) as TextDecorationCollection;
                // Same toggle as underline, keyed on a Strikethrough entry. Example: text carrying
                // only an underline gets the Strikethrough collection, which replaces the
                // underline.
                if (decorations != null && decorations.Any(d => d.Location == TextDecorationLocation.Strikethrough))
                {
                    // Clearing with null also removes any underline on the selection.
                    textRange.ApplyPropertyValue(Inline.TextDecorationsProperty, null);
                    return;
                }

                textRange.ApplyPropertyValue(Inline.TextDecorationsProperty, TextDecorations.Strikethrough);
            }
            catch (Exception exp)
            {
                Console.WriteLine(exp.Message);
            }
            finally
            {
                // Runs after the early return, after normal completion and after a caught
                // exception alike.
                rtbInfo.Focus();
            }
        }
    }

    /// <summary>
    /// 左对齐
    /// </summary>
    public class LeftRichFormat : BaseRichFormat
    {
        /// <summary>
        ///  左对齐
        /// </summary>
        /// <param name="rtbInfo"></param>
        public override void SetFormat(RichTextBox rtbInfo)
        {
            // Sets the alignment for the whole FlowDocument, so every paragraph without a local
            // alignment moves, not only the one holding the caret.
            rtbInfo.Document.TextAlignment = TextAlignment.Left;
            rtbInfo.Focus();

        }
    }

    /// <summary>
    /// 居中对齐
    /// </summary>
    public class CenterRichFormat : BaseRichFormat
    {
        /// <summary>
        /// 居中对齐
        /// </summary>
        /// <param name="rtbInfo"></param>
        public override void SetFormat(RichTextBox rtbInfo)
        {
            // Same document-wide change as the left action, with Center.
            rtbInfo.Document.TextAlignment = TextAlignment.Center;
            rtbInfo.Focus();
        }
    }

    /// <summary>
    /// 居右对齐
    /// </summary>
    public class RightRichFormat : BaseRichFormat
    {
        /// <summary>
        /// 居右对齐
        /// </summary>
        /// <param name="rtbInfo"></param>
        public override void SetFormat(RichTextBox rtbInfo)
        {
            // Also document-wide; paragraphs that carry their own TextAlignment keep it.
            rtbInfo.Document.TextAlignment = TextAlignment.Right;
            rtbInfo.Focus();
        }
    }

    /// <summary>
    /// 缩进
    /// </summary>
    public class IndentRichFormat : BaseRichFormat
    {
        /// <summary>
        /// 缩进
        /// </summary>
        /// <param name="rtbInfo"></param>
        public override void SetFormat(RichTextBox rtbInfo)
        {

        }
    }

    /// <summary>
    /// 阶梯
    /// </summary>
    public class OutIndentRichFormat : BaseRichFormat
    {
        /// <summary>
        ///  阶梯
        /// </summary>
        /// <param name="rtbInfo"></param>
        public override void SetFormat(RichTextBox rtbInfo)
        {


        }
    }

    /// <summary>
    /// 下标
    /// </summary>
    public class SubScriptRichFormat : BaseRichFormat
    {
        /// <summary>
        /// 下标
        /// </summary>
        /// <param name="rtbInfo"></param>
        public override void SetFormat(RichTextBox rtbInfo)
        {
            // Only gives keyboard focus back to the editor; the text and its formatting stay as
            // they are.
            rtbInfo.Focus();

        }
    }

    /// <summary>
    /// 上标
    /// </summary>
    public class SuperScriptRichFormat : BaseRichFormat
    {
        /// <summary>
        /// 上标
        /// </summary>
        /// <param name="rtbInfo"></param>
        public override void SetFormat(RichTextBox rtbInfo)
        {
            // Same as the subscript action: focus only, with no change to formatting.
            rtbInfo.Focus();
        }
    }

    /// <summary>
    /// 字体
    /// </summary>
    public class FontRichFormat : BaseRichFormat
    {
        /// <summary>
        /// 设置字体
        /// </summary>
        /// <param name="rtbInfo"></param>
        public override void SetFormat(RichTextBox rtbInfo)
        {
            // Replaces the control's FontFamily with the named family for all text that inherits
            // it. The selection is not consulted, and a second call sets the same family again.
            rtbInfo.FontFamily = new FontFamily("宋体");

            rtbInfo.Focus();
        }
    }

    /// <summary>
    ///字体颜色
    /// </summary>
    public class ForeColorRichFormat : BaseRichFormat
    {
        /// <summary>
        /// 设置字体颜色
        /// </summary>
        /// <param name="rtbInfo"></param>
        public override void SetFormat(RichTextBox rtbInfo)
        {
            try
            {
                TextSelection textRange = rtbInfo.Selection;
                SolidColorBrush blackColor = Brushes.Black;
                // Mixed colours give no brush, and the selection is made black.
                SolidColorBrush value = textRange.GetPropertyValue(TextElement.ForegroundProperty) as SolidColorBrush;
                // Black text turns red. Anything else turns black, whether red, another colour or
                // a mixed selection, so repeated calls alternate between red and black.
                if (value != null && blackColor.Color.Equals(value.Color))
                {
                    textRange.ApplyPropertyValue(TextElement.ForegroundProperty, Brushes.Red);
                }
                else
                {
                    textRange.ApplyPropertyValue(TextElement.ForegroundProperty, Brushes.Black);
                }
            }
            catch (Exception exp)
            {
                Console.WriteLine(exp.Message);
            }
        }

    }

    /// <summary>
    /// 背景色
    /// </summary>
    public class BgColorRichFormat : BaseRichFormat
    {
        /// <summary>
        /// 设置背景颜色
        /// </summary>
        /// <param name="rtbInfo"></param>
        public override void SetFormat(RichTextBox rtbInfo)
        {
            try
            {
                TextSelection textRange = rtbInfo.Selection;

                SolidColorBrush yellowBackground = Brushes.Yellow;

                // A mixed background returns an unset value rather than a brush, so value is null
                // and the code falls through to yellow.
                var textBackground = textRange.GetPropertyValue(TextElement.BackgroundProperty);
                SolidColorBrush value = textBackground as SolidColorBrush;
                if (value != null)
                {
                    // Compares colour values rather than brush instances, so any solid yellow
                    // brush counts as highlighted, not only Brushes.Yellow.
                    if (yellowBackground.Color.Equals(value.Color))
                    {
                        // null clears the local background, so the text shows whatever background
                        // lies beneath it.
                        textRange.ApplyPropertyValue(TextElement.BackgroundProperty, null);
                        return;
                    }

                }
                // Example: no background, red, or a mixed selection all end here and become
                // yellow; a second call then clears it.
                textRange.ApplyPropertyValue(TextElement.BackgroundProperty, yellowBackground);
            }
            catch (Exception exp)
            {
                Console.WriteLine(exp.Message);
            }
        }
    }

    /// <summary>
    /// 无序列表
    /// </summary>
    public class UlRichFormat : BaseRichFormat
    {
        /// <summary>
        /// 设置无序列表
        /// </summary>
        /// <param name="rtbInfo"></param>
        public override void SetFormat(RichTextBox rtbInfo)
        {

            // Only refocuses the editor; no list is created.
            rtbInfo.Focus();
        }
    }
    

    

    /// <summary>
    /// 插入图片
    /// </summary>
    public class PicRichFormat : BaseRichFormat
    {
        /// <summary>
        /// 插入图片
        /// </summary>
        /// <param name="rtbInfo"></param>
        public override void SetFormat(RichTextBox rtbInfo)
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            // One filter entry whose semicolon-separated patterns admit jpg, jpeg, png, bmp and
            // gif files.
            dialog.Filter = "图片|*.jpg;*.jpeg;*.png;*.bmp;*.gif";
            // ShowDialog blocks until the dialog closes and returns bool?. Comparing with true
            // treats both false (cancel) and null as no file chosen.
            if (dialog.ShowDialog() == true)
            {
                Image image = new Image();
                // FileName is an absolute path, which the Uri constructor accepts as a file URI.
                image.Source = new BitmapImage(new Uri(dialog.FileName));
                // This InlineUIContainer constructor inserts itself at the given TextPointer, so
                // the picture lands at the caret without the object being kept.
                new InlineUIContainer(image, rtbInfo.CaretPosition);
            }
            // Runs whether or not a picture was chosen.
            rtbInfo.Focus();
        }
    }

    /// <summary>
    /// 清空
    /// </summary>
    public class DelRichFormat : BaseRichFormat
    {
        /// <summary>
        /// 清空
        /// </summary>
        /// <param name="rtbInfo"></param>
        public override void SetFormat(RichTextBox rtbInfo)
        {
            // Replaces the selected content with no text, deleting it; with nothing selected the
            // document is unchanged.
            rtbInfo.Selection.Text = "";
            rtbInfo.Focus();
        }
    }
}
