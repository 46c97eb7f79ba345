/*
 * Builds a data template whose factory creates a FolerTemplate per item, wiring each one's Clicked
 * event to FolerTemplate_Clicked.
 */
using Microsoft.Maui.Controls;
using LantaVia.Templates;

namespace LantaVia.Views.CorePages.CourseDetails;

public partial class CourseDetails : global::Microsoft.Maui.Controls.ContentPage
{
    private DataTemplate CreateFolderItemTemplate()
    {
        return new DataTemplate(() =>
        {
            // The factory runs once for each item view, so every instance gets its own handler
            // subscription.
            var folder = new FolerTemplate();
            folder.Clicked += FolerTemplate_Clicked;
            return folder;
        });
    }
}
