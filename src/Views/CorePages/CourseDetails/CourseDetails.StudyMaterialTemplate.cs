/*
 * Builds the row template the course list uses for study material in all three download states;
 * each row it creates gets the page's delete, download and open handlers.
 */
using Microsoft.Maui.Controls;
using LantaVia.Templates;

#nullable disable
namespace LantaVia.Views.CorePages.CourseDetails
{
    public partial class CourseDetails : ContentPage
    {
        private DataTemplate CreateStudyMaterialTemplate()
        {
            return new DataTemplate(() =>
            {
                var templatedView = new StudyMaterialViewContainer();
                templatedView.DeleteClicked += DeleteStudyMaterial;
                templatedView.DownloadClicked += OnDownloadButtonClicked;
                templatedView.OpenClicked += OnOpenPdfTapped;
                return templatedView;
            });
        }
    }
}
