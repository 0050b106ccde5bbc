/*
 * Prints the box's document through a print dialog; the job is sent only when the user confirms,
 * and any failure goes to the console instead of being thrown.
 */
using System;
using System.Windows.Controls;
using System.Windows.Documents;

namespace DemoRichText.Model
{
    /// <summary>
    /// 打印
    /// </summary>
    public class PrintRichFormat : BaseRichFormat
    {
        /// <summary>
        /// 打印文档
        /// </summary>
        /// <param name="rtbInfo"></param>
        public override void SetFormat(RichTextBox rtbInfo)
        {
            try
            {
                PrintDialog printDialog = new PrintDialog();
                if (printDialog.ShowDialog() == true)
                {
                    // A RichTextBox document is a FlowDocument, which provides the paginator this
                    // cast needs.
                    printDialog.PrintDocument(((IDocumentPaginatorSource)rtbInfo.Document).DocumentPaginator, "打印");
                }
            }
            catch (Exception exp)
            {
                Console.WriteLine(exp.Message);
            }
        }
    }
}
