using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Storage;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Animations;
using Microsoft.Maui.Accessibility;
using LantaVia;
using LantaVia.ApiServices;
using LantaVia.ApiService.NetworkModels;
using LantaVia.ApiService.NetworkModels.Requests;
using LantaVia.WebServices.ApiService.Models;
using LantaVia.Helper;
using LantaVia.Templates;
using LantaVia.Views.Other;
using UraniumUI.Pages;
using LantaVia.Views.PopUps;
using LantaVia.WebServices.Downloads;
using LantaVia.Utils;
using LantaVia.Helper.EnrolmentCompliance;

namespace LantaVia.Views.CorePages.CourseDetails
{
	[QueryProperty(nameof(ItemId), nameof(ItemId))]
    public partial class CourseDetails : ContentPage
	{

        public CourseDetails()
        {
            Title = "Course Details";

            // Must run first, because the XAML creates AttendanceCollectionView.
            InitializeComponent(); // your XAML

            // The factory runs for each realized item, so every item template gets its own
            // AttendClicked subscription to this page.
            AttendanceCollectionView.ItemTemplate = new DataTemplate(() =>
            {
                var template = new LiveClassJoinHorizontalCourseItemTemplate();
                template.AttendClicked += LiveClassJoinHorizontalCourseItemTemplate_AttendClicked;
                return template;
            });
            NavigationPage.SetHasNavigationBar(this, false);

            _isFirstLoad = true;

            // The task is discarded, so the constructor returns before loading finishes.
            _ = LoadApplicationData();
        }

    }
}
