/*
 * Starts the application in one of three ways, chosen by the command line arguments. With no
 * arguments, the main window is shown modally and the app shuts down once it closes. With
 * arguments, each recognised -name=value option is copied into a field of the main window. If no
 * -input option is given, usage text goes to the parent console; otherwise an output name is
 * derived and, for a .xps input, the main window's CommandLineConvert does the conversion. Every
 * path ends in Shutdown.
 */
using System;
using System.Windows;
using System.IO;
using System.Runtime.InteropServices;
using XPSToPDF.Properties;

using System.Windows.Xps;
using System.Windows.Xps.Packaging;

using PdfSharp;
using PdfSharp.Pdf;
using PdfSharp.Drawing;

namespace XPSTOPDF
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : System.Windows.Application
    {
        /// <summary>
        /// Created in OnStartup before the arguments are read, so option values can be stored on it
        /// whether it is shown or only used for CommandLineConvert.
        /// </summary>
        Window1 mainwin;

        // Attaches a console to the application.
        [DllImport("Kernel32.dll")]
        public static extern bool AttachConsole(int processId);

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            mainwin = new XPSTOPDF.Window1();

            string[] args = e.Args;
            int theLength = args.Length;

            // With no arguments the dialog blocks here until the user closes it; the loop below
            // then sees no options, the else branch finds no .xps input, and Shutdown ends the
            // app.
            if (theLength == 0)
            {
                // Show the main window.
                mainwin.ShowDialog();
            }

            string inputFileName = "";
            string outputFileName = "";
            string argString = "";
            int itmp;
            int resolutionVal;
            bool autoPageVal;
            
            PdfSharp.PageSize pageSizeVal;
            int stretchModeVal;

            // Defaults for an option that is absent or not recognised: 300 dpi, automatic page
            // size, Letter and stretch mode 0. Each is copied to the main window only when its
            // option appears.
            resolutionVal = 300;
            autoPageVal = true;
            pageSizeVal = PageSize.Letter;
            stretchModeVal = 0;


            // Set to 1 when the matching option is seen; a later -input or -output wins over an
            // earlier one because each match replaces the stored name.
            int found_input = 0;
            int found_output = 0;

            for (itmp = 0; itmp < theLength; itmp++)
            {
                // Prefixes are matched case-sensitively, and the value is the rest of the
                // argument, cut off by the prefix length (7 for -input=); an argument matching no
                // prefix is ignored.
                if (args[itmp].StartsWith("-input="))
                {
                    inputFileName = args[itmp].Substring(7);
                    found_input = 1;
                }
                else if (args[itmp].StartsWith("-output="))
                {
                    outputFileName = args[itmp].Substring(8);
                    found_output = 1;
                }
                else if (args[itmp].StartsWith("-doctitle="))
                {
                    mainwin.docStrTitle = args[itmp].Substring(10);
                }
                else if (args[itmp].StartsWith("-docauthor="))
                {
                    mainwin.docStrAuthor = args[itmp].Substring(11);
                }
                else if (args[itmp].StartsWith("-docapplication="))
                {
                    mainwin.docStrCreator = args[itmp].Substring(16);
                }
                else if (args[itmp].StartsWith("-docsubject="))
                {
                    mainwin.docStrSubject = args[itmp].Substring(12);
                }
                else if (args[itmp].StartsWith("-dockeywords="))
                {
                    mainwin.docStrKeywords = args[itmp].Substring(13);
                }

                else if (args[itmp].StartsWith("-resolution="))
                {
                    argString = args[itmp].Substring(12);
                    // A value that is not a number keeps the current resolution, which starts at
                    // 300. Numbers are clamped to 96..1200, so 50 becomes 96 and 2000 becomes 1200.
                    int parsedVal;
                    if (int.TryParse(argString, out parsedVal))
                    {
                        resolutionVal = parsedVal;
                    }
                    if (resolutionVal < 96)
                    {
                        resolutionVal = 96;
                    }
                    if (resolutionVal > 1200)
                    {
                        resolutionVal = 1200;
                    }
                    mainwin.resolution = resolutionVal;
                }

                else if (args[itmp].StartsWith("-autopage="))
                {
                    argString = args[itmp].Substring(10);
                    argString = argString.ToLower();
                    // Only the text false, in any case, turns automatic page sizing off; any other
                    // value keeps the current setting, which starts as true.
                    if (argString == "false")
                    {
                        autoPageVal = false;
                    }
                    mainwin.autoPage = autoPageVal;
                }

                else if (args[itmp].StartsWith("-pagesize="))
                {
                    argString = args[itmp].Substring(10);
                    argString = argString.ToLower();
                    // The value is lower-cased first, so A4 and a4 both match; a value not listed
                    // here keeps the current size, which starts as Letter.
                    if (argString == "a4")
                    {
                        pageSizeVal = PageSize.A4;
                    }
                    else if (argString == "legal")
                    {
                        pageSizeVal = PageSize.Legal;
                    }
                    else if (argString == "executive")
                    {
                        pageSizeVal = PageSize.Executive;
                    }
                    else if (argString == "a3")
                    {
                        pageSizeVal = PageSize.A3;
                    }

                    mainwin.pageSizeToUse = pageSizeVal;
                }

                else if (args[itmp].StartsWith("-stretchmode="))
                {
                    argString = args[itmp].Substring(13);
                    // Only the exact text 1 selects stretch mode 1; any other value keeps the
                    // current mode, which starts at 0.
                    if (argString == "1")
                    {
                        stretchModeVal = 1;
                    }
                    mainwin.stretchMode = stretchModeVal;
                }
            }

            // If args were given but no input file was specified,
            // they need some help.
            if ((theLength > 0) && (found_input == 0))
            {
                string str1 = "\r\nCommand Line Usage:\r\n";
                string str2 = "XPSToPDF -input=\"sample.xps\"\r\n \r\n";
                string str3 = "Parameters:\r\n";
                string str4 = "-input=<XPS File>\r\n";
                string str5 = "-output=<PDF File>\r\n";
                string str_autopage = "-autopage=true | false :: Auto Select Page Size\r\n";
                string str_pagesize = "-pagesize=Letter | A4 | A3 | Legal | Executive : Valid only if -autopage=false \r\n";
                string str_stretchmode = "-stretchmode=0 | 1 : Valid only if -autopage=false\r\n";
                string str_resolution = "-resolution=96 to 1200\r\n";

                string str_doctitle = "-doctitle=<Document Title>\r\n";
                string str_docauthor = "-docauthor=<Document Author>\r\n";
                string str_docapplication = "-docapplication=<Document Application>\r\n";
                string str_docsubject = "-docsubject=<Document Subject>\r\n";
                string str_dockeywords = "-dockeywords=<Document Keywords>\r\n";

                string str6 = "\r\nExamples:\r\n";
                string str7 = "XPSToPDF -input=\"sample.xps\" -resolution=200\r\n";
                string str8 = "XPSToPDF -input=\"sample.xps\" -doctitle=\"PDF Converter\"\r\n";
                string str9 = "XPSToPDF -input=\"sample.xps\" -autopage=false  -pagesize=A4\r\n";
                string str10 = "XPSToPDF -input=\"sample.xps\" -output=\"outfile.pdf\"\r\n";

                string totalStr = str1 + str2 + str3 + str4 + str5 + str_doctitle + str_docauthor + str_docapplication + str_docsubject + str_dockeywords
                    + str_autopage + str_pagesize + str_stretchmode + str_resolution + str6 + str7 + str8 + str9 + str10;

                // Attach a console window so we can print out the args help info.    
                AttachConsole(-1);

                // AttachConsole(-1) asks for the parent process's console, so this text appears in
                // the command shell that started the app.
                Console.WriteLine(totalStr);
                // The window was never shown on this path, because arguments were present, so it
                // is only closed before Shutdown.
                mainwin.Close();
            }
            else
            {
                // Do the conversion and close the app.

                string inFileName = inputFileName;
                string outFileName = "";
                string thedot = "";

                // The default output name comes from the input name: a trailing .xps in any case
                // is replaced by .pdf, otherwise .pdf is appended. For example, report.XPS becomes
                // report.pdf, report becomes report.pdf, and a.x becomes a.x.pdf.
                if (inFileName.Length > 4)
                {
                    thedot = inFileName.Substring(inFileName.Length - 4, 4);
                    thedot = thedot.ToLower();
                    if (thedot == ".xps")
                    {
                        outFileName = inFileName.Substring(0, inFileName.Length - 4) + ".pdf";
                    }
                    else
                    {
                        outFileName = inFileName + ".pdf";
                    }
                }
                else
                {
                    outFileName = inFileName + ".pdf";
                }

                // An -output value replaces the default; .pdf is added unless its last four
                // characters already are .pdf, so out.txt becomes out.txt.pdf, while a name of
                // four characters or fewer such as out is used as given.
                if (found_output == 1)
                {
                    outFileName = outputFileName;
                    if (outFileName.Length > 4)
                    {
                        string dotstr = outFileName.Substring(outFileName.Length - 4, 4);
                        dotstr = dotstr.ToLower();
                        if (dotstr != ".pdf")
                        {
                            outFileName = outFileName + ".pdf";
                        }
                    }

                }
                

                // thedot is only set when the input name is longer than four characters, so
                // conversion runs only for input names ending in .xps; other inputs reach Shutdown
                // with no output.
                if (thedot == ".xps")
                {
                    mainwin.CommandLineConvert(inFileName, outFileName);
                    mainwin.Close();
                }
            }

            // Make sure the app closes                
            Shutdown();
        }
    }
}
