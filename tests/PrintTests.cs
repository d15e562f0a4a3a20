using System.Text.RegularExpressions;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace Tests;

// ixtaVia started as the README says, after RunOnce has installed ixtaVia.js, on a ten-page PDF
// whose pages read "Page 1" to "Page 10"; the queue Office prints into /tmp/office.pdf.
public class PrintTests
{
    [Fact]
    public void PrintsRangeAndCopiesOnPrinterAndDeletesCopy()
    {
        var (code, jobs, printed, left) = Print("-printer Office -copies 2 -from 3 -to 7");

        Assert.Equal(0, code);
        Assert.Equal(1, jobs);
        Assert.Equal("3 3 4 4 5 5 6 6 7 7", printed);
        Assert.Empty(left);
    }

    [Fact]
    public void PrintsQueuesOfQSizePagesOnDefaultPrinter()
    {
        var (code, jobs, printed, _) = Print("-qsize 2 -from 3 -to 7");

        Assert.Equal(0, code);
        // With -qsize 2 over pages 3 to 7, the jobs are 3-4, 5-6 and 7, so the last job holds page
        // 7 alone.
        Assert.Equal(3, jobs);
        Assert.Equal("7", printed);
    }

    [Fact]
    public void PrintsWithScalingGivenInAnyCase()
    {
        var (code, jobs, _, left) = Print("-scaling Shrink");

        Assert.Equal(0, code);
        Assert.Equal(1, jobs);
        Assert.Empty(left);
    }

    // Exit code, print jobs sent, pages of the last job, and the PDFs left in the temp folder.
    static (int, int, string, string[]) Print(string options)
    {
        Assert.Equal(0, Mono.Run("mono bin/RunOnce.exe", ("MONO_REGISTRY_PATH", Mono.Registry())).Code);
        var temp = Directory.CreateTempSubdirectory().FullName;
        var pdf = Path.Combine(temp, "ten.pdf");
        var document = new Document();
        PdfWriter.GetInstance(document, new FileStream(pdf, FileMode.Create));
        document.Open();
        for (var page = 1; page <= 10; page++)
        {
            document.NewPage();
            document.Add(new Paragraph("Page " + page));
        }
        document.Close();
        var before = Jobs();

        var (code, _) = Mono.Run("mono bin/ixtaVia.exe -file " + pdf + " " + options, ("TMPDIR", temp),
            ("PATH", "/opt/acrord32:" + Environment.GetEnvironmentVariable("PATH")), ("LD_LIBRARY_PATH", Mono.Root + "/stubs"));

        while (Mono.Run("lpstat -o Office").Output != "") Thread.Sleep(200);
        // /tmp/office.pdf holds only the latest job, so these are that job's page numbers in print
        // order.
        var printed = Regex.Matches(Mono.Run("pdftotext /tmp/office.pdf -").Output, @"Page (\d+)").Select(m => m.Groups[1].Value);
        // The *_TMP_* pattern picks out PDFs left in TMPDIR; the first and third tests require
        // none.
        return (code, Jobs() - before, string.Join(" ", printed), Directory.GetFiles(temp, "*_TMP_*"));
    }

    static int Jobs() => Mono.Run("lpstat -W all -o Office").Output.Split('\n', StringSplitOptions.RemoveEmptyEntries).Length;
}
