// Stand-in for Syncfusion.Maui.Toolkit (not served): ConfigureSyncfusionToolkit, the theme
// dictionary App.xaml merges, and SfTabView for the course page: a header per item of ItemsSource
// (HeaderItemTemplate) over the selected item's content (ContentItemTemplate, which may be a
// DataTemplateSelector). Each header and the content sit in a holder whose binding context is
// their tab item, so a view takes its item unless it binds its own context.
using System.Collections;
using System.Collections.Specialized;

namespace Syncfusion.Maui.Toolkit.Hosting
{
    public static class AppHostBuilderExtensions
    {
        /// <summary>
        /// Returns the builder unchanged and registers none of the handlers or services the real
        /// Syncfusion toolkit registers.
        /// </summary>
        public static MauiAppBuilder ConfigureSyncfusionToolkit(this MauiAppBuilder builder) => builder;
    }
}

namespace Syncfusion.Maui.Toolkit.Themes
{
    /// <summary>
    /// Empty here, so merging it adds no theme keys, unlike the real dictionary, which supplies the
    /// toolkit's theme resources.
    /// </summary>
    public class SyncfusionThemeResourceDictionary : ResourceDictionary
    {
    }
}

namespace Syncfusion.Maui.Toolkit.TabView
{
    public class SfTabView : Grid
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IList), typeof(SfTabView), propertyChanged: OnItemsSourceChanged);
        public static readonly BindableProperty HeaderItemTemplateProperty =
            BindableProperty.Create(nameof(HeaderItemTemplate), typeof(DataTemplate), typeof(SfTabView), propertyChanged: (b, _, _) => ((SfTabView)b).Render());
        public static readonly BindableProperty ContentItemTemplateProperty =
            BindableProperty.Create(nameof(ContentItemTemplate), typeof(DataTemplate), typeof(SfTabView), propertyChanged: (b, _, _) => ((SfTabView)b).Render());
        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create(nameof(SelectedIndex), typeof(double), typeof(SfTabView), 0d, BindingMode.TwoWay, propertyChanged: (b, _, _) => ((SfTabView)b).ShowSelected());

        private readonly HorizontalStackLayout headers = new();
        private readonly ContentView content = new();

        public SfTabView()
        {
            RowDefinitions.Add(new RowDefinition(GridLength.Auto));
            RowDefinitions.Add(new RowDefinition(GridLength.Star));
            this.Add(headers, 0, 0);
            this.Add(content, 0, 1);
        }

        public IList? ItemsSource { get => (IList?)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }

        public DataTemplate? HeaderItemTemplate { get => (DataTemplate?)GetValue(HeaderItemTemplateProperty); set => SetValue(HeaderItemTemplateProperty, value); }

        public DataTemplate? ContentItemTemplate { get => (DataTemplate?)GetValue(ContentItemTemplateProperty); set => SetValue(ContentItemTemplateProperty, value); }

        public double SelectedIndex { get => (double)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }

        private static void OnItemsSourceChanged(BindableObject bindable, object? oldValue, object? newValue)
        {
            var view = (SfTabView)bindable;
            if (oldValue is INotifyCollectionChanged oldList)
                oldList.CollectionChanged -= view.OnItemsChanged;
            if (newValue is INotifyCollectionChanged newList)
                newList.CollectionChanged += view.OnItemsChanged;
            view.Render();
        }

        private void OnItemsChanged(object? sender, NotifyCollectionChangedEventArgs e) => Render();

        private void Render()
        {
            headers.Children.Clear();
            var items = ItemsSource;
            if (items != null)
                for (var i = 0; i < items.Count; i++)
                {
                    var index = i;
                    var header = new ContentView { BindingContext = items[i], Content = Create(HeaderItemTemplate, items[i]) ?? new Label { Text = items[i]?.ToString() } };
                    var tap = new TapGestureRecognizer();
                    tap.Tapped += (_, _) => SelectedIndex = index;
                    header.GestureRecognizers.Add(tap);
                    headers.Children.Add(header);
                }
            ShowSelected();
        }

        private void ShowSelected()
        {
            var items = ItemsSource;
            var index = (int)SelectedIndex;
            var item = items != null && index >= 0 && index < items.Count ? items[index] : null;
            content.BindingContext = item;
            content.Content = item != null ? Create(ContentItemTemplate, item) : null;
        }

        private View? Create(DataTemplate? template, object? item)
        {
            if (template is DataTemplateSelector selector)
                template = selector.SelectTemplate(item, this);
            return template?.CreateContent() as View;
        }
    }
}
