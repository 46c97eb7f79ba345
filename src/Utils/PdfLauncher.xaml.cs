/*
 * Prepares downloaded study-material PDFs and opens them in an external viewer process.
 * processFileForWatermark reads the raw PDF from the study-material folder for the stored phone
 * number and course, and passes it through a chain of optional transformations: visible text
 * watermark, hidden text image, full rasterization, braille image, and QR image with
 * first/last-page rasterization. Each step takes the previous step's bytes, so a step that fails
 * or is skipped passes its input on unchanged. The result is written to the processed folder and
 * the raw copy is then deleted. LaunchViewerWithPdf later hands that processed path and the
 * document title to the viewer through a named pipe server, which is held in pipeServer and
 * stopped on relaunch or finalization.
 */
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using Microsoft.Extensions.Logging;
using PdfiumViewer;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using LantaVia.ApiService.NetworkModels;
using LantaVia.Constants;
using LantaVia.Storage;
using LantaVia.ViewModels.FunctionalityInterfaces;
using LantaVia.Views;
using LantaVia.Views.CorePages.CourseDetails;
using LantaVia.Views.Viewers;

namespace LantaVia.Utils;

/// <summary>
/// Holds the collaborators shared by the watermark pipeline and the viewer launch. pipeServer is
/// the only state that persists between calls.
/// </summary>
public class PdfLauncher
{
    private Task LauncherTask;
    /// <summary>
    /// At most one pipe server is kept. LaunchViewerWithPdf stops and replaces it on every launch,
    /// and the finalizer stops whichever one is still set.
    /// </summary>
    private NamedPipeServer? pipeServer = null;
    private ILogger<CourseDetails> logger;
    private ProcessLauncher launcher;
    private ISmallDataStorage storage;
    private IErrorLogReporter errorLogReporter;
    private PersonalInfo userInfo;

    public PdfLauncher(ISmallDataStorage storage, ILogger<CourseDetails> logger, IErrorLogReporter logReporter,
        PersonalInfo userInfo)
    {
        this.storage = storage;
        this.logger = logger;
        this.userInfo = userInfo;
        errorLogReporter = logReporter;
    }

    ~PdfLauncher()
    {
        // Stops a pipe server that is still listening when this instance is collected, so the
        // named pipe does not outlive it.
        if (pipeServer != null) pipeServer.StopServer();
    }

    /// <summary>
    /// Produces the processed copy of one document. It chooses one of three cases by which files
    /// exist. If the raw and processed files both exist, only the raw file is deleted. If only the
    /// processed file exists, nothing happens. If only the raw file exists, it is transformed and
    /// written. Any exception not caught by an inner step lands in the outer catch, where it is
    /// reported and logged.
    /// </summary>
    public async Task processFileForWatermark(string DocumentId, string courseId, WmData wmData)
    {
        try
        {
            
            var mobileNumber = await storage.getPhoneNumber();
            // Case one: a processed copy is already there, so the leftover raw file is removed and
            // nothing is reprocessed.
            if (File.Exists(Path.Combine(PlatformStorage.BASE_STUDY_MATERIAL_PATH, mobileNumber, courseId,
                    DocumentId + ".pdf")) &&
                File.Exists(Path.Combine(PlatformStorage.BASE_STUDY_MATERIAL_PROCESSED_PATH, mobileNumber, courseId,
                    DocumentId + ".pdf")))
                File.Delete(Path.Combine(PlatformStorage.BASE_STUDY_MATERIAL_PATH, mobileNumber, courseId,
                    DocumentId + ".pdf"));
            else if (!File.Exists(Path.Combine(PlatformStorage.BASE_STUDY_MATERIAL_PATH, mobileNumber, courseId,
                         DocumentId + ".pdf")) && File.Exists(Path.Combine(PlatformStorage.BASE_STUDY_MATERIAL_PROCESSED_PATH, mobileNumber, courseId,
                         DocumentId + ".pdf")))
            {
            }
            else if (Path.Exists(Path.Combine(PlatformStorage.BASE_STUDY_MATERIAL_PATH, mobileNumber, courseId, DocumentId + ".pdf")))
            {
                await Task.Delay(1000);
                
                var originalBytes =
                    ConvertPdfFileToByteArray(Path.Combine(PlatformStorage.BASE_STUDY_MATERIAL_PATH, mobileNumber,
                        courseId, DocumentId + ".pdf"));
                var phoneNumber = await storage.getPhoneNumber();
                // modifiedBytes starts as the original. Documents of two pages or fewer, or a user
                // without a sid, are written to the processed folder byte-for-byte unchanged.
                var modifiedBytes = originalBytes;

                // IsTwoPagesOrLess parses the whole PDF, so an unreadable file throws here. It
                // then skips straight to the outer catch, and no processed file is written.
                if (!IsTwoPagesOrLess(originalBytes) && userInfo != null && userInfo.sid != null)
                {
                    // Both footer and centre settings must be present even though
                    // AddWatermarkToPdf checks each one's Enabled flag separately. If either is
                    // null, the visible watermark step is skipped entirely.
                    if (wmData?.Sm_footer_wm != null && wmData?.Sm_center_wm != null && phoneNumber != null)
                        try
                        {
                            var identifier = userInfo.sid.ToString();
                            modifiedBytes =
                                await AddWatermarkToPdf(originalBytes, wmData.Sm_footer_wm, wmData.Sm_center_wm,
                                    identifier ?? phoneNumber);
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex.Message);
                        }

                    // The invisible-text step stamps the output of the visible watermark step, so
                    // both marks end up in the same document.
                    if (wmData?.Sm_invisible_wm?.Enabled == true && phoneNumber != null)
                        try
                        {
                            var identifier = userInfo.sid.ToString();
                            modifiedBytes = await AddTextAsImageToPdf(modifiedBytes, identifier ?? phoneNumber);
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex.Message);
                        }

                    // Full rasterization runs after the text steps, so those marks are baked into
                    // page images. The braille and QR images are added afterwards as real images
                    // on top.
                    if (wmData?.Sm_text_to_image?.Enabled == true)
                        try
                        {
                            modifiedBytes = await ConvertPdfToImageBasedPdf(modifiedBytes);
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex.Message);
                        }

                    // Each optional step has its own try/catch. A failure here keeps modifiedBytes
                    // from the previous step, and later steps still run.
                    if (wmData?.Sm_br_wm?.Enabled == true)
                        try
                        {
                            modifiedBytes = await AddBrailToPdf(modifiedBytes, wmData.Sm_br_wm);
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex.Message);
                        }

                    // The QR image goes onto the first and last pages, which the visible watermark
                    // loop skips.
                    if (wmData?.Sm_qr_wm?.Enabled == true)
                        try
                        {
                            modifiedBytes = await AddQrToPdf(modifiedBytes, wmData.Sm_qr_wm);
                            if (wmData?.Sm_text_to_image?.Enabled == false)
                                modifiedBytes = await RasterizeFirstAndLastPageAsync(modifiedBytes);
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex.Message);
                        }
                }


                try
                {
                    var targetDir = Path.Combine(PlatformStorage.BASE_STUDY_MATERIAL_PROCESSED_PATH, phoneNumber,
                        courseId);
                    // CreateDirectory creates any missing parent folders and does nothing when the
                    // folder already exists.
                    Directory.CreateDirectory(targetDir);
                    await File.WriteAllBytesAsync(Path.Combine(targetDir, DocumentId + ".pdf"), modifiedBytes);

                    // The raw file is deleted only after the processed file is confirmed on disk.
                    // A failed write therefore leaves the raw file, and the next call takes the
                    // processing branch again.
                    if (File.Exists(Path.Combine(PlatformStorage.BASE_STUDY_MATERIAL_PATH, mobileNumber, courseId,
                            DocumentId + ".pdf")) &&
                        File.Exists(Path.Combine(PlatformStorage.BASE_STUDY_MATERIAL_PROCESSED_PATH, phoneNumber,
                            courseId, DocumentId + ".pdf")))
                        File.Delete(Path.Combine(PlatformStorage.BASE_STUDY_MATERIAL_PATH, mobileNumber, courseId,
                            DocumentId + ".pdf"));
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.Message);
            // Failures outside the per-step catches are reported to the error reporter as well as
            // the logger. This includes reading the phone number, reading the raw file and
            // counting pages.
            errorLogReporter.sendErrorEvents("error on processFileForWatermark:PdfLauncher.xaml.cs", ex.Message,
                ex?.StackTrace?.ToString() ?? "No stack trace generated");
            logger.LogWarning(ex, ": error while processing mizu");
        }
    }

    private static byte[] ConvertPdfFileToByteArray(string filePath)
    {
        // Read & return the PDF file into a byte array directly
        return File.ReadAllBytes(filePath);
    }
    
    /// <summary>
    /// Renders text as a bitmap sized exactly to the text. It measures the string on a 1×1 scratch
    /// bitmap first, then allocates the real bitmap from that size. The returned bitmap belongs to
    /// the caller, who must dispose it.
    /// </summary>
    private static Bitmap CreateImageFromText(string text)
    {
        // Define font and size
        var font = new System.Drawing.Font("Arial", 48, System.Drawing.FontStyle.Bold, GraphicsUnit.Pixel);
        // get size
        using (var tempBitmap = new Bitmap(1, 1))
        using (var tempGraphics = Graphics.FromImage(tempBitmap))
        {
            var textSize = tempGraphics.MeasureString(text, font);
            // The measured float size is truncated to whole pixels, for example 312.7 × 55.4
            // becomes 312 × 55.
            var image = new Bitmap((int)textSize.Width, (int)textSize.Height);

            using (var graphics = Graphics.FromImage(image))
            {
                graphics.Clear(System.Drawing.Color.Transparent);
                // Alpha 50 of 255 is about 20% opaque white on a transparent background, so the
                // stamped text is faint on a white page.
                using (var brush = new SolidBrush(System.Drawing.Color.FromArgb(50, 255, 255, 255))) // mostly transparent white
                {
                    graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                    // Draw text at the top-left corner
                    graphics.DrawString(text, font, brush, new System.Drawing.PointF(0, 0));

                    return image;
                }
            }
        }
    }
    
    /// <summary>
    /// Draws the visible watermarks on a thread-pool thread. It reads a copy of the bytes and
    /// returns a new byte array; the input array is not modified.
    /// </summary>
    private static async Task<byte[]> AddWatermarkToPdf(byte[] originalPdfBytes, SmFooterWm footerWm,
        SmCenterWm centerWm, string identifier)
    {
        return await Task.Run(() =>
        {
            using (var originalStream = new MemoryStream(originalPdfBytes))
            using (var newStream = new MemoryStream())
            {
                using (var document = PdfReader.Open(originalStream, PdfDocumentOpenMode.Modify))
                {
                    // Version 14 is PDF 1.4, the first PDF version with transparency, which the
                    // semi-transparent brushes below rely on.
                    if (document.Version < 14)
                        document.SetRequiredVersion(14);

                    // Page indexes run from 1 up to Count−2, so the first and last pages are left
                    // unmarked. A 5-page file gets marks on indexes 1, 2 and 3. A 2-page file gets
                    // none, since the loop condition 1 < 1 fails.
                    for (var pageNum = 1; pageNum < document.Pages.Count - 1; pageNum++)
                    {
                        var page = document.Pages[pageNum];
                        using (var gfx = XGraphics.FromPdfPage(page))
                        {
                            // Define font
                            var font = new XFont("Arial", 40, XFontStyleEx.Regular);

                            // Convert opacity to a valid XColor (alpha value)
                            var brush =
                                new XSolidBrush(XColor.FromArgb((int)(centerWm.Opacity * 255), 0, 0,
                                    0)); // Transparent black

                            // Diagonal Center Watermark
                            if (centerWm.Enabled)
                            {
                                var centerX = page.Width.Point / 2;
                                var centerY = page.Height.Point / 2;
                                gfx.Save(); // Save the graphics state so transformations do not affect other content
                                // The origin moves to the page centre and the axes rotate −45°.
                                // The text starts at the centre point and runs diagonally toward
                                // the upper right.
                                gfx.TranslateTransform(centerX, centerY);
                                gfx.RotateTransform(-45); // Diagonal rotation
                                gfx.DrawString(identifier, font, brush, new XPoint(0, 0)); // Centered watermark
                                // Restore undoes the translate and rotate so the footer below is
                                // drawn in normal page coordinates.
                                gfx.Restore(); // Restore the original state
                            }

                            // Footer Watermark (if enabled)
                            if (footerWm.Enabled)
                            {
                                gfx.Save();
                                // The footer baseline starts 150 pt left of the right edge and 20
                                // pt above the bottom. On a 595 × 842 pt page that is (445, 822).
                                var footerX = page.Width.Point - 150; // 150 is an offset from the right edge
                                var footerY =
                                    page.Height.Point - 20; // Slightly above the bottom edge (no rotation for footer)

                                var footerFont = new XFont("Arial", 20, XFontStyleEx.Regular);
                                var footerBrush =
                                    new XSolidBrush(XColor.FromArgb((int)(footerWm.Opacity * 255), 0, 0,
                                        0));

                                gfx.DrawString(identifier, footerFont, footerBrush, new XPoint(footerX, footerY));
                                gfx.Restore();
                            }
                        }
                    }

                    // Save the PDF after adding watermark
                    document.Save(newStream);
                    // ToArray copies the saved document out before the streams are disposed at the
                    // end of the using blocks.
                    return newStream.ToArray();
                }
            }
        });
    }

    /// <summary>
    /// Opens a processed document in the external viewer. It refuses to open if a viewer process
    /// already exists. Otherwise it starts a pipe server that will serve "path#title" and then
    /// launches the viewer executable from the PdfViewer folder.
    /// </summary>
    public async Task LaunchViewerWithPdf(string documentId, string documentTitle, string courseId)
    {
        if (pipeServer != null)
        {
            pipeServer.StopServer();
            pipeServer = null;
        }

        // GetProcessesByName takes the process name without the .exe extension, which is why
        // VIEWER_NAME is used bare here and with ".exe" appended below.
        var runningProcesses = Process.GetProcessesByName(AppConstants.VIEWER_NAME);

        if (runningProcesses.Length > 0)
        {
            // Returning here leaves pipeServer null, since the previous server was already stopped
            // above.
            await Shell.Current.DisplayAlert("Warning", "A Study Material is already open", "OK");
            return;
        }

        string applicationPath = Path.Combine(
            AppDomain.CurrentDomain.BaseDirectory,
            "PdfViewer",
            AppConstants.VIEWER_NAME + ".exe"
        );
        try
        {
            var userId = await storage.getPhoneNumber();
            // The path is built the same way as the output path in processFileForWatermark. It is
            // not checked for existence before the viewer is launched.
            var targetPdfPath = Path.Combine(PlatformStorage.BASE_STUDY_MATERIAL_PROCESSED_PATH, userId, courseId,
                documentId + ".pdf");
            launcher = new ProcessLauncher();
            // The processed path and the title are joined with "#" into the single message the
            // pipe server sends.
            var arguments = targetPdfPath + "#" + documentTitle;
            if (pipeServer == null)
            {
                pipeServer = new NamedPipeServer("viewer");
                // The server is started on a background task before the viewer process is
                // launched.
                LauncherTask = Task.Run(() => pipeServer.StartServerAsync(arguments));
            }

            // The viewer executable path is passed to ProcessLauncher with explorer.exe as the
            // program.
            launcher.StartProcess("explorer.exe", applicationPath);
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.Message);
            errorLogReporter.sendErrorEvents("error on LaunchViewerWithPdf:PdfLauncher.xaml.cs", ex.Message,
                ex?.StackTrace?.ToString() ?? "No stack trace generated");
            logger.LogWarning(ex, ": error while launching pdf");
        }
    }

    /// <summary>
    /// Opens a document inside the app in a separate window hosting a PdfViewer page. This does not
    /// involve the pipe server or the external viewer. If Application.Current is null, no window
    /// opens.
    /// </summary>
    public void OpenPdfWindow(string pdfPath)
    {
        // Create a new Window displaying the chosen file.
        var pdfViewerWindow = new Window(new PdfViewer(pdfPath));

        // Open the Window.
        Application.Current?.OpenWindow(pdfViewerWindow);
    }

    //convert byte array to bitmap
    public static Bitmap ByteArrayToBitmap(byte[] byteArray)
    {
        // Null or empty input is rejected up front rather than left to fail inside the Bitmap
        // constructor.
        if (byteArray == null || byteArray.Length == 0)
        {
            throw new ArgumentException("Byte array cannot be null or empty.", nameof(byteArray));
        }

        using (var memoryStream = new MemoryStream(byteArray))
        using (var source = new Bitmap(memoryStream))
        {
            // GDI+ requires the source stream to stay open for the Bitmap's lifetime; this stream
            // is disposed on return, so a copy that does not need it is returned.
            return new Bitmap(source);
        }
    }

    /// <summary>
    /// Delegates to PdfRasterizer to turn only the first and last pages into images. On any failure
    /// it reports the error and returns the input bytes, so callers continue with the unrasterized
    /// document.
    /// </summary>
    public async Task<byte[]> ConvertPdfToImageBasedPdfOnlyFirstAndLast(byte[] inputPdfbytes)
    {
        return await Task.Run(async () =>
        {
            try
            {
                using (var inputPdfStream = new MemoryStream(inputPdfbytes))
                {
                    byte[] rasterizedPdf = await PdfRasterizer.RasterizeOnlyFirstAndLastPageOfPdf(inputPdfbytes);

                    // Return the updated PDF
                    return rasterizedPdf;
                }
            }
            catch (Exception ex)
            {
                errorLogReporter.sendErrorEvents("error on ConvertPdfToImageBasedPdf:PdfLauncher.xaml.cs", ex.Message,
                    ex?.StackTrace?.ToString() ?? "No stack trace generated");
                Console.WriteLine("Error processing PDF: " + ex?.Message);
                return inputPdfbytes;
            }
        });
    }

    /// <summary>
    /// Rasterizes every page through PdfRasterizer. Because errors are caught here and the input is
    /// returned, the caller's own catch never sees rasterizer failures.
    /// </summary>
    public async Task<byte[]> ConvertPdfToImageBasedPdf(byte[] inputPdfbytes)
    {
        return await Task.Run(async () =>
        {
            try
            {
                using (var inputPdfStream = new MemoryStream(inputPdfbytes))
                {
                    byte[] rasterizedPdf = await PdfRasterizer.RasterizePdf(inputPdfbytes);

                    // Return the updated PDF
                    return rasterizedPdf;
                }
            }
            catch (Exception ex)
            {
                errorLogReporter.sendErrorEvents("error on ConvertPdfToImageBasedPdf:PdfLauncher.xaml.cs", ex.Message,
                    ex?.StackTrace?.ToString() ?? "No stack trace generated");
                Console.WriteLine("Error processing PDF: " + ex?.Message);
                return inputPdfbytes;
            }
        });
    }

    /// <summary>
    /// Stamps a downloaded QR image on the first and last pages. If the user has no QR image URL,
    /// the input is returned unchanged without downloading anything.
    /// </summary>
    public async Task<byte[]> AddQrToPdf(byte[] inputPdfBytes, SmQrWm qrText)
    {
        return await Task.Run(async () =>
        {
            if (userInfo?.wm_qr_img_url != null)
            {
                var textImageByte = await PdfRasterizer.imageDownloaderByte(userInfo.wm_qr_img_url);
                // The downloaded bytes must decode as an image. Empty or non-image bytes throw,
                // and the exception reaches the caller's catch.
                var textImage = ByteArrayToBitmap(textImageByte);

                // Create an RGB bitmap
                using (var rgbBitmap = new Bitmap(qrText.Width * 3, qrText.Height * 3, PixelFormat.Format24bppRgb))
                {
                    using (var g = Graphics.FromImage(rgbBitmap))
                    {
                        // The target bitmap is 24-bit RGB with no alpha channel, so transparent
                        // parts of the source become white on the white background. The image is
                        // drawn at three times the configured width and height.
                        g.Clear(System.Drawing.Color.White); // Clear with white background
                        // Use nearest neighbor so the code keeps sharp edges when scaling
                        g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
                        g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

                        g.DrawImage(textImage, 0, 0, qrText.Width * 3, qrText.Height * 3);
                    }

                    // Save the RGB bitmap to a MemoryStream
                    using (var imageStream = new MemoryStream())
                    {
                        rgbBitmap.Save(imageStream, System.Drawing.Imaging.ImageFormat.Png);
                        imageStream.Seek(0, SeekOrigin.Begin);

                        using (var inputPdfStream = new MemoryStream(inputPdfBytes))
                        {
                            using (var pdfDocument =
                                   PdfReader.Open(inputPdfStream, PdfDocumentOpenMode.Modify))
                            {
                                if (pdfDocument.Version < 14)
                                    pdfDocument.SetRequiredVersion(14);

                                // For a one-page document both indexes are 0, so the image is
                                // drawn twice on the same page.
                                var lastPageToWrite = pdfDocument.Pages.Count - 1;
                                var pagesToWrite = new[] { 0, lastPageToWrite };

                                using (var outputPdfStream = new MemoryStream())
                                {
                                    try
                                    {
                                        foreach (var writeablePage in pagesToWrite)
                                        {
                                            var pdfPage = pdfDocument.Pages[writeablePage];

                                            using (var gfx = XGraphics.FromPdfPage(pdfPage))
                                            {
                                                // Size and position example: for Width 50, the
                                                // bitmap is 150 px wide, giving imageWidth = 150 ×
                                                // 50 / 96 = 78.125 pt, drawn doubled at 156.25 pt.
                                                // The position is x = pageWidth × Left% − imageWidth
                                                // − 5, so x + imageWidth equals the Left mark minus
                                                // 5 pt. This puts the doubled image's horizontal
                                                // midpoint 5 pt left of the Left mark. Its bottom
                                                // edge sits 5 pt above the Top mark.
                                                using (var xImage = XImage.FromStream(imageStream))
                                                {
                                                    // Calculate position and size for the image
                                                    var imageWidth = xImage.PixelWidth * qrText.Width / 96.0;
                                                    var imageHeight = xImage.PixelHeight * qrText.Height / 96.0;

                                                    // Position relative to the configured top and left percentages
                                                    var y = pdfPage.Height.Point * (qrText.Top / 100.0) -
                                                            imageHeight * 2.0 - 5.0;
                                                    //position with padding

                                                    var x = pdfPage.Width.Point * (qrText.Left / 100.0) - imageWidth -
                                                            5.0;

                                                    // Draw image at the calculated position and size
                                                    gfx.DrawImage(xImage, x, y, imageWidth * 2.0, imageHeight * 2.0);
                                                    // Reset stream position for reuse
                                                    imageStream.Seek(0, SeekOrigin.Begin);
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // A drawing failure is only printed. The document is still
                                        // saved below with whatever pages were already stamped.
                                        Console.WriteLine(ex.Message);
                                    }

                                    // Save the modified PDF to output stream
                                    pdfDocument.Save(outputPdfStream);
                                    textImage.Dispose();
                                    // Return the updated PDF
                                    return outputPdfStream.ToArray();
                                }
                            }
                        }
                    }
                }
            }

            return inputPdfBytes;
        });
    }

    /// <summary>
    /// Stamps the downloaded braille image on the first and last pages. Unlike AddQrToPdf, it keeps
    /// the image's own pixel format, including alpha, and draws it at the computed size without
    /// doubling. With no image URL, the input is returned unchanged.
    /// </summary>
    public async Task<byte[]> AddBrailToPdf(byte[] inputPdfBytes, SmBrWm brText)
    {
        return await Task.Run(async () =>
        {
            if (userInfo?.wm_br_img_url != null)
            {
                var textImageByte = await PdfRasterizer.imageDownloaderByte(userInfo.wm_br_img_url);
                var textImage = ByteArrayToBitmap(textImageByte);
                // Save the image to a MemoryStream
                using (var imageStream = new MemoryStream())
                {
                    textImage.Save(imageStream, System.Drawing.Imaging.ImageFormat.Png);
                    imageStream.Seek(0, SeekOrigin.Begin);

                    using (var inputPdfStream = new MemoryStream(inputPdfBytes))
                    {
                        using (var pdfDocument =
                               PdfReader.Open(inputPdfStream, PdfDocumentOpenMode.Modify))
                        {
                            if (pdfDocument.Version < 14)
                                pdfDocument.SetRequiredVersion(14);

                            var lastPageToWrite = pdfDocument.Pages.Count - 1;
                            var pagesToWrite = new[] { 0, lastPageToWrite };

                            using (var outputPdfStream = new MemoryStream())
                            {
                                try
                                {
                                    foreach (var writeablePage in pagesToWrite)
                                    {
                                        var pdfPage = pdfDocument.Pages[writeablePage];

                                        using (var gfx = XGraphics.FromPdfPage(pdfPage))
                                        {
                                            // Example: a 600 px wide image with Width 100 gives
                                            // 600 × 100 / 300 = 200 pt. The x formula places the
                                            // image's right edge 5 pt left of the Left mark. The y
                                            // formula places its bottom edge exactly on the Top
                                            // mark.
                                            using (var xImage = XImage.FromStream(imageStream))
                                            {
                                                // Calculate position and size for the image
                                                var imageWidth = xImage.PixelWidth * brText.Width / 300.0;
                                                var imageHeight = xImage.PixelHeight * brText.Height / 300.0;

                                                // Position relative to the configured left and top percentages
                                                //position with padding
                                                var x = pdfPage.Width.Point * (brText.Left / 100.0) - imageWidth - 5.0;
                                                var y = pdfPage.Height.Point * (brText.Top / 100.0) - imageHeight;

                                                // Draw image at the calculated position and size
                                                gfx.DrawImage(xImage, x, y, imageWidth, imageHeight);
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Console.WriteLine(ex.Message);
                                }

                                // Save the modified PDF to output stream
                                pdfDocument.Save(outputPdfStream);
                                return outputPdfStream.ToArray();
                            }
                        }
                    }
                }
            }

            return inputPdfBytes;
        });
    }
    /// <summary>
    /// Renders the identifier with CreateImageFromText and stamps it once, top right, on a single
    /// middle page.
    /// </summary>
    public async Task<byte[]> AddTextAsImageToPdf(byte[] inputPdfBytes, string text)
    {
        return await Task.Run(() =>
        {
            using (var textImage = CreateImageFromText(text))
            {
                // Save the image to a MemoryStream
                using (var imageStream = new MemoryStream())
                {
                    textImage.Save(imageStream, System.Drawing.Imaging.ImageFormat.Png);
                    imageStream.Seek(0, SeekOrigin.Begin);

                    using (var inputPdfStream = new MemoryStream(inputPdfBytes))
                    {
                        using (var pdfDocument =
                               PdfReader.Open(inputPdfStream, PdfDocumentOpenMode.Modify))
                        {
                            if (pdfDocument.Version < 14)
                                pdfDocument.SetRequiredVersion(14);

                            // Odd counts pick the exact middle: 5 pages gives index 2. Even counts
                            // pick the page before the middle: 6 pages gives 6/2 − 1 = 2, and 4
                            // pages gives index 1.
                            int lastPageToWrite = pdfDocument.PageCount % 2 != 0 ? pdfDocument.PageCount / 2 : pdfDocument.PageCount / 2 - 1;

                            var pdfPage = pdfDocument.Pages[lastPageToWrite];

                            using (var gfx = XGraphics.FromPdfPage(pdfPage))
                            {
                                using (var xImage = XImage.FromStream(imageStream))
                                {
                                    // Integer arithmetic sizes the image as if it were 300 DPI and
                                    // truncates the result. A 313 px wide image gives 313 × 72 /
                                    // 300 = 75 pt (75.12 truncated).
                                    int imageWidth = xImage.PixelWidth * 72 / 300;
                                    int imageHeight = xImage.PixelHeight * 72 / 300;

                                    // Position on the top right
                                    var x = pdfPage.Width.Point - imageWidth - 20.0;
                                    //position with padding
                                    const double y = 20;

                                    // Draw image at the calculated position and size
                                    gfx.DrawImage(xImage, x, y, imageWidth, imageHeight);

                                    // Save the modified PDF to output stream
                                    using (var msNew = new MemoryStream())
                                    {
                                        // The document is saved while the image is still in scope,
                                        // since the return happens inside the innermost using
                                        // block.
                                        pdfDocument.Save(msNew);
                                        // Return the updated PDF
                                        return msNew.ToArray();
                                    }
                                }
                            }
                        }
                    }
                }
            }
        });
    }

    /// <summary>
    /// Parses the whole document only to count its pages. A malformed PDF throws rather than
    /// returning false.
    /// </summary>
    private static bool IsTwoPagesOrLess(byte[] pdfBytes)
    {
        using (var originalStream = new MemoryStream(pdfBytes))
        using (var document = PdfReader.Open(originalStream))
        {
            return document.PageCount <= 2;
        }
    }

    /// <summary>
    /// Builds a new document from the input: a rendered first page, the middle pages imported
    /// unchanged, and a rendered last page. Pdfium renders the images and PdfSharp in Import mode
    /// supplies the pages to copy. A one-page input renders page 0 twice and comes out as two
    /// pages.
    /// </summary>
    public async Task<byte[]> RasterizeFirstAndLastPageAsync(byte[] inputPdfBytes)
    {
        return await Task.Run(() =>
        {
            using (var originalStream = new MemoryStream(inputPdfBytes))
            using (var pdfiumDoc = PdfiumViewer.PdfDocument.Load(originalStream))
            {
                int totalPages = pdfiumDoc.PageCount;

                // Create a new PDF document
                var newDoc = new PdfSharp.Pdf.PdfDocument();

                // Reopen the PDF using PdfSharp so we can copy non-rasterized pages
                using (var reopenStream = new MemoryStream(inputPdfBytes))
                {
                    var originalDoc = PdfSharp.Pdf.IO.PdfReader.Open(reopenStream, PdfDocumentOpenMode.Import);

                    var flags = PdfRenderFlags.CorrectFromDpi;

                    // Rasterize First Page - Ensures Matching Size
                    var firstImage =
                        pdfiumDoc.Render(0, 300, 300, flags); // Render at 300 DPI for better quality
                    AddImagePageMatchingOriginalSize(newDoc, originalDoc.Pages[0], (Bitmap)firstImage);

                    // Copy middle pages as they are (not rasterized)
                    if (totalPages > 2)
                    {
                        // Middle pages are copied as they are, so their text and vector watermarks
                        // stay selectable rather than becoming images.
                        for (int i = 1; i < totalPages - 1; i++)
                        {
                            newDoc.AddPage(originalDoc.Pages[i]);
                        }
                    }

                    // Rasterize Last Page - Ensures Matching Size
                    var lastImage =
                        pdfiumDoc.Render(totalPages - 1, 300, 300, flags); // Render at 300 DPI for better quality
                    AddImagePageMatchingOriginalSize(newDoc, originalDoc.Pages[totalPages - 1], (Bitmap)lastImage);
                }

                // Save final PDF
                using (var finalOutputStream = new MemoryStream())
                {
                    // The false argument leaves the MemoryStream open so its bytes can be copied
                    // out with ToArray.
                    newDoc.Save(finalOutputStream, false);
                    return finalOutputStream.ToArray();
                }
            }
        });
    }

    /// <summary>
    /// Adds a page with the original page's dimensions and draws the bitmap on it, scaled to fit
    /// with its aspect ratio kept and centred. The image is PNG-encoded first because XImage loads
    /// from a stream.
    /// </summary>
    private void AddImagePageMatchingOriginalSize(PdfSharp.Pdf.PdfDocument doc, PdfSharp.Pdf.PdfPage originalPage,
        Bitmap bmp)
    {
        using (var imageStream = new MemoryStream())
        {
            bmp.Save(imageStream, System.Drawing.Imaging.ImageFormat.Png);
            var xImage = PdfSharp.Drawing.XImage.FromStream(imageStream);

            // Create a new page with original dimensions
            var page = doc.AddPage();
            page.Width = originalPage.Width;  // Match width
            page.Height = originalPage.Height; // Match height

            using (var gfx = PdfSharp.Drawing.XGraphics.FromPdfPage(page))
            {
                // Automatically fit the image within the page size
                double scaleX = (double)(page.Width / xImage.PointWidth);
                double scaleY = (double)page.Height / xImage.PointHeight;
                // Example: a 1000 × 2000 pt image on a 500 × 800 pt page gives scaleX 0.5 and
                // scaleY 0.4. The smaller, 0.4, yields an image 400 × 800 pt drawn at x = 50, y =
                // 0.
                double scale = Math.Min(scaleX, scaleY);  // Keep aspect ratio

                double newWidth = xImage.PointWidth * scale;
                double newHeight = xImage.PointHeight * scale;

                // Center the image within the page
                double x = (page.Width - newWidth) / 2;
                double y = (page.Height - newHeight) / 2;

                gfx.DrawImage(xImage, x, y, newWidth, newHeight);
            }
        }
    }
}
