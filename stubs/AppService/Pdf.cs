// Stand-in for the app's backend server: makes the PDF files it sends (documents, pay slips, Form-16,
// service records) as small valid PDFs, a title and lines of Helvetica text, wrapped and paged.
using System.Text;

namespace AppService;

public static class Pdf
{
    public static string Base64(string title, IEnumerable<string> lines) => Convert.ToBase64String(Bytes(title, lines));

    public static byte[] Bytes(string title, IEnumerable<string> lines)
    {
        var text = new List<string>();
        foreach (var line in lines)
            text.AddRange(Wrap(line ?? "", 90));
        var pages = new List<List<string>>();
        for (int i = 0; i == 0 || i < text.Count; i += 48)
            pages.Add(text.Skip(i).Take(48).ToList());

        var objects = new List<string>
        {
            "<< /Type /Catalog /Pages 2 0 R >>",
            "<< /Type /Pages /Kids [" + string.Join(" ", pages.Select((_, i) => (4 + 2 * i) + " 0 R")) + "] /Count " + pages.Count + " >>",
            "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>"
        };
        for (int i = 0; i < pages.Count; i++)
        {
            var s = new StringBuilder("BT\n/F1 14 Tf\n50 790 Td\n14 TL\n");
            if (i == 0) s.Append('(').Append(Escape(title)).Append(") Tj T* T*\n");
            s.Append("/F1 10 Tf\n");
            foreach (var line in pages[i])
                s.Append('(').Append(Escape(line)).Append(") Tj T*\n");
            s.Append("ET");
            objects.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents " + (5 + 2 * i) + " 0 R >>");
            objects.Add("<< /Length " + s.Length + " >>\nstream\n" + s + "\nendstream");
        }

        var pdf = new StringBuilder("%PDF-1.4\n");
        var offsets = new List<int>();
        for (int i = 0; i < objects.Count; i++)
        {
            offsets.Add(pdf.Length);
            pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
        }
        int xref = pdf.Length;
        pdf.Append("xref\n0 ").Append(objects.Count + 1).Append("\n0000000000 65535 f \n");
        foreach (var o in offsets) pdf.Append(o.ToString("D10")).Append(" 00000 n \n");
        pdf.Append("trailer\n<< /Size ").Append(objects.Count + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
        return Encoding.Latin1.GetBytes(pdf.ToString()); // one byte a character, so the offsets above hold
    }

    static IEnumerable<string> Wrap(string line, int width)
    {
        while (line.Length > width)
        {
            int cut = line.LastIndexOf(' ', width);
            if (cut <= 0) cut = width;
            yield return line[..cut];
            line = line[cut..].TrimStart();
        }
        yield return line;
    }

    static string Escape(string s) =>
        new string(s.Select(c => c > 255 || c < 32 ? '?' : c).ToArray()).Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
}
