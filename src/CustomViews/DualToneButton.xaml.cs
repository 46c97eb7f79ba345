/*
 * Builds a two-tone button out of named XAML children and exposes its appearance as bindable
 * properties. When a color, text or layout property changes, a static callback casts the bindable
 * back to this control. It then calls one instance update method, which copies the current
 * property values onto the children. FontSize and IconSize have no change callback of their own. A
 * click on the inner element is raised again as this control's own Clicked event.
 */
namespace LantaVia.CustomViews;

public partial class DualToneButton : ContentView
{
    public static readonly BindableProperty LightColorProperty =
        BindableProperty.Create(nameof(LightColor), typeof(Color), typeof(DualToneButton), Colors.LightGray, BindingMode.TwoWay, propertyChanged: OnColorChanged);

    public static readonly BindableProperty DarkColorProperty =
        BindableProperty.Create(nameof(DarkColor), typeof(Color), typeof(DualToneButton), Colors.Gray, BindingMode.TwoWay, propertyChanged: OnColorChanged);

    public static readonly BindableProperty ButtonTextProperty =
        BindableProperty.Create(nameof(ButtonText), typeof(string), typeof(DualToneButton), string.Empty, BindingMode.TwoWay, propertyChanged: OnTextChanged);

    /// <summary>
    /// Height and padding share OnLayoutChanged, so changing either one reapplies the height, font
    /// size and padding together.
    /// </summary>
    public static readonly BindableProperty ButtonHeightRequestProperty =
        BindableProperty.Create(nameof(ButtonHeightRequest), typeof(double), typeof(DualToneButton), 45.0, BindingMode.TwoWay, propertyChanged: OnLayoutChanged);

    public static readonly BindableProperty ButtonPaddingProperty =
        BindableProperty.Create(nameof(ButtonPadding), typeof(Thickness), typeof(DualToneButton), new Thickness(15), BindingMode.TwoWay, propertyChanged: OnLayoutChanged);

    /// <summary>
    /// There is no callback here, so this class's code copies FontSize to buttonLabel.FontSize only
    /// when UpdateLayout runs.
    /// </summary>
    public static readonly BindableProperty FontSizeProperty =
        BindableProperty.Create(nameof(FontSize), typeof(double), typeof(DualToneButton), 16.0, BindingMode.TwoWay);

    public static readonly BindableProperty IconSizeProperty =
        BindableProperty.Create(nameof(IconSize), typeof(double), typeof(DualToneButton), 16.0, BindingMode.TwoWay);

    public Color LightColor
    {
        get => (Color)GetValue(LightColorProperty);
        set => SetValue(LightColorProperty, value);
    }

    public Color DarkColor
    {
        get => (Color)GetValue(DarkColorProperty);
        set => SetValue(DarkColorProperty, value);
    }

    public string ButtonText
    {
        get => (string)GetValue(ButtonTextProperty);
        set => SetValue(ButtonTextProperty, value);
    }

    public double ButtonHeightRequest
    {
        get => (double)GetValue(ButtonHeightRequestProperty);
        set => SetValue(ButtonHeightRequestProperty, value);
    }

    public Thickness ButtonPadding
    {
        get => (Thickness)GetValue(ButtonPaddingProperty);
        set => SetValue(ButtonPaddingProperty, value);
    }

    public double FontSize
    {
        get => (double)GetValue(FontSizeProperty);
        set => SetValue(FontSizeProperty, value);
    }

    public double IconSize
    {
        get => (double)GetValue(IconSizeProperty);
        set => SetValue(IconSizeProperty, value);
    }

    public event EventHandler? Clicked;

    public DualToneButton()
    {
        InitializeComponent();
        // Runs after InitializeComponent has created the named children it writes to, and again
        // when ButtonHeightRequest or ButtonPadding change; FontSize still updates the label
        // through its XAML binding.
        UpdateLayout();
    }

    /// <summary>
    /// Drops the inner sender and raises Clicked with this control as the sender. When there are no
    /// subscribers, the null-conditional call does nothing.
    /// </summary>
    private async void OnDualToneButtonClicked(object sender, EventArgs e)
    {
        Clicked?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// The cast holds because this callback is registered only on properties declared by
    /// DualToneButton.
    /// </summary>
    static void OnLayoutChanged(BindableObject bindable, object oldValue, object newValue)
    {
        ((DualToneButton)bindable).UpdateLayout();
    }

    static void OnTextChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var dualToneButton = (DualToneButton)bindable;
        dualToneButton.UpdateText();
    }

    static void OnColorChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var dualToneButton = (DualToneButton)bindable;
        dualToneButton.UpdateColors();
    }

    /// <summary>
    /// DarkColor is written to both iconContainer and frameContainer, so those two always share one
    /// color. Because the method is public, callers can also reapply the colors directly.
    /// </summary>
    public void UpdateColors()
    {
        buttonContainer.BackgroundColor = LightColor;
        iconContainer.BackgroundColor = DarkColor;
        frameContainer.BackgroundColor = DarkColor;
    }

    public void UpdateText()
    {
        buttonLabel.Text = ButtonText;
    }

    /// <summary>
    /// Only ButtonPadding.Left is read, and it is applied to both sides with zero vertical padding.
    /// The default Thickness(15) gives (15,0,15,0), and Thickness(10,5,20,5) gives (10,0,10,0).
    /// </summary>
    private void UpdateLayout()
    {
        buttonContainer.HeightRequest = ButtonHeightRequest;
        buttonLabel.FontSize = FontSize;
        buttonLabel.Padding = new Thickness(ButtonPadding.Left, 0, ButtonPadding.Left, 0);
    }
}
