/*
 * Turns PDFs into image-only PDFs and downloads images over HTTP. The two rasterize methods load
 * the input bytes with Pdfium and render pages at 300 DPI. Each render goes through
 * GetMemoryStream as PNG and is drawn onto a new PdfSharpCore page sized to fit the image. The
 * result is returned as a completed task. The two downloaders share one pattern: a per-call
 * HttpClient and a response stream disposed in a finally block. They turn any failure into a
 * fallback value instead of throwing.
 */
using PdfiumViewer;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;
using PdfSharpCore.Utils;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats.Png;
using Image = SixLabors.ImageSharp.Image;

namespace LantaVia.Utils;

public class PdfRasterizer
{
    /// <summary>
    /// Downloads and decodes an image; the caller owns and must dispose the returned Image, and any
    /// network or decode exception is swallowed so the result is null instead.
    /// </summary>
    public static async Task<Image> imageDownloader(string imageUrl)
    {
        // Create HttpClient instance
        var httpClient = new HttpClient();

        try
        {
            // Download the image stream from the specified URL
            Stream imageStream = await httpClient.GetStreamAsync(imageUrl);

            // Declared outside the inner try so the response stream can be disposed in the finally
            // before the decoded image is returned.
            Image image;
            try
            {
                // Load the image from the downloaded stream
                image = await Image.LoadAsync(imageStream);
            }
            finally
            {
                // Dispose the image stream
                if (imageStream != null)
                {
                    await imageStream.DisposeAsync();
                }
            }

            // Return the loaded image
            return image;
        }
        catch (Exception)
        {
            return null;
        }
        finally
        {
            // Dispose the HttpClient
            httpClient.Dispose();
        }
    }
    
    /// <summary>
    /// Re-encodes whatever format was downloaded as PNG and returns its bytes; on any failure it
    /// returns an empty array rather than null, so callers test Length instead of null.
    /// </summary>
    public static async Task<byte[]> imageDownloaderByte(string imageUrl)
    {
        // Create HttpClient instance
        var httpClient = new HttpClient();

        try
        {
            // Download the image stream from the specified URL
            Stream imageStream = await httpClient.GetStreamAsync(imageUrl);

            try
            {
                // Load the image from the downloaded stream
                using (Image image = await Image.LoadAsync(imageStream))
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    await image.SaveAsPngAsync(memoryStream);
                    // ToArray copies the buffer, so the returned bytes stay valid after the using
                    // blocks dispose the image and memory stream.
                    return memoryStream.ToArray();
                }
            }
            finally
            {
                // Dispose the image stream
                if (imageStream != null)
                {
                    await imageStream.DisposeAsync();
                }
            }
        }
        catch (Exception)
        {
            return Array.Empty<byte>();
        }
        finally
        {
            // Dispose the HttpClient
            httpClient.Dispose();
        }
    }

    // Method to rasterize the PDF and save the modified PDF
    public static Task<byte[]> RasterizePdf(byte[] inputPdfBytes)
    {
        // All three resources are disposed when the method returns; the output bytes are copied
        // out before that happens.
        using (var inputPdfStream = new MemoryStream(inputPdfBytes))
        using (var pdfiumDocument = PdfiumViewer.PdfDocument.Load(inputPdfStream))
        using (var outputPdfDocument = new PdfSharpCore.Pdf.PdfDocument())
        {
            // Force the document to use PDF version 1.4
            if (outputPdfDocument.Version < 14)
            {
                // PdfSharpCore stores the version as major times ten plus minor, so 14 means PDF
                // 1.4; the check only raises the version and never lowers a higher one.
                outputPdfDocument.Version = 14;
            }

            for (int pageIndex = 0; pageIndex < pdfiumDocument.PageCount; pageIndex++)
            {
                // Renders at 300 DPI horizontally and vertically with a transparent background, so
                // a letter-size page gives roughly a 2550 by 3300 pixel bitmap.
                using (var image = pdfiumDocument.Render(pageIndex, 300, 300, PdfRenderFlags.Transparent))
                {
                    var imageStream = GetMemoryStream(image);
                    // The factory hands back the same already-rewound stream, so the stream must
                    // still be open when the image is used for drawing.
                    var xImage = PdfSharpCore.Drawing.XImage.FromStream(() => imageStream);
                    var pdfSharpPage = outputPdfDocument.AddPage();
                    // The page takes the image's point size, so drawing at the origin with the
                    // page size fills the page with no scaling gap.
                    pdfSharpPage.Width = xImage.PointWidth;
                    pdfSharpPage.Height = xImage.PointHeight;

                    using (XGraphics graphics = XGraphics.FromPdfPage(pdfSharpPage))
                    {
                        graphics.DrawImage(xImage, 0, 0, pdfSharpPage.Width, pdfSharpPage.Height);
                        //ImageStream disposed
                        imageStream?.DisposeAsync();
                    }
                }
            }

            // Convert the output PDF to a byte array
            using (MemoryStream outputPdfStream = new MemoryStream())
            {
                outputPdfDocument.Save(outputPdfStream, false);
                // The work is synchronous, so the task is already completed; a load or render
                // exception is thrown to the caller directly rather than stored in the task.
                return Task.FromResult(outputPdfStream.ToArray());
            }
        }
    }


    /// <summary>
    /// Builds a PDF from only the first and last source pages, with pages in between dropped
    /// entirely. A five-page input gives two pages (indices 0 and 4). A one-page input gives one
    /// page, since index 0 is both first and last. A zero-page input gives an empty document
    /// because the loop never runs.
    /// </summary>
    public static Task<byte[]> RasterizeOnlyFirstAndLastPageOfPdf(byte[] inputPdfBytes)
    {
        using (var inputPdfStream = new MemoryStream(inputPdfBytes))
        using (var pdfiumDocument = PdfiumViewer.PdfDocument.Load(inputPdfStream))
        using (var outputPdfDocument = new PdfSharpCore.Pdf.PdfDocument())
        {
            // Force the document to use PDF version 1.4
            if (outputPdfDocument.Version < 14)
            {
                outputPdfDocument.Version = 14;
            }

            int pageCount = pdfiumDocument.PageCount;
            int lastPageIndex = pageCount - 1;

            for (int pageIndex = 0; pageIndex < pageCount; pageIndex++)
            {
                if (pageIndex == 0 || pageIndex == lastPageIndex) // Only process first and last pages
                {
                    // Uses LCD text rendering instead of a transparent background, unlike the full
                    // rasterizer.
                    using (var image = pdfiumDocument.Render(pageIndex, 300, 300, PdfRenderFlags.LcdText))
                    {
                        var imageStream = GetMemoryStream(image);
                        var xImage = PdfSharpCore.Drawing.XImage.FromStream(() => imageStream);
                        var pdfSharpPage = outputPdfDocument.AddPage();
                        pdfSharpPage.Width = xImage.PointWidth;
                        pdfSharpPage.Height = xImage.PointHeight;

                        using (XGraphics graphics = XGraphics.FromPdfPage(pdfSharpPage))
                        {
                            graphics.DrawImage(xImage, 0, 0, pdfSharpPage.Width, pdfSharpPage.Height);
                            // Disposed only after DrawImage has consumed the image built from this
                            // stream.
                            imageStream?.Dispose();
                        }
                    }
                }
                else
                {
                    // Skip other pages
                    continue;
                }
            }

            // Convert the output PDF to a byte array
            using (MemoryStream outputPdfStream = new MemoryStream())
            {
                outputPdfDocument.Save(outputPdfStream, false);
                return Task.FromResult(outputPdfStream.ToArray());
            }
        }
    }

    // Helper method to convert System.Drawing.Image to a memory stream
    public static MemoryStream GetMemoryStream(System.Drawing.Image image)
    {
        // The caller owns the returned stream and is responsible for disposing it.
        MemoryStream memoryStream = new MemoryStream();
        image.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Png);
        // Saving leaves the position at the end, so rewinding is needed for readers to see the PNG
        // from its first byte.
        memoryStream.Seek(0, SeekOrigin.Begin);
        return memoryStream;
    }
}
