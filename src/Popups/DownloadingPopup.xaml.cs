using System;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Mvvm.Messaging;
using Downloader;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Networking;
using LantaVia.ApiService;
using LantaVia.Extenstions;
using LantaVia.Utils;
using LantaVia.ViewModels;

namespace LantaVia.Popups;

public partial class DownloadingPopup
{
    // Track download progress timing
    private DateTime lastUpdate = DateTime.UnixEpoch;

    // Track popup/download status
    private bool closed;
    private bool paused;

    public DownloadingPopup(CourseDetailsViewModel viewModel)
    {
        InitializeComponent();

        // The XAML bindings for DownloadPercentage and DownloadingStatus read from this view
        // model.
        BindingContext = viewModel;
    }

    private async void OnCancelButtonClicked(object sender, EventArgs e)
    {
        var IsConnected = await Connectivity.Current.IsInternetReachableQuickCascadingAsync();
        if (IsConnected)
        {
            // Clears paused so a cancelled download does not block the stall prompt.
            paused = false;
            WeakReferenceMessenger.Default.Send(
                new DownloadCompleteMessage { message = "cancelled" });
        }
        else
        {
            await Shell.Current.DisplayAlert(
                "Warning", "Check your Internet connection", "OK");
        }
    }

    private async void OnPauseButtonClicked(object sender, EventArgs e)
    {
        var isConnected =
            await Connectivity.Current.IsInternetReachableQuickCascadingAsync();
        if (isConnected)
        {
            // Set only after the connectivity check passes. With no internet the state stays
            // unchanged and only a warning is shown.
            paused = true;
            WeakReferenceMessenger.Default.Send(
                new DownloadCompleteMessage { message = "pause" });
        }
        else
        {
            await Shell.Current.DisplayAlert(
                "Warning", "Check your Internet connection", "OK");
        }
    }

    private async void OnResumeButtonClicked(object sender, EventArgs e)
    {
        var IsConnected = await Connectivity.Current.IsInternetReachableQuickCascadingAsync();
        if (IsConnected)
        {
            paused = false;
            WeakReferenceMessenger.Default.Send(
                new DownloadCompleteMessage { message = "resume" });
        }
        else
        {
            await Shell.Current.DisplayAlert(
                "Warning", "Check your Internet connection", "OK");
        }
    }

    private void ProgressBar_HandlerChanged(object sender, EventArgs e)
    {
        // lastUpdate is set here when the progress bar's handler changes and on each progress
        // tick, so a stall is measured from the last progress. Right after Popup_Closed it is
        // UnixEpoch, so the two-minute test passes at once.
        lastUpdate = DateTime.Now;
    }

    /// <summary>
    /// Triggered when the popup opens.
    /// This popup checks every minute to see if there's been at least 2 minutes
    /// since the last progress update while not paused.
    /// In that case, it shows a dialog asking to switch to the Cloudflare DNS.
    /// </summary>
    private void Popup_Opened(object sender, PopupOpenedEventArgs e)
    {
        // Runs every minute until the callback returns false. It stops for good after the first
        // stall check that is not paused, whether or not the dialog is shown. While paused it
        // keeps ticking and never prompts.
        Dispatcher.StartTimer(TimeSpan.FromMinutes(1), () =>
        {
            // if there's no progress in last 2 mins and file is not paused
            // and the popup is not closed
            if (DateTime.Now - lastUpdate > TimeSpan.FromMinutes(2) &&
                !paused)
            {
                // Once closed, returning false ends the timer without prompting. Popup_Closed
                // resets paused to false, so the paused test cannot stop it alone.
                if (closed) return false;

                showCloudflareDialog();

                return false;
            }

            return true;
        });
    }

    /// <summary>
    /// Check if the user's current DNS is Cloudflare. 
    /// If not, show a pop-up asking if they want to switch.
    /// If they say yes and it works, show a success message.
    /// </summary>
    private void showCloudflareDialog()
    {
        // The timer callback only queues this work on the main thread and does not await it.
        // DisplayAlert must run on the UI thread.
        MainThread.InvokeOnMainThreadAsync(async () =>
        {
            var isCloudflareDns = DNSSettingsManager.IsUsingCloudflare;
            if (!isCloudflareDns)
            {
                var userChoise = await Shell.Current.DisplayAlert(
                    "Information", "Your intenet speeds seems slow. Enable fast DNS for fast downloads?",
                    "Yes, Enable", "No, Don't change");

                if (userChoise)
                {
                    // If setting the DNS fails, the user sees nothing and the timer is already
                    // stopped.
                    var dnsSetResult = DNSSettingsManager.SetCloudflareDNS();
                    if (dnsSetResult.Success)
                    {
                        await Shell.Current.DisplayAlert("Success",
                            "Fast DNS set successful! You can disable it anytime from Settings.",
                            "OK");
                    }
                }
            }
        });
    }


    /// <summary>
    /// Triggered when the popup closes.
    /// Stop monitoring and reset states,
    /// so the next popup can start fresh.
    /// </summary>
    private void Popup_Closed(object sender, PopupClosedEventArgs e)
    {
        closed = true;
        paused = false;

        lastUpdate = DateTime.UnixEpoch;
    }
}
