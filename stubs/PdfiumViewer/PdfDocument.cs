// Stand-in for PdfiumViewer (Windows-only): loads a PDF, counts and renders its pages. Rendering is
// handed on to the served PDFtoImage package; the page comes back as a System.Drawing bitmap, as the
// real Render does.
using PDFtoImage;
using SkiaSharp;

namespace PdfiumViewer;

[Flags]
public enum PdfRenderFlags
{
    None = 0,
    Annotations = 1,
    LcdText = 2,
    Transparent = 4,
    CorrectFromDpi = 8,
}

public sealed class PdfDocument : IDisposable
{
    private readonly byte[] bytes;

    private PdfDocument(byte[] bytes)
    {
        this.bytes = bytes;
        PageCount = Conversion.GetPageCount(bytes);
    }

    public int PageCount { get; }

    public static PdfDocument Load(Stream stream)
    {
        using var copy = new MemoryStream();
        stream.CopyTo(copy);
        return new PdfDocument(copy.ToArray());
    }

    public System.Drawing.Image Render(int page, float dpiX, float dpiY, PdfRenderFlags flags)
    {
        var options = new RenderOptions(
            Dpi: (int)Math.Round(Math.Max(dpiX, dpiY)),
            WithAnnotations: flags.HasFlag(PdfRenderFlags.Annotations),
            BackgroundColor: flags.HasFlag(PdfRenderFlags.Transparent) ? SKColors.Transparent : SKColors.White);
        using var bitmap = Conversion.ToImage(bytes, page: page, options: options);
        using var png = bitmap.Encode(SKEncodedImageFormat.Png, 100);
        var stream = new MemoryStream(png.ToArray());
        return new System.Drawing.Bitmap(stream);
    }

    public void Dispose()
    {
    }
}
