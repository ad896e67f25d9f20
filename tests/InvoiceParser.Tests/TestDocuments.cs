using System.Diagnostics;
using System.IO;

/// <summary>
/// Invoice PDFs made by Ghostscript (pdfwrite) from a few PostScript lines, once per test run.
/// </summary>
internal static class TestDocuments
{
    internal static readonly string Folder = Path.Combine(Path.GetTempPath(), "InvoiceParser.Tests");

    const string Invoice = @"%!PS
/Helvetica findfont 14 scalefont setfont
72 720 moveto (INVOICE) show
72 690 moveto (Invoice Number: INV-1042) show
72 670 moveto (Invoice Date: 2026-03-15) show
72 650 moveto (Total Due: 1,250.50) show
showpage
";

    internal static string InvoicePdf => Make("invoice.pdf", "");

    internal static string EncryptedInvoicePdf => Make("invoice-encrypted.pdf", "-sOwnerPassword=owner -sUserPassword=secret -dEncryptionR=3 -dKeyLength=128");

    internal static string WriteFile(string name, string text)
    {
        Directory.CreateDirectory(Folder);
        string path = Path.Combine(Folder, name);
        File.WriteAllText(path, text);
        return path;
    }

    static string Make(string name, string options)
    {
        string pdf = Path.Combine(Folder, name);
        if (File.Exists(pdf))
            return pdf;
        string ps = WriteFile(Path.ChangeExtension(name, ".ps"), Invoice);
        using (var gs = Process.Start(new ProcessStartInfo("gs", $"-q -dNOPAUSE -dBATCH -sDEVICE=pdfwrite {options} -sOutputFile={pdf} {ps}") { UseShellExecute = false }))
            gs.WaitForExit();
        return pdf;
    }
}
