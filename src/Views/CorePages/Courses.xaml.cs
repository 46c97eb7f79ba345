/*
 * Code-behind for a page that lists courses and live classes. Each time the page appears it
 * subscribes to Loaded, and that handler fetches the course list and then the user info through
 * the view model before trimming the shell's extra options. Leaving the page clears the search
 * text, and tapping a course opens its details by id. The rest of the handlers page two horizontal
 * scroll views by half their width and show or hide each view's left and right indicators based on
 * the scroll offset.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Controls.Shapes;
using LantaVia.ApiService.NetworkModels;
using LantaVia.Popups;
using LantaVia.Storage;
using LantaVia.Utils;
using LantaVia.ViewModels;
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Controls;
using System;


namespace LantaVia.Views.CorePages;

    public partial class Courses : ContentPage
    {

        /// <summary>
        /// The same instance is set as BindingContext, so XAML bindings and these handlers act on
        /// one view model.
        /// </summary>
        private CourseViewModel viewModel;
        /// <summary>
        /// Built on first use in showIfVm and reused after that, so only one popup instance exists.
        /// </summary>
        private VmWarning VmWarning;
        private readonly ISmallDataStorage storage;
        private readonly IUserInfoContainer infoContainer;
        private readonly UniqueIdHelper uniqueIdHelper;
        private Task testing;
        private ILogger<Courses> logger;
        private readonly ServerLogger serverLogger;
        private long clickedLastLiveClass = 0;

        /// <summary>
        /// The view model becomes BindingContext before the fields are stored, and the same object
        /// is kept in viewModel for the handlers.
        /// </summary>
        public Courses(CourseViewModel viewModel, ISmallDataStorage storage, IUserInfoContainer infoContainer, ILogger<Courses> logger, UniqueIdHelper uniqueIdHelper, ServerLogger serverLogger)
        {
            InitializeComponent();
            BindingContext = viewModel;
            this.storage = storage;
            this.viewModel = viewModel;
            this.infoContainer = infoContainer;
            this.logger = logger;
            this.serverLogger = serverLogger;
            this.uniqueIdHelper = uniqueIdHelper;
        }

        /// <summary>
        /// Awaits the course list before asking for the user info, so the two requests run one
        /// after the other.
        /// </summary>
        private async Task GetCourseList()
        {
            await this.viewModel.GetCoursesList();
            await this.viewModel.GetUserInfo();
        }

        protected override void OnAppearing()
        {
          
            base.OnAppearing();
            // Paired with the removal in OnDisappearing so repeated appearances do not stack
            // handlers, which would fetch the list several times per Loaded event.
            this.Loaded += Courses_Loaded;
        }


        protected override void OnNavigatedFrom(NavigatedFromEventArgs args)
        {
            // Resets the search text so a filter typed earlier is not carried over when the page
            // is shown again.
            viewModel.CourseSearch = "";
            base.OnNavigatedFrom(args);
        }
        protected override void OnNavigatedTo(NavigatedToEventArgs args)
        {
            // Turns the flyout back on whenever this page is reached.
            Shell.Current.FlyoutBehavior = FlyoutBehavior.Flyout;
            base.OnNavigatedTo(args);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            this.Loaded -= Courses_Loaded;
        }


       
        /// <summary>
        /// Runs after the data has been fetched. The cast needs Shell.Current to be an AppShell, or
        /// it throws InvalidCastException.
        /// </summary>
        private async void Courses_Loaded(object sender, EventArgs e)
        {

            await GetCourseList();
            var activeShellMaui = (AppShell)Shell.Current;
            activeShellMaui.RemoveExtraOptions();

        }


        /// <summary>
        /// Shows the warning popup and sends a report only when VM detection returns true. Any
        /// exception is written to the console and not rethrown.
        /// </summary>
        private void showIfVm()
        {
            try
            {
                if (VmWarning == null)
                {
                    VmWarning = new VmWarning(this.viewModel);
                }

                if (VMDetection.isVm())
                {
                    this.ShowPopup(VmWarning);
                    VmWarning.sendReport();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }



        /// <summary>
        /// Acts only when the tap parameter is a string id. It clears the search and drops keyboard
        /// focus before navigating without animation, passing the id under the "ItemId" key.
        /// </summary>
        private async void OnCourseClicked(object sender, TappedEventArgs e)
        {
            Object paramValue = e.Parameter;
            if (paramValue is string id)
            {
                if (id != null)
                {
                    viewModel.CourseSearch = "";
                    searchBarEntry.Unfocus();
                    await Shell.Current.GoToAsync("CourseDetails", false, new Dictionary<string, object> { { "ItemId", id } });
                }
            }
        }
        /// <summary>
        /// Refreshes the list and user info but, unlike Courses_Loaded, leaves the shell options
        /// alone.
        /// </summary>
        private async void OnRefreshClicked(object sender, TappedEventArgs e)
        {

            await GetCourseList();
        }

        /// <summary>
        /// Does nothing unless the sender is a ScrollView. Example: width 400, content 1200,
        /// ScrollX 700 gives a target of 900, which is clamped to the maximum of 800.
        /// </summary>
        private async void OnCourseScrollRightButtonClicked(object sender, EventArgs e)
        {
            var scrollView = sender as ScrollView;
            if (scrollView != null)
            {
                // Calculate target horizontal scroll position
                var maxScrollX = scrollView.ContentSize.Width - scrollView.Width;
                var targetScrollX = scrollView.ScrollX + scrollView.Width / 2; // Adjust scroll amount as needed

                // Ensure the target scroll position is within the valid range
                targetScrollX = Math.Clamp(targetScrollX, 0, maxScrollX);

                // Scroll to the target position with animation
                await scrollView.ScrollToAsync(targetScrollX, 0, animated: true);
            }
        }

        /// <summary>
        /// Same half-width step and clamping as the course version, applied to the live class list.
        /// </summary>
        private async void OnLiveClassScrollRightButtonClicked(object sender, EventArgs e)
        {
            var scrollView = sender as ScrollView;
            if (scrollView != null)
            {
                // Calculate target horizontal scroll position
                var maxScrollX = scrollView.ContentSize.Width - scrollView.Width;
                var targetScrollX = scrollView.ScrollX + scrollView.Width / 2; // Adjust scroll amount as needed

                // Ensure the target scroll position is within the valid range
                targetScrollX = Math.Clamp(targetScrollX, 0, maxScrollX);

                await scrollView.ScrollToAsync(targetScrollX, 0, animated: true);
            }
        }

        /// <summary>
        /// Steps back half a width and stops at zero. Example: ScrollX 150 with width 400 gives
        /// -50, which becomes 0.
        /// </summary>
        private async void OnCourseScrollLeftButtonClicked(object sender, EventArgs e)
        {
            var scrollView = sender as ScrollView;
            if (scrollView != null)
            {
                // Calculate target horizontal scroll position
                var targetScrollX = Math.Max(0, scrollView.ScrollX - scrollView.Width / 2); // Adjust scroll amount as needed

                // Scroll to the target position with animation
                await scrollView.ScrollToAsync(targetScrollX, 0, animated: true);
            }

        }

        private async void OnLiveClassScrollLeftButtonClicked(object sender, EventArgs e)
        {
            var scrollView = sender as ScrollView;
            if (scrollView != null)
            {
                // Calculate target horizontal scroll position
                var targetScrollX = Math.Max(0, scrollView.ScrollX - scrollView.Width / 2); // Adjust scroll amount as needed

                // Scroll to the target position with animation
                await scrollView.ScrollToAsync(targetScrollX, 0, animated: true);
            }
        }

        /// <summary>
        /// The right indicator hides once the view is within 100 units of the end. Example: content
        /// 1200, width 400, ScrollX 750 gives 1150, which is not below 1100, so it hides. The left
        /// indicator appears after 50 units.
        /// </summary>
        private void CourseScrollView_Scrolled(object sender, ScrolledEventArgs e)
        {
            var scrollView = sender as ScrollView;
            if (scrollView != null)
            {
                var contentWidth = scrollView.ContentSize.Width;
                var scrollViewWidth = scrollView.Width;
                var currentScrollX = e.ScrollX;

                // Show the right button if there's more content to scroll
                CourseScrollIndicatorRight.IsVisible = currentScrollX + scrollViewWidth < contentWidth - 100;

                // Show the left button if the ScrollView has been scrolled from the start
                CourseScrollIndicatorLeft.IsVisible = currentScrollX > 50;
            }
        }
        /// <summary>
        /// This list has no 100-unit margin, so the right indicator stays visible until the view
        /// reaches the very end.
        /// </summary>
        private void LiveClassScrollView_Scrolled(object sender, ScrolledEventArgs e)
        {
            var scrollView = sender as ScrollView;
            if (scrollView != null)
            {
                var contentWidth = scrollView.ContentSize.Width;
                var scrollViewWidth = scrollView.Width;
                var currentScrollX = e.ScrollX;

                // Show the Live right button if there's more content to scroll
                LiveScrollIndicatorRight.IsVisible = currentScrollX + scrollViewWidth < contentWidth;

                // Show the Live left button if the ScrollView has been scrolled from the start
                LiveScrollIndicatorLeft.IsVisible = currentScrollX > 50;
            }
        }

        private void MakeScrollViewActive(object sender, EventArgs e)
        {

        }

     
        /// <summary>
        /// Recomputes the live indicators when the content is resized, reading the current ScrollX
        /// from the view because this event carries no scroll offset. The left threshold here is
        /// 100, while the scroll handler uses 50.
        /// </summary>
        private void HorizontalStackLayout_SizeChanged(object sender, EventArgs e)
        {
            Task.Run(() =>
            {
                // Indicator visibility and scroll metrics are UI state, so they are read and set
                // on the main thread.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    var scrollView = this.LiveClassListScrollView;
                    if (scrollView != null)
                    {
                        var contentWidth = scrollView.ContentSize.Width;
                        var scrollViewWidth = scrollView.Width;
                        var currentScrollX = scrollView.ScrollX;

                        // Show the right button if there's more content to scroll
                        LiveScrollIndicatorRight.IsVisible = currentScrollX + scrollViewWidth < contentWidth;

                        // Show the left button if the ScrollView has been scrolled from the start
                        LiveScrollIndicatorLeft.IsVisible = currentScrollX > 100;
                    }
                });
            });

        }
    }
