/*
 * Binds the page to its injected view model and locks the shell flyout open when the page is
 * navigated to.
 */
using LantaVia.ViewModels;

namespace LantaVia.Views.CorePages;

public partial class NoticeBoard
{
    public NoticeBoard(NoticeBoardViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
        this.viewModel = viewModel;
    }
    private readonly NoticeBoardViewModel viewModel;
    protected override void OnNavigatedTo(NavigatedToEventArgs args)
    {
        Shell.Current.FlyoutBehavior = FlyoutBehavior.Locked;
        base.OnNavigatedTo(args);
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // Runs on every appearance, not only the first, so announcements are requested again each
        // time the page comes back into view.
        viewModel.FetchAnnouncements();
    }
}
