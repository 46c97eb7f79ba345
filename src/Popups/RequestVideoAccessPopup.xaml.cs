/*
 * Collects a reason for regaining access to an expired course item and sends it through the shared
 * course details view model. Submit first rejects an empty reason or one under ten characters,
 * then requests the extension and, if that succeeds, reloads the item's expiry, clearing the entry
 * only when the reload succeeds.
 */
using CommunityToolkit.Maui.Views;
using Microsoft.Extensions.Logging;
using LantaVia.ViewModels;
using LantaVia.Views.CorePages.CourseDetails;

namespace LantaVia.Popups;

public partial class RequestVideoAccessPopup : Popup
{
    private readonly CourseDetailsViewModel viewModel;
    private readonly string courseItemId;
    private ILogger<CourseDetails> logger;
    public RequestVideoAccessPopup(CourseDetailsViewModel viewModel, string courseItemId,ILogger<CourseDetails> logger)
    {
        InitializeComponent();
        BindingContext = viewModel;
        this.viewModel = viewModel;
        this.courseItemId = courseItemId;
        this.logger = logger;
    }

    void CancelClicked(System.Object sender, System.EventArgs e)
    {
        Close();
    }

    async void SubmitClicked(System.Object sender, System.EventArgs e)
    {
        var reasonText = ExpiryReasonEntry.Text;
        if (string.IsNullOrEmpty(reasonText))
        {
            await Shell.Current.DisplayAlert("Validation Error", "Reason can not be empty!", "OK");
            return;
        } 
        // Length is measured after trimming, so "   abc   " counts as 3 and is rejected, while the
        // text actually submitted keeps its spaces.
        if(reasonText.Trim().Length < 10)
        {
            await Shell.Current.DisplayAlert("Validation Error", "Reason should be at least 10 characters long!", "OK");
            return;
        }
        try
        {
            var requestStatus =
                await viewModel.RequestExtensionForExpiredCourseItem(courseItemId, ExpiryReasonEntry.Text);
            if (requestStatus)
            {
                // A false request status skips this reload and logs nothing, leaving the typed
                // reason in place.
                var statusOfFetch = await viewModel.GetCourseExpiry(courseItemId);
                if(statusOfFetch)
                {
                    ExpiryReasonEntry.Text = "";
                }
                else
                {
                    logger.LogInformation("request submission failed");
                }
            }
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Error RVP:");
        }
    }

    void Grid_SizeChanged(System.Object sender, System.EventArgs e)
    {
        // The layout height is recomputed from the popup's current size on each resize, e.g. a
        // height of 400 gives 430.
        rootLayout.HeightRequest = Size.Height + 30;
    }
}
