/*
 * Hosts the test-practice tab, passing submit-copy clicks on to its owner and opening answer-sheet
 * PDFs in separate windows. Both answer-sheet handlers read a SubmissionList from the event args
 * and open a PdfViewer window only when the chosen URL is long enough.
 */
using LantaVia.ApiService;
using LantaVia.ApiService.NetworkModels;
using LantaVia.CustomViews;
using LantaVia.ViewModels;

namespace LantaVia.Views.CorePages.CourseDetails.TabbedDetails;

public partial class TabbedMainsTestPractice : ContentView
{
    /// <summary>
    /// Raised with the button's own sender and args, so subscribers see the original source.
    /// </summary>
    public event EventHandler OnSubmitCopyClicked;

    private void SubmitCopyButton_SubmitCopyClicked(object sender, EventArgs e)
    {
        OnSubmitCopyClicked?.Invoke(sender, e);
    }
    public TabbedMainsTestPractice()
	{
		InitializeComponent();
    }
    private async void ViewUploadedAnswerSheet_ButtonClicked(object sender, object e)
    {
        if (e is ViewUploadededAnswerSheetEventArgs args)
        {
            var AnswerSheetModel = args.model as SubmissionList;
            var answerSheetUrl = AnswerSheetModel.Answer_sheet_url;
            // A null URL makes this comparison false, so nothing opens; URLs of five characters or
            // fewer are skipped too.
            if (answerSheetUrl?.Length > 5)
            {
                var pdfViewer = new Views.Viewers.PdfViewer(AnswerSheetModel.Answer_sheet_url);
                var pdfWindow = new Microsoft.Maui.Controls.Window(pdfViewer);
                // When there is no current application, no window opens.
                Microsoft.Maui.Controls.Application.Current?.OpenWindow(pdfWindow);
            }
        }

    }
    private async void ViewEvaluatedAnswerSheet_ButtonClicked(object sender, object e)
    {

        // Same flow as the uploaded-sheet handler, but it uses the evaluated sheet's URL.
        if (e is ViewEvaluatedAnswerSheetEventArgs args)
        {
            var AnswerSheetModel = args.model as SubmissionList;
            var answerSheetUrl = AnswerSheetModel.Evaluated_answer_sheet_url;
            if (answerSheetUrl?.Length > 5)
            {
                var pdfViewer = new Views.Viewers.PdfViewer(AnswerSheetModel.Evaluated_answer_sheet_url);
                var pdfWindow = new Microsoft.Maui.Controls.Window(pdfViewer);
                Microsoft.Maui.Controls.Application.Current?.OpenWindow(pdfWindow);
            }
        }

    }
}
