/*
 * Handles a tap on a study-material PDF. It checks internet reachability, then takes the tapped
 * title and file and runs watermark processing behind an extracting popup. Depending on the user's
 * print permission, it either opens the processed file directly or hands it to the viewer, then
 * reports the open. Any failure closes the popup, sends an error event, alerts the user and logs
 * critically.
 */
using CommunityToolkit.Maui.Views;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Networking;
using LantaVia.ApiService.NetworkModels;
using LantaVia.Extenstions;
using LantaVia.Popups;
using LantaVia.Storage;
using LantaVia.Utils;
using LantaVia.ViewModels;

namespace LantaVia.Views.CorePages.CourseDetails;

public partial class CourseDetails : ContentPage
{
    private async void OnOpenPdfTapped(object? sender, EventArgs e)
    {
        var connected =
            await Connectivity.Current.IsInternetReachableQuickCascadingAsync(skipPing: true);

        // Without a connection the handler stops here, so no file work or popup is started.
        if (!connected)
        {
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                await Shell.Current.DisplayAlert("Warning",
                    "Check your Internet connection",
                    "OK");
            });
            return;
        }

        // Only a title-and-file tuple parameter is handled; any other parameter makes the tap do
        // nothing.
        if (((TappedEventArgs)e).Parameter is Tuple<string, DownloadableFile> tuple)
        {
            var file = tuple.Item2;
            var courseId = await storage.getPhoneNumber();

            var courseTitle = tuple.Item1;

            try
            {
                var perInfo = viewModel.UserPersonalInfo;
                // With no personal info loaded, the tap silently does nothing: no popup, no
                // message.
                if (perInfo != null)
                {
                    var pdfLauncher = new PdfLauncher(storage, logger, viewModel, perInfo);

                    await storage.storeCurrentOpenStudyMaterialId(file.Id);

                    // Set before watermarking because its Wm_Data is read below; if no parent item
                    // is found, wmData is passed as null.
                    viewModel.CurrentProcessingItem = viewModel.GetStudyMaterialParentItem(file);

                    // First() throws when the list is empty, which the catch below turns into the
                    // error alert.
                    var courseIdOfExtractingItem = viewModel.CourseDetailsList.First().Course_id;

                    viewModel.CurrentProcessingItemId = tuple.Item1;
                    extractingPopup = new ExtractingPopup();

                    this.ShowPopup(extractingPopup);

                    var wmData = viewModel.CurrentProcessingItem?.Data.Wm_Data;

                    await pdfLauncher.processFileForWatermark(
                        DocumentId: file.Id,
                        courseId: courseIdOfExtractingItem,
                        wmData: wmData);

                    // Closes the popup once watermarking completes; the catch below closes it when
                    // processing throws.
                    extractingPopup?.Close();

                    if (viewModel.UserPersonalInfo?.allow_sm_print ?? false)
                    {
                        // For example, with no mobile number and course "c1", file "f9" resolves
                        // to BASE/default/c1/f9.pdf.
                        var pdfPath =
                            Path.Combine(PlatformStorage.BASE_STUDY_MATERIAL_PROCESSED_PATH,
                                viewModel?.UserPersonalInfo?.mobile ?? "default",
                                courseIdOfExtractingItem,
                                $"{file.Id}.pdf");

                        pdfLauncher.OpenPdfWindow(pdfPath);

                    }
                    else
                    {
                        await pdfLauncher.LaunchViewerWithPdf(file.Id,
                            file.Filename,
                            courseIdOfExtractingItem);
                    }

                    // Reached only after opening succeeds; a thrown exception skips the report.
                    viewModel?.sendOpenPdf(file.Id);
                }
            }
            catch (Exception exc)
            {
                extractingPopup?.Close();
                await viewModel.sendErrorEvents(error: "error on OpenPdf:CourseDetails.xaml.cs",
                    data: exc?.StackTrace?.ToString() ?? "No stack trace generated",
                    description: exc.Message);

                await Shell.Current.DisplayAlert("Alert", "some issue while launching pdf", "Cancel");
                logger.LogCritical(exc, ":issue while opening pdf");
            }
        }
    }
}
