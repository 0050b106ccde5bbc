/*
 * Base for formatting actions that each change a RichTextBox in place.
 */
using System.Windows;
using System.Windows.Controls;

namespace DemoRichText.Model
{
    public abstract class BaseRichFormat : IRichFormat
    {
        public abstract void SetFormat(RichTextBox rtbInfo);
    }
}
