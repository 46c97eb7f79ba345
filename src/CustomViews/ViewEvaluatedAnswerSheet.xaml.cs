/*
 * A tappable view that raises ButtonClicked carrying its bound SubmissionList so the host page can
 * act on that submission; the args class below wraps a SubmissionList the same way.
 */
using CommunityToolkit.Maui.Markup;
using LantaVia.ApiService.NetworkModels;
using Microsoft.Maui.Controls;

namespace LantaVia.CustomViews;

public partial class ViewEvaluatedAnswerSheet : ContentView
{
    public event EventHandler<ViewEvaluatedAnswerSheetEventArgs> ButtonClicked;

    public ViewEvaluatedAnswerSheet()
    {
        InitializeComponent();
    }

    private void OnButtonClicked(object sender, TappedEventArgs e)
    {
        // A tap does nothing unless the binding context is a SubmissionList, so no event fires for
        // a null or other context.
        if (BindingContext is SubmissionList model)
        {
            ButtonClicked?.Invoke(this, new ViewEvaluatedAnswerSheetEventArgs(model));
        }
    }
}

public class ViewUploadededAnswerSheetEventArgs : EventArgs
{
    public SubmissionList model { get; }

    public ViewUploadededAnswerSheetEventArgs(SubmissionList vm)
    {
        model = vm;
    }
}
