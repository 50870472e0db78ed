using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Windows.Xps.Packaging;

using PdfSharp;
using PdfSharp.Pdf;
using PdfSharp.Drawing;

namespace XPSTOPDF
{
    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>
    public partial class Window1 : Window
    {
        // The options of every conversion. App sets them from the command line and never shows
        // the window; when it is shown, ReadOptions copies the controls into them.
        public string docStrTitle = "", docStrAuthor = "", docStrCreator = "", docStrKeywords = "", docStrSubject = "";
        public int resolution = 300;
        public bool autoPage = true;
        public PageSize pageSizeToUse = PageSize.Letter;
        public int stretchMode = 0;

        // Created by MergeWindow for each merge; AutoConvert adds the pages to it.
        public PdfDocument mergeDocument;

        public Window1()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Writes the pages of one XPS file into a new PDF. Returns false, after a message box,
        /// when the XPS file cannot be converted or the PDF cannot be saved.
        /// </summary>
        public bool CommandLineConvert(string inFileName, string outFileName)
        {
            PdfDocument document = new PdfDocument();
            SetDocumentInfo(document);
            if (!AddXpsPages(inFileName, document, this))
            {
                return false;
            }
            try
            {
                document.Save(outFileName);
            }
            catch (Exception ex)
            {
                // For example, the PDF is open in a viewer, or the XPS file has no pages.
                MessageBox.Show(this, "Could not save " + outFileName + "\n\n" + ex.Message, "XPS To PDF Converter", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// MergeWindow calls this for each listed file in list order, with mode 1, the only mode:
        /// the pages go into mergeDocument and the progress bar shows index of total.
        /// </summary>
        public void AutoConvert(string xpsName, ref ProgressBar progressBar, Window owner, int total, int index, int mode)
        {
            SetDocumentInfo(mergeDocument);
            AddXpsPages(xpsName, mergeDocument, owner);
            progressBar.Maximum = total;
            progressBar.Value = index;
            // The merge runs on the UI thread: let the bar repaint before the next file.
            progressBar.Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate { }));
        }

        private void SetDocumentInfo(PdfDocument document)
        {
            document.Info.Title = docStrTitle;
            document.Info.Author = docStrAuthor;
            document.Info.Subject = docStrSubject;
            document.Info.Keywords = docStrKeywords;
            document.Info.Creator = docStrCreator;
        }

        /// <summary>
        /// Adds a PDF page for each page of the XPS file. A file that cannot be opened or
        /// converted is reported in a message box owned by owner, and false is returned.
        /// </summary>
        private bool AddXpsPages(string xpsName, PdfDocument document, Window owner)
        {
            try
            {
                XpsDocument xpsDocument = new XpsDocument(xpsName, FileAccess.Read);
                try
                {
                    DocumentPaginator paginator = xpsDocument.GetFixedDocumentSequence().DocumentPaginator;
                    for (int i = 0; i < paginator.PageCount; i++)
                    {
                        AddPage(paginator.GetPage(i), document);
                    }
                }
                finally
                {
                    // Closed so that the XPS file does not stay locked.
                    xpsDocument.Close();
                }
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(owner, "Could not convert " + xpsName + "\n\n" + ex.Message, "XPS To PDF Converter", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        /// <summary>
        /// Renders the XPS page to a bitmap at resolution DPI and places it on a new PDF page:
        /// the XPS page's own size with autoPage, else pageSizeToUse, where stretchMode 0 fits
        /// the image evenly, centred, and 1 stretches it over the whole page.
        /// </summary>
        private void AddPage(DocumentPage xpsPage, PdfDocument document)
        {
            // XPS sizes are in 1/96 inch.
            double width = xpsPage.Size.Width;
            double height = xpsPage.Size.Height;
            RenderTargetBitmap bitmap = new RenderTargetBitmap((int)(width * resolution / 96), (int)(height * resolution / 96), resolution, resolution, PixelFormats.Pbgra32);

            // White first, so that what the page leaves transparent is not black in the PDF.
            DrawingVisual background = new DrawingVisual();
            using (DrawingContext dc = background.RenderOpen())
            {
                dc.DrawRectangle(Brushes.White, null, new Rect(xpsPage.Size));
            }
            bitmap.Render(background);
            bitmap.Render(xpsPage.Visual);

            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(new FormatConvertedBitmap(bitmap, PixelFormats.Bgr24, null, 0)));
            MemoryStream stream = new MemoryStream();
            encoder.Save(stream);
            stream.Position = 0;

            PdfPage page = document.AddPage();
            if (autoPage)
            {
                // PDF points are 1/72 inch.
                page.Width = XUnit.FromPoint(width * 72 / 96);
                page.Height = XUnit.FromPoint(height * 72 / 96);
            }
            else
            {
                page.Size = pageSizeToUse;
            }

            double pageWidth = page.Width.Point;
            double pageHeight = page.Height.Point;
            double x = 0, y = 0, w = pageWidth, h = pageHeight;
            if (!autoPage && stretchMode == 0)
            {
                double scale = Math.Min(pageWidth / width, pageHeight / height);
                w = width * scale;
                h = height * scale;
                x = (pageWidth - w) / 2;
                y = (pageHeight - h) / 2;
            }

            using (XImage image = XImage.FromStream(stream))
            using (XGraphics gfx = XGraphics.FromPdfPage(page))
            {
                gfx.DrawImage(image, x, y, w, h);
            }
        }

        /// <summary>
        /// Copies what the user set in the window into the option fields.
        /// </summary>
        private void ReadOptions()
        {
            resolution = int.Parse(((ComboBoxItem)comboBox1.SelectedItem).Content.ToString());
            autoPage = checkBox1.IsChecked == true;
            pageSizeToUse = (PageSize)Enum.Parse(typeof(PageSize), ((ComboBoxItem)comboBox2.SelectedItem).Content.ToString());
            stretchMode = comboBox3.SelectedIndex;
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog ofd = new Microsoft.Win32.OpenFileDialog();
            ofd.Filter = "Project Files (*.xps)|*.xps";
            if (ofd.ShowDialog() == true)
            {
                textBox1.Text = ofd.FileName;
            }
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            if (textBox1.Text == "")
            {
                MessageBox.Show(this, "Please choose an XPS file first.", "XPS To PDF Converter", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            Microsoft.Win32.SaveFileDialog sfd = new Microsoft.Win32.SaveFileDialog();
            sfd.Filter = "Project Files (*.pdf)|*.pdf";
            sfd.FileName = Path.ChangeExtension(textBox1.Text, ".pdf");
            if (sfd.ShowDialog() != true)
            {
                return;
            }

            ReadOptions();
            this.Cursor = System.Windows.Input.Cursors.Wait;
            bool converted = CommandLineConvert(textBox1.Text, sfd.FileName);
            this.Cursor = System.Windows.Input.Cursors.Arrow;
            if (converted)
            {
                MessageBox.Show(this, "Conversion completed.", "XPS To PDF Converter", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        private void button3_Click(object sender, RoutedEventArgs e)
        {
            DocInfoWindow docInfoWindow = new DocInfoWindow();
            docInfoWindow.Owner = this;
            docInfoWindow.docStrTitle = docStrTitle;
            docInfoWindow.docStrAuthor = docStrAuthor;
            docInfoWindow.docStrSubject = docStrSubject;
            docInfoWindow.docStrKeywords = docStrKeywords;
            docInfoWindow.docStrCreator = docStrCreator;
            docInfoWindow.ShowDialog();
            if (docInfoWindow.returnVal == "OK")
            {
                docStrTitle = docInfoWindow.docStrTitle;
                docStrAuthor = docInfoWindow.docStrAuthor;
                docStrSubject = docInfoWindow.docStrSubject;
                docStrKeywords = docInfoWindow.docStrKeywords;
                docStrCreator = docInfoWindow.docStrCreator;
            }
        }

        private void button4_Click(object sender, RoutedEventArgs e)
        {
            ReadOptions();
            MergeWindow mergeWindow = new MergeWindow();
            mergeWindow.Owner = this;
            mergeWindow.parentWindow = this;
            mergeWindow.ShowDialog();
        }

        private void button5_Click(object sender, RoutedEventArgs e)
        {
            AboutWindow aboutWindow = new AboutWindow();
            aboutWindow.Owner = this;
            aboutWindow.ShowDialog();
        }
    }
}
