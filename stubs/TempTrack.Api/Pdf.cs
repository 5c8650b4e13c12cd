// Stand-in for the TempTrack backend's report renderer: a plain PDF of text lines in Courier, 50
// lines a page.
using System.Globalization;
using System.Text;

namespace TempTrack.Api;

public static class Pdf
{
    public static byte[] Write(string title, IReadOnlyList<string> lines)
    {
        var pages = lines.Chunk(50).DefaultIfEmpty([]).ToList();
        var objects = new List<string>
        {
            "<< /Type /Catalog /Pages 2 0 R >>",
            $"<< /Type /Pages /Kids [{string.Join(" ", pages.Select((_, i) => $"{4 + 2 * i} 0 R"))}] /Count {pages.Count} >>",
            "<< /Type /Font /Subtype /Type1 /BaseFont /Courier /Encoding /WinAnsiEncoding >>",
        };
        foreach (var page in pages)
        {
            var text = new StringBuilder("BT /F1 14 Tf 40 800 Td 16 TL ");
            text.Append($"({Escape(title)}) Tj T* /F1 10 Tf T* ");
            foreach (var line in page)
            {
                text.Append($"({Escape(line)}) Tj T* ");
            }

            var content = text.Append("ET").ToString();
            objects.Add($"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents {objects.Count + 2} 0 R >>");
            objects.Add($"<< /Length {Encoding.Latin1.GetByteCount(content)} >>\nstream\n{content}\nendstream");
        }

        var pdf = new StringBuilder("%PDF-1.4\n");
        var offsets = new List<int>();
        for (var i = 0; i < objects.Count; i++)
        {
            offsets.Add(Encoding.Latin1.GetByteCount(pdf.ToString()));
            pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
        }

        var xref = Encoding.Latin1.GetByteCount(pdf.ToString());
        pdf.Append($"xref\n0 {objects.Count + 1}\n0000000000 65535 f \n");
        offsets.ForEach(offset => pdf.Append(offset.ToString("D10", CultureInfo.InvariantCulture) + " 00000 n \n"));
        pdf.Append($"trailer\n<< /Size {objects.Count + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
        return Encoding.Latin1.GetBytes(pdf.ToString());
    }

    /// <summary>
    /// Characters outside Latin-1 lose their accents (č to c), since the font knows only Latin-1.
    /// </summary>
    private static string Escape(string text)
    {
        var plain = string.Concat(text.Normalize(NormalizationForm.FormD)
            .Where(c => CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark))
            .Replace("đ", "dj").Replace("Đ", "Dj");
        return plain.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
    }
}
