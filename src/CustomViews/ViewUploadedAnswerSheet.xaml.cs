/*
 * Raises ButtonClicked with the bound SubmissionList when its tap handler runs; if the binding
 * context is any other type, or null, no event is raised.
 */
using LantaVia.ApiService.NetworkModels;
namespace LantaVia.CustomViews;

public partial class ViewUploadedAnswerSheet : ContentView
{
    public event EventHandler<ViewUploadededAnswerSheetEventArgs> ButtonClicked;

    public ViewUploadedAnswerSheet()
    {
        InitializeComponent();
    }

    private void OnButtonClicked(object sender, TappedEventArgs e)
    {
        if (BindingContext is SubmissionList courseItem)
        {
            ButtonClicked?.Invoke(this, new ViewUploadededAnswerSheetEventArgs(courseItem));
        }
    }
}
