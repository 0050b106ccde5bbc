/*
 * Shows one DataResult's Onebest text in an editable text box, with play and export buttons that
 * pass the result to the owning EditWindow. The DataResult object is shared with the caller.
 * Edited text is written back into Onebest only on export or when getDataResult is called, while
 * playback passes dr unchanged. Clicking the border marks this control as selected among the
 * DataResultUserControl siblings in the parent panel and then plays it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Linq;
namespace DazzleUI2.Demo.pages
{

    public partial class DataResultUserControl
    {
        private EditWindow ew;
        /// <summary>
        /// Used only for the selection highlight: on a border click, its DataResultUserControl
        /// children are reset to WhiteSmoke.
        /// </summary>
        private StackPanel parent;
        private  DataResult dr;
        public DataResultUserControl(EditWindow ew, StackPanel oldTxtStackPanel, DataResult dr,int index )
        {
            
            InitializeComponent();
            this.ew = ew;
            this.parent = oldTxtStackPanel;
            this.dr = dr;
            // Edits stay only in the text box until getDataResult or the export button copies them
            // back into dr.
            textBox.Text = dr.Onebest;
        }
        /// <summary>
        /// This copies the current text box text back into the shared DataResult before returning
        /// it, so the caller sees any edits.
        /// </summary>
        public DataResult getDataResult()
        {
            dr.Onebest = textBox.Text;           
            return dr;
        }

        private void playBtn_Click(object sender, RoutedEventArgs e)
        {
            // Plays dr without copying text box edits into it first, unlike the export handler.
            ew.play(dr);
        }

        private void export2RBtn_Click(object sender, RoutedEventArgs e)
        {
            // Syncing first makes export2R see the edited text rather than the original Onebest.
            dr.Onebest = textBox.Text;
            ew.export2R(dr,-1);
        }

        private void border_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
               // OfType skips children of other types, so only sibling result controls lose their
               // highlight.
               foreach(DataResultUserControl d in parent.Children.OfType<DataResultUserControl>())//将所有的用户控件置为非选中状态颜色
                {
                   
                    d.border.Background = Brushes.WhiteSmoke;
                }
                (sender as Border).Background = Brushes.Yellow;//选中此控件改变颜色
                // If sender is not a Border, the cast gives null and the exception goes to the
                // catch, so playback is skipped; an exception from ew.play is likewise absorbed.
                ew.play(dr);
            }
            catch { }
        }

        private void playBtn_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hover feedback of a 2-pixel white border at half opacity, which playBtn_MouseLeave
            // undoes exactly.
            playBtn.BorderBrush = Brushes.White;
            playBtn.BorderThickness = new Thickness(2);
            playBtn.Opacity = 0.5;
        }

        private void playBtn_MouseLeave(object sender, MouseEventArgs e)
        {
            playBtn.BorderBrush = null;
            playBtn.BorderThickness = new Thickness(0);
            playBtn.Opacity = 1;
        }

        private void export2RBtn_MouseEnter(object sender, MouseEventArgs e)
        {
            export2RBtn.BorderBrush = Brushes.White;
            export2RBtn.BorderThickness = new Thickness(2);
            export2RBtn.Opacity = 0.5;
        }

        private void export2RBtn_MouseLeave(object sender, MouseEventArgs e)
        {
            export2RBtn.BorderBrush = null;
            export2RBtn.BorderThickness = new Thickness(0);
            export2RBtn.Opacity = 1;
        }
    }
}
