/*
 * A dialog for editing five document metadata strings: the caller sets the public fields, the
 * Loaded handler copies them into text boxes, and the OK handler copies edits back before closing.
 * The caller reads returnVal afterwards to learn which button closed it.
 */
using System.Windows;
using System.Windows.Controls;

namespace XPSTOPDF
{
    /// <summary>
    /// Interaction logic for DocInfoWindow.xaml
    /// </summary>
    public partial class DocInfoWindow : Window
    {
        public string docStrTitle = "", docStrAuthor = "", docStrCreator = "", docStrKeywords = "", docStrSubject = "";
        public string returnVal = "OK";
        public DocInfoWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The fields must be set before the window loads, because later changes never reach the
        /// text boxes.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            textBoxAuthor.Text = docStrAuthor;
            textBoxCreator.Text = docStrCreator;
            textBoxKeywords.Text = docStrKeywords;
            textBoxSubject.Text = docStrSubject;
            textBoxTitle.Text = docStrTitle;
        }

        /// <summary>
        /// Only this path writes the edited text back into the fields.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            returnVal = "OK";
            docStrAuthor = textBoxAuthor.Text;
            docStrCreator = textBoxCreator.Text;
            docStrKeywords = textBoxKeywords.Text;
            docStrSubject = textBoxSubject.Text;
            docStrTitle = textBoxTitle.Text;
            this.Close();
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            // The fields keep their earlier values, so any edits in the boxes are dropped.
            returnVal = "Cancel";
            this.Close();
        }
    }
}
