// Stand-in for MPowerKit.TabView (not served): TabViewStyle, TabView and TabViewItem as the
// app's XAML uses them. Each item's Header is shown through HeaderTemplate (SelectedHeaderTemplate
// for the selected one); the selected item's Content is shown below.
using System.Collections.ObjectModel;

namespace MPowerKit.TabView;

public enum HeaderBarAlignment
{
    Top,
    Bottom,
    Left,
    Right,
}

/// <summary>The package's default styles; the app merges it into its resources.</summary>
public class TabViewStyle : ResourceDictionary
{
}

public class TabViewItem : ContentView
{
    public static readonly BindableProperty HeaderProperty = BindableProperty.Create(nameof(Header), typeof(object), typeof(TabViewItem));

    public object? Header { get => GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
}

[ContentProperty(nameof(Items))]
public class TabView : Grid
{
    public static readonly BindableProperty HeaderTemplateProperty =
        BindableProperty.Create(nameof(HeaderTemplate), typeof(DataTemplate), typeof(TabView), propertyChanged: (b, _, _) => ((TabView)b).Render());
    public static readonly BindableProperty SelectedHeaderTemplateProperty =
        BindableProperty.Create(nameof(SelectedHeaderTemplate), typeof(DataTemplate), typeof(TabView), propertyChanged: (b, _, _) => ((TabView)b).Render());
    public static readonly BindableProperty SelectedIndexProperty =
        BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(TabView), 0, BindingMode.TwoWay, propertyChanged: (b, _, _) => ((TabView)b).Render());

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

    public ObservableCollection<TabViewItem> Items { get; } = new();

    public DataTemplate? HeaderTemplate { get => (DataTemplate?)GetValue(HeaderTemplateProperty); set => SetValue(HeaderTemplateProperty, value); }

    public DataTemplate? SelectedHeaderTemplate { get => (DataTemplate?)GetValue(SelectedHeaderTemplateProperty); set => SetValue(SelectedHeaderTemplateProperty, value); }

    public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }

    /// <summary>
    /// Stored but never read: headers always sit in a row above the content, whereas the real
    /// TabView places its header bar by this value.
    /// </summary>
    public HeaderBarAlignment HeaderBarAlignment { get; set; }

    /// <summary>
    /// Also never read, so selecting a tab changes no header background here.
    /// </summary>
    public Color? SelectedHeaderBackgroundColor { get; set; }

    private void Render()
    {
        headers.Children.Clear();
        for (var i = 0; i < Items.Count; i++)
        {
            var index = i;
            var template = i == SelectedIndex ? SelectedHeaderTemplate ?? HeaderTemplate : HeaderTemplate;
            var header = template?.CreateContent() as View ?? new Label { Text = Items[i].Header?.ToString() };
            header.BindingContext = Items[i].Header;
            var tap = new TapGestureRecognizer();
            tap.Tapped += (_, _) => SelectedIndex = index;
            header.GestureRecognizers.Add(tap);
            headers.Children.Add(header);
        }
        content.Content = SelectedIndex >= 0 && SelectedIndex < Items.Count ? Items[SelectedIndex] : null;
    }
}
