/*
 * Overlay that displays download progress. Setting the bindable Progress property fires
 * OnProgressChanged, which copies the value to the progress bar and writes it as a whole-number
 * percentage label.
 */
namespace LantaVia.Views.Overlays;

public partial class OverlayView : ContentView
{
    public static readonly BindableProperty ProgressProperty = BindableProperty.Create(
        nameof(Progress),
        typeof(double),
        typeof(OverlayView),
        0d,
        BindingMode.OneWay,
        propertyChanged: OnProgressChanged);

    public OverlayView()
    {
        InitializeComponent();
    }

    public double Progress
    {
        get => (double)GetValue(ProgressProperty);
        set => SetValue(ProgressProperty, value);
    }

    private static void OnProgressChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var overlay = (OverlayView)bindable;
        overlay.UpdateProgressUI();
    }

    private void UpdateProgressUI()
    {
        DownloadProgressBar.Progress = Progress;
        // P0 renders the fraction as a rounded percentage, e.g. 0.456 shows as about 46%, with
        // culture-dependent spacing.
        ProgressLabel.Text = $"{Progress:P0}";
    }
}
