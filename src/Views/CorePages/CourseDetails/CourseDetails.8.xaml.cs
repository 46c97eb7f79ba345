/*
 * Builds, in code, the content of one course-details tab: a grid that appears only when its
 * binding context is an enabled tab of content type COURSE_CONTENT. The grid holds a scrollable
 * breadcrumb trail, a search entry and the course list. Enabled, Tab_content_type and
 * ShowBreadcrumbs bind to the context the grid inherits. Breadcrumbs, UserSearch and
 * CourseDetailsList bind to the nearest ancestor whose binding context is a
 * CourseDetailsViewModel. The breadcrumb item template comes from CreateBreadcrumbTemplate, and
 * the list template is the CourseSelector resource.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using Syncfusion.Maui.Toolkit.TabView;
using LantaVia.ApiService.NetworkModels;
using LantaVia.ViewModels;

namespace LantaVia.Views.CorePages.CourseDetails;

public partial class CourseDetails : ContentPage
{
    // Content of a tab item: shown only for enabled tabs that hold the course content.
    private object CreateCourseContentItem()
    {
        // Creates a binding that reads its path from the first ancestor whose BindingContext is a
        // CourseDetailsViewModel, not from the grid's own inherited context.
        static Binding ToViewModel(string path) =>
            new Binding(path, source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(CourseDetailsViewModel)));

        var contentGrid = new Grid
        {
            Padding = new Thickness(0, 10),
            ColumnDefinitions = { new ColumnDefinition(GridLength.Star) },
            IsVisible = false,
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star)
            },
            RowSpacing = 10,
            VerticalOptions = LayoutOptions.Start
        };

        // The grid is shown only while both conditions match; otherwise IsVisible keeps the false
        // set in the initializer.
        contentGrid.Triggers.Add(new MultiTrigger(typeof(Grid))
        {
            Conditions =
            {
                new BindingCondition { Binding = new Binding("Enabled"), Value = "True" },
                new BindingCondition { Binding = new Binding("Tab_content_type"), Value = "COURSE_CONTENT" }
            },
            Setters = { new Setter { Property = VisualElement.IsVisibleProperty, Value = true } }
        });

        // Breadcrumbs
        var breadcrumbFlex = new FlexLayout { Direction = FlexDirection.Row };
        // Row 0 of four. Row 1 gets no child, so its Auto height collapses and only the row
        // spacing remains.
        Grid.SetRow(breadcrumbFlex, 0);
        Grid.SetColumn(breadcrumbFlex, 0);

        var breadcrumbBar = new HorizontalStackLayout();
        breadcrumbBar.SetBinding(VisualElement.IsVisibleProperty, "ShowBreadcrumbs");
        // When ShowBreadcrumbs is false, the bar is hidden and its maximum height is also forced
        // to 0.
        breadcrumbBar.Triggers.Add(new DataTrigger(typeof(HorizontalStackLayout))
        {
            Binding = new Binding("ShowBreadcrumbs"),
            Value = "False",
            Setters = { new Setter { Property = VisualElement.MaximumHeightRequestProperty, Value = 0d } }
        });
        // When ShowBreadcrumbs is true, the bar gets a 50-unit height, and the horizontal scroll
        // view lets a long trail run past the screen width.
        breadcrumbBar.Triggers.Add(new DataTrigger(typeof(HorizontalStackLayout))
        {
            Binding = new Binding("ShowBreadcrumbs"),
            Value = "True",
            Setters = { new Setter { Property = VisualElement.HeightRequestProperty, Value = 50d } }
        });

        var breadcrumbScroll = new ScrollView { Orientation = ScrollOrientation.Horizontal };
        breadcrumbScroll.SetBinding(VisualElement.IsVisibleProperty, "ShowBreadcrumbs");

        var breadcrumbItems = new HorizontalStackLayout();
        breadcrumbItems.SetBinding(BindableLayout.ItemsSourceProperty, ToViewModel("Breadcrumbs"));
        BindableLayout.SetItemTemplate(breadcrumbItems, CreateBreadcrumbTemplate());

        breadcrumbScroll.Content = breadcrumbItems;
        breadcrumbBar.Children.Add(breadcrumbScroll);
        breadcrumbFlex.Children.Add(breadcrumbBar);
        contentGrid.Children.Add(breadcrumbFlex);

        // Search box
        var searchBorder = new Border
        {
            Background = Brush.White,
            Stroke = new SolidColorBrush(Color.FromArgb("#DDDDDD")),
            StrokeThickness = 1
        };
        // The column is left at its default, 0, the grid's single Star column.
        Grid.SetRow(searchBorder, 2);

        // The entry takes all width left after a fixed 40-unit column for the search icon.
        var searchGrid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(new GridLength(40))
            }
        };

        var searchEntry = new Entry
        {
            Placeholder = "Search Course Details",
            PlaceholderColor = Color.FromArgb("#BBBBBB")
        };
        Grid.SetColumn(searchEntry, 0);
        // Entry.Text binds two-way by default, so typing writes straight into the view model's
        // UserSearch.
        searchEntry.SetBinding(Entry.TextProperty, ToViewModel("UserSearch"));
        searchGrid.Children.Add(searchEntry);

        var searchIconHolder = new VerticalStackLayout
        {
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center
        };
        Grid.SetColumn(searchIconHolder, 1);
        searchIconHolder.Children.Add(new Image
        {
            HeightRequest = 18,
            Source = ImageSource.FromFile("search_gray_outline.png"),
            WidthRequest = 18
        });
        searchGrid.Children.Add(searchIconHolder);

        searchBorder.Content = searchGrid;
        contentGrid.Children.Add(searchBorder);

        // Course details list
        var listCollectionView = new CollectionView { StyleId = "ListCollectionView" };
        // Each call gives its own grid a fresh name scope. Repeated tab items can then each
        // register "ListCollectionView" without clashing.
        var nameScope = new NameScope();
        NameScope.SetNameScope(contentGrid, nameScope);
        ((INameScope)nameScope).RegisterName("ListCollectionView", listCollectionView);

        Grid.SetRow(listCollectionView, 3);
        // Page resources are searched before application resources. If neither has the key,
        // ItemTemplate is left unset. A found value that is not a DataTemplate sets it to null.
        if (Resources.TryGetValue("CourseSelector", out var courseSelector)
            || Application.Current?.Resources.TryGetValue("CourseSelector", out courseSelector) == true)
        {
            listCollectionView.ItemTemplate = courseSelector as DataTemplate;
        }
        listCollectionView.SetBinding(ItemsView.ItemsSourceProperty, ToViewModel("CourseDetailsList"));
        contentGrid.Children.Add(listCollectionView);

        // Returned as object, ready to serve as the content of a tab item.
        return contentGrid;
    }
}
