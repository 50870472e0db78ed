/*
 * Lets the user build an ordered list of XPS paths, reorder or remove entries, and merge them into
 * a single PDF. The merge hands the work to parentWindow: it replaces parentWindow.mergeDocument
 * with an empty PdfDocument, then calls parentWindow.AutoConvert for each path in list order,
 * passing the progress bar and a position count. After that it saves the shared document to the
 * path the user chose. GetPDFName and CheckFileExists map each XPS path to a PDF path beside it
 * and ask whether to overwrite any that already exist.
 */
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using System;
using System.IO;
using System.IO.Packaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace XPSTOPDF
{
    /// <summary>
    /// MergeWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MergeWindow : Window
    {
        /// <summary>
        /// Set by the owner before a merge; its mergeDocument collects the pages and its
        /// AutoConvert does each conversion.
        /// </summary>
        public Window1 parentWindow;

        public MergeWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns 0 if no target PDF exists or the user answers Yes, 1 for No, and 2 for Cancel.
        /// </summary>
        private int CheckFileExists()
        {
            string s = "";
            int n = listView1.Items.Count;
            int c = 0;
            for (int i = 0; i < n; i++)
            {
                string xpsName = listView1.Items[i].ToString();

                string pdfName = GetPDFName(xpsName);
                FileInfo fi = new FileInfo(pdfName);
                if (fi.Exists)
                {
                    if (s == "")
                    {
                        s += "The following PDF files already exist. The conversion process will overwrite them. Do you want to do so ?\n\n";
                    }
                    // The message lists at most ten names. For example, with 12 existing files it
                    // shows ten names and then a single "..." line, added when c is 10.
                    if (c < 10)
                    {
                        s += fi.Name + "\n";
                    }
                    if (c == 10)
                    {
                        s += "...\n";
                    }
                    ++c;
                }
            }
            if (s != "")
            {
                s += "\nIf you click Yes, the files will be overwritten.\nIf you click No, the files will not be overwritten.\nIf you click Cancel, the conversion will not proceed.";
                MessageBoxResult r = MessageBox.Show(s, "Note", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                if (r == MessageBoxResult.Yes)
                {
                    return 0;
                }
                if (r == MessageBoxResult.No)
                {
                    return 1;
                }
                if (r == MessageBoxResult.Cancel)
                {
                    return 2;
                }
            }
            return 0;
        }

        /// <summary>
        /// The suffix check ignores case. For example, "a.XPS" becomes "a.pdf" and "doc.txt"
        /// becomes "doc.txt.pdf". A name of four characters or fewer, such as ".xps", just gets
        /// ".pdf" appended.
        /// </summary>
        public string GetPDFName(string xpsName)
        {
            string pdfName;
            if (xpsName.Length > 4)
            {
                string ext = xpsName.Substring(xpsName.Length - 4, 4);
                ext = ext.ToLower();
                if (ext == ".xps")
                {
                    pdfName = xpsName.Substring(0, xpsName.Length - 4) + ".pdf";
                }
                else
                {
                    pdfName = xpsName + ".pdf";
                }
            }
            else
            {
                pdfName = xpsName + ".pdf";
            }
            return pdfName;
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            int n = listView1.Items.Count;
            // With an empty list the method returns before the save dialog is shown.
            if (n <= 0)
            {
                return;
            }

            string fileName = "";
            Microsoft.Win32.SaveFileDialog sfd = new Microsoft.Win32.SaveFileDialog();
            sfd.Filter = "Project Files (*.pdf)|*.pdf";
            // If the save dialog is cancelled, the method returns before any controls are
            // disabled.
            if (sfd.ShowDialog() == true)
            {
                fileName = sfd.FileName;
            }
            else
            {
                return;
            }

            // Disabling the window and the editing buttons keeps the list from changing while
            // AutoConvert walks it by index.
            this.IsEnabled = false;
            button1.IsEnabled = false;
            button3.IsEnabled = false;
            button4.IsEnabled = false;
            button5.IsEnabled = false;
            button6.IsEnabled = false;
            this.Cursor = System.Windows.Input.Cursors.Wait;
            label2.Visibility = Visibility.Visible;
            progressBar1.Visibility = Visibility.Visible;

            if (parentWindow != null)
            {
                // A fresh document each run keeps pages from an earlier merge out of this one.
                parentWindow.mergeDocument = new PdfDocument();
            }
            {
                int cc = listView1.Items.Count;
                for (int i = 0; i < cc; i++)
                {
                    string xpsName = listView1.Items[i].ToString();
                    if (parentWindow != null)
                    {
                        // cc is the total count and i + 1 is the 1-based position, so the third of
                        // five files passes 5 and 3.
                        parentWindow.AutoConvert(xpsName, ref progressBar1, this, cc, i + 1, 1);
                    }
                }
            }
            this.Cursor = System.Windows.Input.Cursors.Arrow;

            try
            {
                parentWindow.mergeDocument.Save(fileName);
                button1.Content = "Completed";
            }
            catch (Exception ex)
            {
                // For example, the PDF is open in a viewer, or no listed file could be converted.
                MessageBox.Show(this, "Could not save " + fileName + "\n\n" + ex.Message, "XPS To PDF Converter", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            label2.Visibility = System.Windows.Visibility.Hidden;
            progressBar1.Visibility = System.Windows.Visibility.Hidden;
            // Only the window is re-enabled here; button1 and buttons 3 to 6 remain disabled.
            this.IsEnabled = true;

        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Adds the chosen files in dialog order. Paths already in the list are skipped by exact,
        /// case-sensitive string comparison.
        /// </summary>
        private void button3_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog ofd;
            ofd = new Microsoft.Win32.OpenFileDialog();
            ofd.Filter = "Project Files (*.xps)|*.xps";
            ofd.Multiselect = true;
            {
                if (ofd.ShowDialog() == true)
                {
                    foreach (string name in ofd.FileNames)
                    {
                        int c = 0;
                        int n = listView1.Items.Count;
                        for (int i = 0; i < n; i++)
                        {
                            if (listView1.Items[i].ToString() == name)
                            {
                                c = 1;
                                break;
                            }
                        }
                        if (c == 0)
                        {
                            listView1.Items.Add(name);
                        }
                    }
                }
            }
        }

        private void button4_Click(object sender, RoutedEventArgs e)
        {
            // Each pass removes one selected entry, and removing it also drops it from
            // SelectedItems, so the loop ends once nothing is selected.
            while(listView1.SelectedItems.Count > 0)
            {
                string s = listView1.SelectedItems[0].ToString();
                int n = listView1.Items.Count;
                // The search runs from the end and removes the last entry whose text matches.
                // Since button3 prevents duplicates, that is the selected one.
                for (int i = n-1; i >=0; --i)
                {
                    if (s == listView1.Items[i].ToString())
                    {
                        listView1.Items.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void button5_Click(object sender, RoutedEventArgs e)
        {
            int index = listView1.SelectedIndex;
            // An index of 0 (already first) or -1 (no selection) leaves the list unchanged.
            if (index >= 1)
            {
                object obj = listView1.Items[index];
                // Moving an item means removing it and then reinserting it one place up.
                // Reselecting and scrolling keep it in view so it can be moved again.
                listView1.Items.RemoveAt(index);
                listView1.Items.Insert(index - 1, obj);
                listView1.SelectedIndex = index - 1;
                listView1.ScrollIntoView(obj);
            }
        }

        private void button6_Click(object sender, RoutedEventArgs e)
        {
            int index = listView1.SelectedIndex;
            // A selection on the last item, or no selection at all, is ignored.
            if (index >= 0 && index < listView1.Items.Count - 1)
            {
                object obj = listView1.Items[index];
                listView1.Items.RemoveAt(index);
                listView1.Items.Insert(index + 1, obj);
                listView1.SelectedIndex = index + 1;
                listView1.ScrollIntoView(obj);
            }
        }
    }
}
