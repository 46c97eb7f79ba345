using LantaVia.ApiService.NetworkModels;
using LantaVia.ApiService.NetworkServices;
using Microsoft.Maui.ApplicationModel;
using LantaVia.Storage.Db;
using System.Diagnostics.CodeAnalysis;
using LantaVia.Constants;
using Microsoft.Extensions.DependencyInjection;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace LantaVia.ViewModels;

public partial class SettingViewModel : ObservableObject
{
    /// <summary>
    /// Starts false; the constructor immediately replaces it with the live system DNS state.
    /// </summary>
    [ObservableProperty]
    private bool isUsingCloudflare = false;

    public SettingViewModel()
    {
        IsUsingCloudflare = Utils.DNSSettingsManager.IsUsingCloudflare;
    }

    [RelayCommand]
    public async Task ToggleDNS()
    {
        // Changing DNS needs administrator rights; without them the user is told and no setting
        // changes.
        if (!Utils.DNSSettingsManager.HasRequiredPermissions())
        {
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                await Shell.Current.DisplayAlert("Information", "Run as Administrator to toggle DNS settings", "OK");
            });
            return;
        }

        // The branch follows the live system state rather than the bound property, so a stale
        // toggle still flips the real setting.
        bool currentState = Utils.DNSSettingsManager.IsUsingCloudflare;

        // Always run the toggle operation regardless of current state
        if (currentState)
        {
            // Currently using Cloudflare, switch to automatic
            var result = await Utils.DNSSettingsManager.SetAutomaticDNSAsync();

            // On failure no message is shown, and the property is re-read from the system so the
            // toggle matches reality.
            if (result.Success)
            {
                // Update the toggle state since operation was successful
                IsUsingCloudflare = false;

                // Show success message
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    await Shell.Current.DisplayAlert("Information", result.Message, "OK");
                });
            }
            else
            {
                // Sync with actual state if operation failed
                IsUsingCloudflare = Utils.DNSSettingsManager.IsUsingCloudflare;
            }
        }
        else
        {
            // Currently using automatic, switch to Cloudflare
            var result = await Utils.DNSSettingsManager.SetCloudflareDNSAsync();

            // Same rule as above: only a successful change sets the property directly and shows
            // the result message.
            if (result.Success)
            {
                // Update the toggle state since operation was successful
                IsUsingCloudflare = true;

                // Show success message
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    await Shell.Current.DisplayAlert("Information", result.Message, "OK");
                });
            }
            else
            {
                // Sync with actual state if operation failed
                IsUsingCloudflare = Utils.DNSSettingsManager.IsUsingCloudflare;
            }
        }
    }

    /// <summary>
    /// Unlike ToggleDNS, this neither checks permissions nor updates IsUsingCloudflare, so a bound
    /// toggle is not refreshed by it.
    /// </summary>
    public async Task ToggleDNSSettingsAsync()
    {
        var currentState = Utils.DNSSettingsManager.IsUsingCloudflare;

        if (currentState)
        {
            // Currently using Cloudflare, switch to automatic
            var result = await Utils.DNSSettingsManager.SetAutomaticDNSAsync();

            if (result.Success)
            {
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    await Shell.Current.DisplayAlert("Information", result.Message, "OK");
                });
            }
        }
        else
        {
            // Currently using automatic, switch to Cloudflare
            var result = await Utils.DNSSettingsManager.SetCloudflareDNSAsync();

            if (result.Success)
            {
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    await Shell.Current.DisplayAlert("Information", result.Message, "OK");
                });
            }
        }
    }
}
