/*
 * Shows a window whose text box holds a fixed credits message naming the PDFSharp library; its
 * button hides the window and then closes it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace XPSTOPDF
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow: Window
    {
        public AboutWindow()
        {
            InitializeComponent();
            this.Closing += new CancelEventHandler(AboutWindow_Closing);

            this.textBox1.Text =
                "Credits: "
                + Environment.NewLine + Environment.NewLine
                + "ZenriRel XPS To PDF Converter uses the PDFSharp Library for creating PDF files. ";

        }

        void AboutWindow_Closing(object sender, CancelEventArgs e)
        {
        }

        /* ///////////////////////// Control Events ///////////////////// */
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // Equivalent to closing window with the (X)         
            this.Hide();
            // Hide runs first so the window disappears before Close raises the Closing event that
            // the constructor wired to AboutWindow_Closing.
            this.Close();
        }

    }
}
