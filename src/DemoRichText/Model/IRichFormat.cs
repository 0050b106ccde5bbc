/*
 * Contract for applying a format to a given WPF RichTextBox.
 */
namespace DemoRichText.Model
{
  public  interface IRichFormat
    {
        void SetFormat(
            System.Windows.Controls.RichTextBox rtbInfo);
    }
}
