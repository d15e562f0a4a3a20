// Stand-in for Adobe Reader, a host program that is not rebuilt here. It opens the PDF named on its
// command line, runs the folder-level scripts of the Javascripts folder beside it, then the
// document's own JavaScript with the document as `this`, giving them only what ixtaVia's scripts
// call; print hands the pages to CUPS's lp. The window title is kept in <temp folder>/acrord32.title
// for stubs/user32.c. Like the reader, it stays open until it is killed.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using iTextSharp.text.pdf;
using Jint;
using Jint.Native;
using Jint.Native.Object;

internal static class Reader
{
    private static readonly string TitleFile = Path.Combine(Path.GetTempPath(), "acrord32.title");

    public static void Main(string[] args)
    {
        var file = args[0];
        File.WriteAllText(TitleFile, Path.GetFileName(file) + " - Adobe Reader");
        var document = new PdfReader(file);

        // The document is the global object, so it is `this` to the document's script.
        var engine = new Engine();
        engine.Execute("var app = { trustedFunction: function (f) { return f; }, beginPriv: function () {}, endPriv: function () {} };"
            + "function getPrintParams() { return { constants: { interactionLevel: { automatic: 0, full: 1, silent: 2 },"
            + " flagValues: { suppressCenter: 1, suppressRotate: 2, setPageSize: 4 }, handling: { none: 0, fit: 1, shrink: 2 } },"
            + " interactive: 1, printerName: '', NumCopies: 1, firstPage: 0, lastPage: " + (document.NumberOfPages - 1) + ", flags: 0 }; }");
        engine.SetValue("print", new Action<JsValue>(pp => Print(file, pp.AsObject())));
        engine.SetValue("closeDoc", new Action(() => File.WriteAllText(TitleFile, "Adobe Reader")));
        foreach (var script in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Javascripts"), "*.js"))
        {
            engine.Execute(File.ReadAllText(script));
        }
        engine.Execute(document.JavaScript);
        Thread.Sleep(Timeout.Infinite);
    }

    // Pages firstPage to lastPage (zero-based), NumCopies copies, scaled as pageHandling says, on
    // printerName or the default printer. A pageHandling that is no handling constant throws.
    private static void Print(string file, ObjectInstance pp)
    {
        var printer = pp.Get("printerName").ToString();
        var pages = (pp.Get("firstPage").AsNumber() + 1) + "-" + (pp.Get("lastPage").AsNumber() + 1);
        var scaling = new[] { "none", "fit", "auto-fit" }[(int)pp.Get("pageHandling").AsNumber()];
        var options = (printer == "" ? "" : "-d \"" + printer + "\" ") + "-n " + pp.Get("NumCopies") + " -P " + pages + " -o print-scaling=" + scaling;
        Process.Start("lp", options + " \"" + file + "\"").WaitForExit();
    }
}
