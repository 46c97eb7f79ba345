using CommunityToolkit.Maui.Views;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;
using System;
using System.Linq;
using System.Threading.Tasks;
using LantaVia.ApiService;
using LantaVia.ApiService.NetworkModels;
using LantaVia.Extenstions;
using LantaVia.Popups;
using LantaVia.Storage;
using LantaVia.Utils;
using LantaVia.ViewModels;

namespace LantaVia.Views.CorePages.CourseDetails;
// Represents a page for viewing course details, implementing logic for tabbed navigation and interactions
public partial class CourseDetails : ContentPage{

    // This async method handles the logic for deleting a study material file from the course details view.
    // It first checks for internet connectivity and prompts the user with error measure response if unavailable.
    // Then, it confirms the deletion with the user via an alert dialog. If confirmed and a valid file instance is found,
    // it deletes the associated study material, refreshes the course folder details, and recalculates the total course size. 
    // Any exceptions during these processes are logged for diagnostic purposes.
    /// <summary>
    /// Asynchronously handles the deletion of a study material file from the course details view.
    /// Checks for internet connectivity, confirms deletion with user, removes the downloaded study material,
    /// refreshes course folder details, and recalculates total course size.
    /// </summary>
    /// <param name="sender">The source of the event, typically the button triggering the action.</param>
    /// <param name="e">Event arguments, contains parameter with file instance for deletion.</param>
    /// <remarks>
    /// Logs any exceptions encountered during file deletion process.
    /// </remarks>
    public async void DeleteStudyMaterial(object sender, EventArgs e)
    {
        // Deleting needs the network, so the check runs before the confirmation dialog and the
        // user is never asked when offline.
        if (!await Microsoft.Maui.Networking.Connectivity.Current.IsInternetReachableQuickCascadingAsync(true)) {
                // The alert is marshalled to the main thread because the connectivity check may
                // resume off it.
                await MainThread.InvokeOnMainThreadAsync(async() => { await Shell.Current.DisplayAlert("Warning", "Check your Internet connection", "OK"); });
                return;
        }

        bool deleteStudyMaterial = await Shell.Current.DisplayAlert("Clear Study Material", "Are you sure you want to clear this Study Material Data?", 
        "Yes", "no");
        // The confirmation is asked before the parameter is checked, so a tap without a
        // DownloadableFile still shows the dialog and then does nothing; the cast throws if the
        // event args are not TappedEventArgs.
        if (((TappedEventArgs)e).Parameter is DownloadableFile file && deleteStudyMaterial){
            try {
                await viewModel.DeleteDownloadedStudyMaterial(file.Id);

                // To Recalculate the sizing after deleting the file
                var phoneNumber = await storage.getPhoneNumber();
                // First() throws when CourseDetailsList is empty, after the file is already
                // deleted; the catch below logs it and the size is then not recomputed.
                var courseId = viewModel.CourseDetailsList.First().Course_id;
                // The size computation runs on a pool thread to keep the UI responsive; a missing
                // phone number falls back to "default" so the computation still runs.
                await Task.Run(() => {viewModel.ComputeTotalCourseSize(courseId, phoneNumber ?? "default"); return true;} );

            } catch(Exception ex){
                logger.LogWarning(ex, ": while deleting study material file");
            }
        }
    }
    //This asynchronous method is part of a class handling course details in a Maui application. 
    //It is designed to refresh course folder details when triggered by a user action, 
    //like tapping a refresh button. It uses the GetCourseFolderDetails method, which
    //performs the actual operation of obtaining updated course folder data, and awaits its completion. 
    //This ensures that the UI updates with fresh data without blocking the user interface. 
    //The method leverages the await keyword to asynchronously fetch data without freezing the app, 
    //providing a seamless user experience.
    /// <summary>
    /// Refreshes the course folder details asynchronously when triggered by a user action.
    /// </summary>
    /// <param name="sender">The source of the event that triggered this method, usually the UI component.</param>
    /// <param name="e">The event arguments carrying data about the event.</param>
    private async void OnRefreshClicked(object sender, TappedEventArgs e){
        // A refresh only reloads folder details and does not recompute the course size.
        await GetCourseFolderDetails();
    }

    //This asynchronous method handles the action when the 'Request Video Access' button is clicked in a MAUI application. 
    //Upon invocation, it attempts to retrieve a CourseFolderItem from the event arguments, 
    //then requests access to the course item's video by interacting with the viewModel's GetCourseExpiry method. 
    //If access is granted, a RequestVideoAccessPopup is instantiated and displayed to the user via the ShowPopup method. 
    //Errors during the process are ignored.
    /// <summary>
    /// Handles the action when 'Request Video Access' button is clicked.
    /// </summary>
    /// <param name="sender">The object that triggered the click event.</param>
    /// <param name="e">The event data, which is cast to TappedEventArgs to access the parameter for the course item.</param>
    private async void OnRequestVideoAccessClicked(object sender, EventArgs e)
    {
        // Attempt to cast the parameter to CourseFolderItem
        if (((TappedEventArgs)e).Parameter is not CourseFolderItem item) return;

        // A failed expiry request shows no popup, only its message.
        try{
            // get coourse expiry date
            var response = await viewModel.GetCourseExpiry(item.Id);

            // The popup is shown only when the expiry check returns true, which is when the course
            // allows video access.
            if(response){
                // Display a popup to request video access
                requestVideoAccessPopup = new RequestVideoAccessPopup(viewModel, item.Id, logger);
                // The field keeps a reference to the latest popup; each tap replaces it with a new
                // instance.
                this.ShowPopup(requestVideoAccessPopup);
            }
         
        }catch(Exception ex){
            await Shell.Current.DisplayAlert("Warning", ex.Message, "OK");
        }
    }

    // Asynchronously handles a click event on a view to determine if a live class should be launched.
    // It first checks that the triggering object is a `View`; the live class comes as the event's `CourseFolderItem`.
    // It then retrieves the authentication token and user information,
    // creates an instance of `LiveClassLauncher`, and attempts to launch the live class.
    // Any exceptions raised during the operation are logged via `logger.LogCritical`.
    /// <summary>
    /// Handles a click on a view to trigger the launch of a live class.
    /// Handles occurrences of invalid binding context or state, as well as any runtime exceptions during the process.
    /// </summary>
    /// <param name="sender">The template view that raised the click; anything other than a View is ignored.</param>
    /// <param name="item">The live class's course item.</param>
    private async void LiveClassJoinHorizontalCourseItemTemplate_AttendClicked(object? sender, CourseFolderItem item){
        if (sender is not View view) return;

        try {
            // The stored flag picks the device id source: the motherboard serial when it is known
            // to work, otherwise the processor id.
            bool doesMotherboardWork = await storage.doesMoterboardIdWork();
            var deviceId = doesMotherboardWork ? uniqueIdHelper.GetMotherboardSerialNumber() : uniqueIdHelper.GetProcessorId();
            var token = await storage.GetToken();
            // Without a token the live class is never launched and no message is shown.
            if (token != null)
            {
                var userInfo = infoContiner.getUserInfo();

                // Launching requires profile details; with no user info or personal info the tap
                // is silently ignored.
                if (userInfo is not null && userInfo.personal_info is not null){

                    // A new launcher is built on each tap, so no launch state carries over between
                    // attempts.
                    var launcher = new LiveClassLauncher(serverLogger, logger, storage, uniqueIdHelper);
                
                    // Missing profile id, mobile or name are passed as empty strings rather than
                    // null.
                    await launcher.LaunchLiveClass(
                        item.Data.Id!,
                        token,
                        "68bbb25452c5c53b120f7df8",
                        userInfo?.personal_info?.id ?? "",
                        userInfo?.personal_info?.mobile ?? "",
                        userInfo?.personal_info?.name ?? "");
                }
     
            }
        }catch(Exception ex){
            // Any failure while launching is logged at critical level and is not shown to the
            // user.
            logger.LogCritical(ex, ":issue while opening live class");
        }
    }
    /// <summary>
    /// A new popup is built on every tap, sharing the page's view model so its submission acts on
    /// the same course data.
    /// </summary>
    void TabbedMainsTestPractice_OnSubmitCopyClicked(object sender, EventArgs e){
        submitMainsTestPopup = new SubmitMainsTestPracticeCopyPopup(viewModel);
        this.ShowPopup(submitMainsTestPopup);
    }
}
