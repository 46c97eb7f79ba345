/*
 * Popup for handing in a mains practice answer copy: the user picks a PDF, can delete it, and
 * submits it with a count of questions answered. Uploading, deleting, submitting and refreshing
 * are all passed to the shared CourseDetailsViewModel, which is also the binding context. Each
 * button handler first returns quietly while the view model's submission status reads Uploading,
 * then checks internet reachability before it acts. Submission is allowed only after the upload
 * status reads Success, so the expected order is pick, upload, then submit.
 */
using CommunityToolkit.Maui.Views;
using LantaVia.ApiService.NetworkModels;
using LantaVia.ViewModels;
using LantaVia.Extenstions;
using FFImageLoading;
using System.IO;
using WindowsAPICodePack.Dialogs;
using Serilog;

namespace LantaVia.Popups;

public partial class SubmitMainsTestPracticeCopyPopup : Popup
{
    private CourseDetailsViewModel viewModel;
    /// <summary>
    /// Holds the most recent file picker so the next pick can dispose it first; it stays null until
    /// the first pick.
    /// </summary>
    private CommonOpenFileDialog? dialog;

    public SubmitMainsTestPracticeCopyPopup(CourseDetailsViewModel viewModel)
    {
        InitializeComponent();
        this.viewModel = viewModel;
        BindingContext = viewModel;
    }

   

    private void CloseButtonClicked(object sender, EventArgs e)
    {
        Close();
    }

    /// <summary>
    /// Runs without being awaited by its caller, so any failure is handled by its own catch block,
    /// which shows the message as an alert.
    /// </summary>
    public async void PickPdf()
    {
        try
        {
            dialog = new CommonOpenFileDialog();
            dialog.Multiselect = false;
            dialog.IsFolderPicker = false;
            CommonFileDialogFilter filter = new CommonFileDialogFilter("Video", "*.pdf");
            dialog.Filters.Add(filter);
            // Blocks until the user closes the picker; cancelling returns a result other than Ok,
            // and nothing more happens.
            CommonFileDialogResult result = dialog.ShowDialog();
            if (result == CommonFileDialogResult.Ok)
            {
                string fullPath = dialog.FileName;
                FileInfo info = new FileInfo(fullPath);
                // The extension is checked again after the dialog filter, because the dialog's own
                // filter does not by itself guarantee the chosen file is a PDF.
                if (!info.Extension.Equals(".pdf", StringComparison.OrdinalIgnoreCase))
                {
                    await Shell.Current.DisplayAlert("Warning", "Only Pdf files are allowed!", "OK");
                    return;
                }
                // Bytes are converted to mebibytes, so a 5,242,880-byte file gives 5.0 and passes
                // a limit of 5.
                double selectedFileSize = info.Length / 1048576.0;
                double? fileSizeLimit = viewModel.PracticeModel.Course.Mains_practice_answer_file_size_limit_in_mb;
                // If the course limit is null, this comparison is false and the size warning is
                // shown in place of an upload.
                if (fileSizeLimit >= selectedFileSize)
                {
                   await viewModel.UploadMainsPracticeFile(fullPath);
                }
                else
                {

                    await Shell.Current.DisplayAlert("Warning", $"Maxinum file size limit is {fileSizeLimit} MB", "OK");
                }
            }
        }
        catch (Exception e)
        {
            Console.WriteLine(e.ToString());
            await Shell.Current.DisplayAlert("Error", e.Message, "OK");
        }
    }

    private async void OnFileSelectClicked(object sender, EventArgs e)
    {
        if (viewModel.MainsFormSubmissionStatus == FormSubmissionStatus.Uploading.ToString())
            return;
        // Disposes the previous picker, if there is one, before PickPdf creates a new one.
        FFImageLoading.ObjectExtensions.TryDispose(dialog);
        if (await Connectivity.Current.IsInternetReachableQuickCascadingAsync(true))
        {
            PickPdf();
        }
        else
        {
            await Shell.Current.DisplayAlert("Warning", "Check your Internet connection", "OK");
        }
    }

    private async void OnFileDeleteClicked(object sender, EventArgs e)
    {
        if (viewModel.MainsFormSubmissionStatus == FormSubmissionStatus.Uploading.ToString())
            return;
        if (await Connectivity.Current.IsInternetReachableQuickCascadingAsync(true))
        {
            // The file is deleted only after the user confirms; choosing Cancel leaves it in
            // place.
            var deleteAnswer = await Shell.Current.DisplayAlert("Confirmation", "Sure? This will delete the file completely.", "Yes", "Cancel");
            if (deleteAnswer)
            {
                await viewModel.DeleteUploadedMainsPracticeFile();
            }
        }
        else
        {
            await Shell.Current.DisplayAlert("Warning", "Check your Internet connection", "OK");
        }
    }

    private async void OnSubmitClicked(object sender, EventArgs e)
    {
        if (viewModel.MainsFormSubmissionStatus == FormSubmissionStatus.Uploading.ToString())
            return;
        if (!await Connectivity.Current.IsInternetReachableQuickCascadingAsync(true))
        {
            await Shell.Current.DisplayAlert("Warning", "Check your Internet connection", "OK");
            return;
        }
        try
        {
            // Each check below shows one warning and stops, so the user fixes one problem at a
            // time: uploaded file, then subject, then question count.
            if (!viewModel.MainsPracticeFileUploadStatus.Equals(FileUploadStatus.Success.ToString()))
            {
                await Shell.Current.DisplayAlert("Warning", "Please select a file", "OK");
            }
            else if (viewModel.SelectedCourseForMainsPractice == null || viewModel.SelectedCourseForMainsPractice?.Id == null || viewModel.SelectedCourseForMainsPractice.Id.Equals("None"))
            {
                await Shell.Current.DisplayAlert("Warning", "Please select a subject", "OK");
            }
            else if (NumberOfQuestionsInThisAttempt.Text == null || NumberOfQuestionsInThisAttempt.Text.Length <= 0)
            {
                await Shell.Current.DisplayAlert("Warning", "Please enter the number of questions answered in this submission", "OK");
            }
            else if (NumberOfQuestionsInThisAttempt.Text.Length > 0)
            {
                // Text that is not a whole number makes int.Parse throw, and the catch below
                // reports that as an Error alert.
                int NumberOfQuestionsInThisAttemptValue = int.Parse(NumberOfQuestionsInThisAttempt.Text);
                // The entered count is compared with the remaining questions; if PracticeModel or
                // that value is null the comparison is false and submission proceeds.
                if (NumberOfQuestionsInThisAttemptValue > viewModel.PracticeModel?.Mains_practice_remaining_no_of_question)
                {
                    await Shell.Current.DisplayAlert("Warning", $"You are trying to attempt {NumberOfQuestionsInThisAttemptValue} questions, but only {viewModel.PracticeModel?.Mains_practice_remaining_no_of_question} questions are remaining. Please adjust your selection accordingly.", "OK");
                    return;
                }
                Resource<GenericSuccessResponse>? submissionResponse = await viewModel.SubmitMainsTestPracticeCopy(NumberOfQuestionsInThisAttemptValue);
                if (submissionResponse != null && submissionResponse.Status == Status.Success)
                {
                    // The practice details are reloaded before the popup closes, so the remaining
                    // question count is current the next time the popup opens.
                    await viewModel.GetMainstestPracticeDetails(viewModel.CourseDetail.Id);
                    await Shell.Current.DisplayAlert("Warning", "Mains practice copy submitted successfully", "OK");
                    Close();
                }
                else
                {
                    // A null response shows an Error alert with a null message.
                    await Shell.Current.DisplayAlert("Error", submissionResponse?.Message, "OK");
                }
            }
        }
        catch (Exception ex)
        {
            await Shell.Current.DisplayAlert("Error", ex.Message, "OK");
        }
    }

}
