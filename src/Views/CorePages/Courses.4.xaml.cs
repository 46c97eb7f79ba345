using Microsoft.Maui.Controls;

#if WINDOWS10_0_17763_0_OR_GREATER
using WinRT;
using Microsoft.Web.WebView2.Core;
#endif

using System.IO.Compression;
using System.Runtime.CompilerServices;
using System.Web;
using SERV_Shared.dsatypes;
using SERV_Shared.Logging;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing.Text;
using System.Management;
using System.Net.Http.Json;
using UtilityLibrary.UIRelated;
using LantaVia.ViewModels.CorePages;
using Windows.ApplicationModel.Calls.Background;
using GarvaRio.ViewModels.CorePages;
using LantaVia.ApiService.NetworkModels;
using LantaVia.ApiService;
using SblApp;
using Windows.System;
using Sentry;
using CommunityToolkit.Maui.Alerts;
using SERV_Shared.Models;
using LantaVia.Views.SettingsPages;
using LantaVia.ViewModels.SettingsPages;

namespace LantaVia.Views.CorePages;

public partial class Courses : ContentPage
{
    private Frame lastSelectedFrame;

    // Logger instance for logging
    private readonly ServiceLogger _logger;
 
    public static bool UI_Debug { get; } =
        AppInfo.Current.PackageName == "com.innovative.GarvaRio";
    

    public Courses()
	{
		InitializeComponent();
        
        // Initialize logger first
        _logger = (ServiceLogger)CSLDependencyService.Instance.Get<IServiceLogger>();
        LogInitializationInfo();
    }

    #region Collapsible Support

    public void UpdateWebViewAppereance(bool collapse)
    {
        switch (collapse)
        {
            case true:
                LogDebugInfo("Updating UI - Hiding left drawer");
                break;
            case false:
                LogDebugInfo("Updating UI - Showing left drawer");
                break;
        }
    }

    /// <summary>
    /// Helper method to log debug information about the current state.
    /// </summary>
    private void LogDebugInfo(string message)
    {
        if (_logger != null)
        {
            _logger.AddLog($"{message}", LogCategories.UIOperation);
        }
    }

    #endregion


public class CoursesViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableCollection<LantaVia.ApiService.NetworkModels.CoursesModel> Courses { get; set; }

        public CoursesViewModel()
        {
            Courses = new ObservableCollection<LantaVia.ApiService.NetworkModels.CoursesModel>
            {
                new LantaVia.ApiService.NetworkModels.CoursesModel
                {
                    Id = "1",
                    Image_url = "go_raid_adwhok.jpg",
                    Pricing_model = "One-Time",
                    Title = "GarvaRio Barbie",
                    Tagline = "Barbie needs GarvaRio Superintelligence!",
                    Price = 20.00,
                },
                new LantaVia.ApiService.NetworkModels.CoursesModel
                {
                    Id = "2",
                    Image_url = "go_raid_adwhok.jpg",
                    Pricing_model = "One-Time",
                    Title = "GarvaRio Adwhok",
                    Tagline = "Learn the Brain Hack Lab",
                    Percentage_completed = 75,
                    Enrolled_on = "2024-03-31",
                    Expires_on = "Lifetime Access",
                },
                new LantaVia.ApiService.NetworkModels.CoursesModel
                {
                    Id = "3",
                    Image_url = "go_raid_adwhok.jpg",
                    Pricing_model = "One-Time",
                    Title = "GarvaRio Grow",
                    Tagline = "Benefits of Slowing Down",
                    Percentage_completed = 50,
                    Enrolled_on = "2024-03-31",
                    Expires_on = "Lifetime Access",
                },
            };
        }
    }
    


}
