/*
 * Supplies a data template whose item views raise their attend click to a single handler on this
 * page.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Storage;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Animations;
using Microsoft.Maui.Accessibility;
using LantaVia;
using LantaVia.ApiService.NetworkModels;
using LantaVia.Templates;
using LantaVia.Utils;

namespace LantaVia.Views.CorePages.CourseDetails
{
    public partial class CourseDetails : ContentPage
	{

        private DataTemplate CreateLiveClassItemTemplate()
        {
            // The factory runs each time the template creates content, so every new item view gets
            // its own subscription to the handler below.
            return new DataTemplate(() =>
            {
                var template = new LiveClassJoinHorizontalCourseItemTemplate();
                template.AttendClicked += LiveClassJoinHorizontalCourseItemTemplate_AttendClicked;
                return template;
            });
        }

    }
}
