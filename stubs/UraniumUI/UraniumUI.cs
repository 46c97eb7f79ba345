// Stand-in for UraniumUI and UraniumUI.Material (not served): the builder extensions and the
// Material TabView / TabItem / ButtonView / StyleResource the app's XAML uses.
using System.Collections.ObjectModel;
using System.Windows.Input;

[assembly: XmlnsDefinition("http://schemas.enisn-projects.io/dotnet/maui/uraniumui/material", "UraniumUI.Material.Controls")]
[assembly: XmlnsDefinition("http://schemas.enisn-projects.io/dotnet/maui/uraniumui/material", "UraniumUI.Material.Resources")]

namespace UraniumUI
{
    public static class MauiAppBuilderExtensions
    {
        /// <summary>
        /// Returns the builder unchanged, whereas UraniumUI's version registers its handlers and
        /// services.
        /// </summary>
        public static MauiAppBuilder UseUraniumUI(this MauiAppBuilder builder) => builder;
    }
}

namespace UraniumUI.Material
{
    public static class MauiAppBuilderExtensions
    {
        /// <summary>
        /// Likewise returns the builder unchanged and registers nothing for the Material controls.
        /// </summary>
        public static MauiAppBuilder UseUraniumUIMaterial(this MauiAppBuilder builder) => builder;
    }
}

namespace UraniumUI.Material.Resources
{
    /// <summary>Material styles over the app's own: merges BasedOn, then ColorsOverride.</summary>
    public class StyleResource : ResourceDictionary
    {
        /// <summary>
        /// Unlike UraniumUI's StyleResource, this one holds no Material styles of its own. Lookups
        /// reach only BasedOn and ColorsOverride, each added to MergedDictionaries when set.
        /// Setting one again merges the new dictionary alongside the old one.
        /// </summary>
        private ResourceDictionary? basedOn;
        private ResourceDictionary? colorsOverride;

        public ResourceDictionary? BasedOn
        {
            get => basedOn;
            set { basedOn = value; if (value != null) MergedDictionaries.Add(value); }
        }

        public ResourceDictionary? ColorsOverride
        {
            get => colorsOverride;
            set { colorsOverride = value; if (value != null) MergedDictionaries.Add(value); }
        }
    }
}

namespace UraniumUI.Material.Controls
{
    /// <summary>A bordered view that runs TappedCommand (and raises Tapped) when tapped.</summary>
    public class ButtonView : Border
    {
        public static readonly BindableProperty TappedCommandProperty =
            BindableProperty.Create(nameof(TappedCommand), typeof(ICommand), typeof(ButtonView));
        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(ButtonView));

        public ButtonView()
        {
            var tap = new TapGestureRecognizer();
            tap.Tapped += (_, _) => OnTapped();
            GestureRecognizers.Add(tap);
        }

        public ICommand? TappedCommand { get => (ICommand?)GetValue(TappedCommandProperty); set => SetValue(TappedCommandProperty, value); }

        public object? CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }

        public event EventHandler? Tapped;

        public void OnTapped()
        {
            Tapped?.Invoke(this, EventArgs.Empty);
            if (TappedCommand?.CanExecute(CommandParameter) == true)
                TappedCommand.Execute(CommandParameter);
        }
    }

    /// <summary>One tab: its header binds Title, IsSelected and Command (which selects it).</summary>
    public class TabItem : BindableObject
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(TabItem));
        public static readonly BindableProperty IsSelectedProperty = BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(TabItem));

        public TabItem()
        {
            Command = new Command(() => TabView?.Select(this));
        }

        public string? Title { get => (string?)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }

        public bool IsSelected { get => (bool)GetValue(IsSelectedProperty); internal set => SetValue(IsSelectedProperty, value); }

        public DataTemplate? ContentTemplate { get; set; }

        public ICommand Command { get; }

        internal TabView? TabView { get; set; }
    }

    /// <summary>A header strip made from TabHeaderItemTemplate over the selected tab's content.</summary>
    [ContentProperty(nameof(Items))]
    public class TabView : Grid
    {
        public static readonly BindableProperty TabHeaderItemTemplateProperty =
            BindableProperty.Create(nameof(TabHeaderItemTemplate), typeof(DataTemplate), typeof(TabView), propertyChanged: (b, _, _) => ((TabView)b).Render());
        /// <summary>
        /// Stored but never read: headers sit in a horizontal stack whatever width is set.
        /// </summary>
        public static readonly BindableProperty TabHeaderItemColumnWidthProperty =
            BindableProperty.Create(nameof(TabHeaderItemColumnWidth), typeof(GridLength), typeof(TabView), GridLength.Auto);

        private readonly HorizontalStackLayout headers = new();
        private readonly ContentView content = new();

        public TabView()
        {
            RowDefinitions.Add(new RowDefinition(GridLength.Auto));
            RowDefinitions.Add(new RowDefinition(GridLength.Star));
            this.Add(headers, 0, 0);
            this.Add(content, 0, 1);
            Items.CollectionChanged += (_, _) => Render();
        }

        public ObservableCollection<TabItem> Items { get; } = new();

        public DataTemplate? TabHeaderItemTemplate { get => (DataTemplate?)GetValue(TabHeaderItemTemplateProperty); set => SetValue(TabHeaderItemTemplateProperty, value); }

        public GridLength TabHeaderItemColumnWidth { get => (GridLength)GetValue(TabHeaderItemColumnWidthProperty); set => SetValue(TabHeaderItemColumnWidthProperty, value); }

        public TabItem? SelectedTab { get; private set; }

        public void Select(TabItem item)
        {
            foreach (var tab in Items)
                tab.IsSelected = tab == item;
            SelectedTab = item;
            content.Content = item.ContentTemplate?.CreateContent() as View;
        }

        private void Render()
        {
            headers.Children.Clear();
            foreach (var item in Items)
            {
                item.TabView = this;
                var header = TabHeaderItemTemplate?.CreateContent() as View ?? new Label { Text = item.Title };
                header.BindingContext = item;
                headers.Children.Add(header);
            }
            if (Items.Count > 0 && (SelectedTab == null || !Items.Contains(SelectedTab)))
                Select(Items[0]);
        }
    }
}
