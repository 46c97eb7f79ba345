/*
 * Builds, in code, the item template for the course page's breadcrumb bar. Each item binds to a
 * Breadcrumb, and clicking its folder button runs the view model's BreadcrumbClickCommand with
 * that breadcrumb's Id. Style and color keys are looked up through LookupStaticResource each time
 * the template creates an item.
 */
using Syncfusion.Maui.Toolkit.TabView;
using LantaVia.ApiService.NetworkModels;
using LantaVia.ViewModels;

namespace LantaVia.Views.CorePages.CourseDetails;

public partial class CourseDetails : ContentPage
{
    // one breadcrumb entry: the folder button followed by a "/" separator
    private DataTemplate CreateBreadcrumbTemplate()
    {
        return new DataTemplate(() =>
        {
            var layout = new HorizontalStackLayout
            {
                Spacing = 5,
                VerticalOptions = LayoutOptions.Center
            };

            var folderButton = new Button
            {
                Padding = new Thickness(5),
                BackgroundColor = Colors.Transparent
            };
            // The item's BindingContext is the Breadcrumb, so the command is found by walking up
            // to the nearest ancestor whose BindingContext is a CourseDetailsViewModel.
            folderButton.SetBinding(Button.CommandProperty, new Binding(
                "BreadcrumbClickCommand",
                source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(CourseDetailsViewModel))));
            folderButton.SetBinding(Button.CommandParameterProperty, nameof(Breadcrumb.Id));
            folderButton.CornerRadius = 0;
            folderButton.LineBreakMode = LineBreakMode.TailTruncation;
            folderButton.MaximumWidthRequest = 200;
            // If "BreadCrumbButton" is in neither dictionary, this throws while an item is being
            // created.
            folderButton.SetValue(VisualElement.StyleProperty, LookupStaticResource("BreadCrumbButton"));
            folderButton.SetBinding(Button.TextProperty, nameof(Breadcrumb.Folder_name));
            folderButton.TextColor = Colors.Black;
            folderButton.SetBinding(ToolTipProperties.TextProperty, nameof(Breadcrumb.Folder_name));
            layout.Children.Add(folderButton);

            var separatorButton = new Button
            {
                Padding = new Thickness(5),
                BackgroundColor = Colors.Transparent,
                CornerRadius = 0,
                Text = "/"
            };
            // The separator sets no command, so clicking it does nothing.
            separatorButton.SetValue(Button.TextColorProperty, LookupStaticResource("IndicatorBlue"));
            layout.Children.Add(separatorButton);

            return layout;
        });
    }

    private object LookupStaticResource(string key)
    {
        // Page resources are checked first, so they win over application resources with the same
        // key.
        if (Resources.TryGetValue(key, out var value))
            return value;
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            return value;
        // A missing key is an error here rather than a null result.
        throw new KeyNotFoundException($"StaticResource not found for key {key}");
    }
}
