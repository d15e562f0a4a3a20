/*
 * Silently prints a PDF through Adobe Reader. Run reads command-line options into the static
 * fields, then waits on a named mutex so only one instance prints at a time. SetPrintParams writes
 * a copy of the input PDF into the temp folder with document-level JavaScript that applies those
 * options and calls trustedSilentPrint. Run then opens the copy in acrord32.exe and watches the
 * reader's window title to tell when the document has been handled, then kills the reader, deletes
 * the copy and releases the mutex.
 */
using System;
using System.Diagnostics;
using System.Drawing.Printing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using iTextSharp.text.pdf;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using ixtaVia.My.Resources;

namespace ixtaVia;

/// <summary>
/// Holds all state in static fields, which Run fills before SetPrintParams reads them, so
/// SetPrintParams is only meaningful after option parsing.
/// </summary>
internal static class Main
{
    // System Functions
    [DllImport("user32.dll", EntryPoint = "SendMessageA", CharSet=CharSet.Ansi, SetLastError=true, ExactSpelling=true)]
    private static extern int SendMessage(int hwnd, int wMsg, int wParam, [MarshalAs(UnmanagedType.VBByRefStr)] ref string lParam);

    [DllImport("user32.dll", EntryPoint = "GetWindowTextA", CharSet=CharSet.Ansi, SetLastError=true, ExactSpelling=true)]
    private static extern int GetWindowText(IntPtr hwnd, StringBuilder lpString, int length);

    [DllImport("user32", EntryPoint = "ShowWindow", CharSet=CharSet.Ansi, SetLastError=true, ExactSpelling=true)]
    private static extern long ShowWindow(long hwnd, int nCmdShow);

    // Global Variables
    private static string strTmpFile;
    /// <summary>
    /// Path.GetTempPath ends with a directory separator, so file names are appended to it directly.
    /// </summary>
    private static string strTmpFolder = Path.GetTempPath();
    private static string strFilePDF;
    private static string strPrinter;
    private static int intCopies = 1;
    private static string strScaling = "fit";
    private static bool blnAutoRotate = false;
    private static bool blnAutoCenter = false;
    private static bool blnLandscape = false;
    /// <summary>
    /// Page numbers stay one-based here until SetPrintParams rewrites them as zero-based; zero
    /// means the option was not given.
    /// </summary>
    private static int intFromPage = 0;
    private static int intToPage = 0;
    private static bool blnAutoPaperSource = false;
    private static int intQSize = 0;

    // Main Body
    [STAThread]
    public static void Run()
    {
        try
        {
            // Parameters
            string[] arguments = Environment.GetCommandLineArgs();
            // Options are matched case-insensitively and anything unrecognised, including the
            // program path in slot 0, is skipped; options that take a value advance i past it.
            for (int i = 0; i <= arguments.Length - 1; i++)
            {
                switch (arguments[i].ToLower())
                {
                    // PDF input file
                    case "-file":
                        if (!System.IO.File.Exists(arguments[i + 1]))
                        {
                            throw (new Exception(arguments[i + 1] + ": File Not Found."));
                        }

                        strFilePDF = arguments[i + 1];
                        // The timestamp keeps temporary copies of the same input from colliding.
                        // The name is also what the window-title loop later searches for.
                        strTmpFile = Path.GetFileNameWithoutExtension(strFilePDF) + "_TMP_" + Strings.Format(DateAndTime.Now, "yyyyMMddHHmmss");
                        i = i + 1;
                        break;
                    
                    // Printer name
                    case "-printer":
                        strPrinter = arguments[i + 1];
                        // The name is checked against the installed printers before it is escaped,
                        // since the escaped form would no longer match.
                        if (new PrinterSettings { PrinterName = strPrinter }.IsValid == false)
                        {
                            throw (new Exception(strPrinter + ": Invalid printer."));
                        }
                        else if (strPrinter.Contains("\\"))
                        {
                            // The name is inserted into a JavaScript string literal, so each
                            // backslash is doubled: \\srv\P becomes \\\\srv\\P.
                            strPrinter = strPrinter.Replace("\\", "\\\\");
                        }

                        // Double quotes are escaped for the same string literal.
                        strPrinter = strPrinter.Replace("\"", "\\\"");
                        i = i + 1;
                        break;

                    // Copies
                    case "-copies":
                        if (Versioned.IsNumeric(arguments[i + 1]) == false)
                        {
                            throw (new Exception(arguments[i + 1] + ": Invalid number."));
                        }

                        // IsNumeric accepts decimals, and ToInteger rounds them, so 2.7 becomes 3
                        // copies.
                        intCopies = Conversions.ToInteger(arguments[i + 1]);
                        i = i + 1;
                        break;

                    // Scaling
                    case "-scaling":
                        strScaling = arguments[i + 1];
                        // Only these three values are accepted because the text is appended
                        // in lower case as pp.constants.handling.<value> in the print script.
                        if (strScaling.ToLower() != "none" & strScaling.ToLower() != "fit" & strScaling.ToLower() != "shrink")
                        {
                            throw (new Exception(strScaling + ": Invalid argument."));
                        }

                        i = i + 1;
                        break;

                    // Auto Rotate
                    case "-autorotate":
                        blnAutoRotate = true;
                        break;

                    // Auto Center
                    case "-autocenter":
                        blnAutoCenter = true;
                        break;

                    // Landscape Mode
                    case "-landscape":
                        blnLandscape = true;
                        break;

                    // Portrait Mode
                    case "-portrait":
                        blnLandscape = false;
                        break;

                    // From Page
                    case "-from":
                        if (Versioned.IsNumeric(arguments[i + 1]) == false)
                        {
                            throw (new Exception(arguments[i + 1] + ": Invalid number."));
                        }

                        intFromPage = Conversions.ToInteger(arguments[i + 1]);
                        i = i + 1;
                        break;

                    // To Page
                    case "-to":
                        if (Versioned.IsNumeric(arguments[i + 1]) == false)
                        {
                            throw (new Exception(arguments[i + 1] + ": Invalid number."));
                        }

                        intToPage = Conversions.ToInteger(arguments[i + 1]);
                        i = i + 1;
                        break;

                    case "-autosource":
                        blnAutoPaperSource = true;
                        break;

                    case "-qsize":
                        if (Versioned.IsNumeric(arguments[i + 1]) == false)
                        {
                            throw (new Exception(arguments[i + 1] + ": Invalid number."));
                        }

                        intQSize = Conversions.ToInteger(arguments[i + 1]);
                        i = i + 1;
                        break;
                }
            }

            // A from page is only compared when a to page was given, so -from 5 alone is accepted
            // and prints from page 5 to the last page.
            if (intToPage > 0 & intFromPage > intToPage)
            {
                throw (new Exception("Invalid page range."));
            }
        }
        catch (Exception ex)
        {
            // Any parsing or validation error prints its message and ends the process with exit
            // code 1 before the mutex or any temp file exists.
            ProjectData.SetProjectError(ex);
            Console.WriteLine(ex.Message);
            Environment.Exit(1);
            ProjectData.ClearProjectError();
        }

        var blnNewApp = true;
        // Asks to own the mutex on creation; blnNewApp comes back false when another instance
        // already created it, in which case this instance does not own it yet.
        var mutex = new System.Threading.Mutex(blnNewApp, "IxtaVia", out blnNewApp);
        if (blnNewApp == false)
        {
            try
            {
                // Blocks until the running instance calls ReleaseMutex, so prints from several
                // invocations run one after another.
                mutex.WaitOne(System.Threading.Timeout.Infinite);
            }
            catch (System.Threading.AbandonedMutexException ex)
            {
                // An abandoned mutex still passes ownership to this waiter, so the exception is
                // cleared and printing continues.
                ProjectData.SetProjectError(ex);
                ProjectData.ClearProjectError();
            }
        }

        // Must run before the reader starts, because it creates the temp PDF the reader opens.
        SetPrintParams();

        // Buid Adobe PDF Reader Function
        var info = new ProcessStartInfo();
        info.FileName = "acrord32.exe";
        // The path is quoted so folders or names with spaces reach the reader as one argument.
        info.Arguments = "\"" + strTmpFolder + strTmpFile + ".pdf\"";
        info.WindowStyle = ProcessWindowStyle.Minimized;
        info.UseShellExecute = true;
        info.CreateNoWindow = false;

        var proc = new Process();
        proc.StartInfo = info;
        proc.Start();
        // Lowered priority only affects the reader process, not this one.
        proc.PriorityClass = ProcessPriorityClass.BelowNormal;

    	// Detect when PDF loaded and ready to print
        var Yep = false;
        // Window titles longer than 255 characters are cut off, which is enough as long as the
        // temp name appears early in the title.
        var Buffer = new StringBuilder(255);
        try
        {
            do
            {
                System.Threading.Thread.Sleep(200);
                // The process is looked up again on each pass so the current main window handle is
                // read rather than one cached on proc.
                GetWindowText(Process.GetProcessById(proc.Id).MainWindowHandle, Buffer, Buffer.Capacity);
                // Yep records that the temp document has appeared in the title at least once.
                if (!Yep & Buffer.ToString().Contains(strTmpFile))
                    Yep = true;
            }
            while (!(Yep & !Buffer.ToString().Contains(strTmpFile)));

            // The loop ends only once the title stopped containing the temp name after having
            // shown it, taken as the document having been processed; the reader is then killed
            // instead of closed.
            proc.Kill();
            // The temp copy is deleted only after the reader is gone; if it were still open the
            // delete could fail and land in the catch below.
            System.IO.File.Delete(strTmpFolder + strTmpFile + ".pdf");
        }
        catch (Exception ex)
        {
            ProjectData.SetProjectError(ex);
            Console.WriteLine(ex.Message);
            Environment.Exit(1);
            ProjectData.ClearProjectError();
        }

        Resources.ResourceManager.ReleaseAllResources();
        System.Threading.Thread.Sleep(200);
        // Releasing the mutex lets the next waiting instance continue past its WaitOne.
        mutex.ReleaseMutex();
		
    }

    /// <summary>
    /// Builds the print script from the parsed options and stamps it into the temp copy; it also
    /// rewrites intFromPage and intToPage to zero-based values, so it must be called only once.
    /// </summary>
    public static void SetPrintParams()
    {
        var pdfReader = new PdfReader(strFilePDF);
        // FileMode.Create overwrites any earlier file with the same temp name.
        var pdfStream = new FileStream(strTmpFolder + strTmpFile + ".pdf", FileMode.Create);

        var pdfStamp = new PdfStamper(pdfReader, pdfStream);

        // Aku Print Function
        var sbJavaScript = new StringBuilder();
        sbJavaScript.Append("var pp = this.getPrintParams();");

        // Print flags
        sbJavaScript.Append("var fv = pp.constants.flagValues;");

        // Silent interaction
        sbJavaScript.Append("pp.interactive = pp.constants.interactionLevel.silent;");

        // Printer name
        sbJavaScript.Append("pp.printerName = \"" + strPrinter + "\";");

        // Copies
        sbJavaScript.Append("pp.NumCopies = " + Conversions.ToString(intCopies) + ";");

        // Page range
        intFromPage = Conversions.ToInteger(Interaction.IIf(intFromPage > 0, intFromPage - 1, 0));
        // With no range given on a 10-page file the values become 0 and 9; -from 2 -to 5 becomes 1
        // and 4.
        intToPage = Conversions.ToInteger(Interaction.IIf(intToPage > 0, intToPage - 1, pdfReader.NumberOfPages - 1));

        // Convert to zero index for Adobe Reader
        sbJavaScript.Append("pp.firstPage = " + Conversions.ToString(intFromPage) + ";");
        sbJavaScript.Append("pp.lastPage = " + Conversions.ToString(intToPage) + ";");

        // Scaling mode: none, fit, shrink
        sbJavaScript.Append("pp.pageHandling = pp.constants.handling." + strScaling.ToLower() + ";");

        // Auto Rotate
        if (blnAutoRotate == true)
            sbJavaScript.Append("pp.nUpAutoRotate = true;");
        else
        {
            sbJavaScript.Append("pp.nUpAutoRotate = false;");
            // Without -autorotate, rotation is both switched off and suppressed by flag; centering
            // below is likewise suppressed unless -autocenter was given.
            sbJavaScript.Append("pp.flags |= fv.suppressRotate;");
        }

        // Auto Center
        if (blnAutoCenter == false)
            sbJavaScript.Append("pp.flags |= fv.suppressCenter;");

        // Auto Source by page size
        if (blnAutoPaperSource == true)
            sbJavaScript.Append("pp.flags |= fv.setPageSize;");

        // Do Sillent Page Print
        sbJavaScript.Append("trustedSilentPrint(this, pp, " + Conversions.ToString(intFromPage) + ", " + Conversions.ToString(intToPage) + ", " + Conversions.ToString(intQSize) + ");");

        // Document-level JavaScript runs when the reader opens the file, which is what starts the
        // print without user interaction.
        pdfStamp.JavaScript = sbJavaScript.ToString();
        pdfStream.Flush();
        // Closing the stamper writes the modified PDF into pdfStream; until then the temp file is
        // incomplete.
        pdfStamp.Close();
    }
}
