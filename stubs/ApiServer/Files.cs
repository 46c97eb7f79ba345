// The API stand-in's files on the media address: each study-material PDF (made at first request:
// a few pages with its title) and the watermark images (PNG) the personal info names.
using System.Collections.Concurrent;
using System.IO.Compression;
using System.Text;

namespace ApiServer;

public static class Files
{
    private static readonly ConcurrentDictionary<string, byte[]> made = new();

    internal static void Map(WebApplication app, State state)
    {
        app.MapGet("/media/files/{name}", (HttpRequest req, string name) =>
        {
            if (!req.IsHttps)
                return Results.NotFound();
            if (name.EndsWith(".pdf"))
                return Results.Bytes(made.GetOrAdd(name, n => Pdf(Path.GetFileNameWithoutExtension(n), 4)), "application/pdf", enableRangeProcessing: true);
            if (name == "qr.png")
                return Results.Bytes(made.GetOrAdd(name, _ => Png(29, 29, (x, y) => ((x * 7 + y * 13) % 5 < 2) ? 0u : 0xFFFFFFu)), "image/png");
            if (name == "brand.png")
                return Results.Bytes(made.GetOrAdd(name, _ => Png(40, 40, (x, y) => x < 20 ? 0xF58F30u : 0x2B0B98u)), "image/png");
            return Results.NotFound();
        });
    }

    /// <summary>A PDF of the given number of A4 pages, each saying its title and page number.</summary>
    public static byte[] Pdf(string title, int pages)
    {
        var objects = new List<string>
        {
            "<< /Type /Catalog /Pages 2 0 R >>",
            "<< /Type /Pages /Kids [" + string.Join(" ", Enumerable.Range(0, pages).Select(i => $"{4 + 2 * i} 0 R")) + $"] /Count {pages} >>",
            "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
        };
        for (var i = 0; i < pages; i++)
        {
            var text = $"BT /F1 24 Tf 72 760 Td ({title.Replace("(", "").Replace(")", "")} - page {i + 1}) Tj ET";
            objects.Add($"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Contents {5 + 2 * i} 0 R /Resources << /Font << /F1 3 0 R >> >> >>");
            objects.Add($"<< /Length {text.Length} >>\nstream\n{text}\nendstream");
        }
        var pdf = new StringBuilder("%PDF-1.4\n");
        var offsets = new List<int>();
        for (var i = 0; i < objects.Count; i++)
        {
            offsets.Add(pdf.Length);
            pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
        }
        var xref = pdf.Length;
        pdf.Append($"xref\n0 {objects.Count + 1}\n0000000000 65535 f \n");
        foreach (var offset in offsets)
            pdf.Append($"{offset:D10} 00000 n \n");
        pdf.Append($"trailer\n<< /Size {objects.Count + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
        return Encoding.ASCII.GetBytes(pdf.ToString());
    }

    /// <summary>An RGB PNG whose pixel colours (0xRRGGBB) come from the function.</summary>
    private static byte[] Png(int width, int height, Func<int, int, uint> color)
    {
        var raw = new MemoryStream();
        for (var y = 0; y < height; y++)
        {
            raw.WriteByte(0);
            for (var x = 0; x < width; x++)
            {
                var c = color(x, y);
                raw.Write([(byte)(c >> 16), (byte)(c >> 8), (byte)c]);
            }
        }
        var compressed = new MemoryStream();
        using (var z = new ZLibStream(compressed, CompressionLevel.Optimal, leaveOpen: true))
            raw.WriteTo(z);
        var png = new MemoryStream();
        png.Write([0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A]);
        Chunk(png, "IHDR", [.. BigEndian(width), .. BigEndian(height), 8, 2, 0, 0, 0]);
        Chunk(png, "IDAT", compressed.ToArray());
        Chunk(png, "IEND", []);
        return png.ToArray();
    }

    private static void Chunk(Stream png, string type, byte[] data)
    {
        var typed = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
        png.Write(BigEndian(data.Length));
        png.Write(typed);
        png.Write(BigEndian((int)Crc32(typed)));
    }

    private static uint Crc32(byte[] data)
    {
        var crc = 0xFFFFFFFFu;
        foreach (var b in data)
        {
            crc ^= b;
            for (var k = 0; k < 8; k++)
                crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
        }
        return ~crc;
    }

    private static byte[] BigEndian(int value) => [(byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value];
}
