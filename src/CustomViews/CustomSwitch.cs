/*
 * Implements a two-state switch drawn as a rounded track with a round thumb, and adds a
 * per-channel color tween helper. IsToggled is the single source of state: changing it, whether
 * from a tap or a binding, goes through OnIsToggledChanged, which animates the visuals and raises
 * Toggled. Color property changes repaint at once through OnPropertyChanged. UpdateVisualState
 * derives every visual from the current property values, so it can be rerun in any order. ColorTo
 * returns a task that completes when the animation finishes, which lets UpdateVisualState await
 * both color tweens together.
 */
using CommunityToolkit.Maui.Markup;
using System.Windows.Input;

namespace LantaVia.CustomViews;

public class CustomSwitch : ContentView
{
    /// <summary>
    /// Outer rounded border; it holds the tap gesture, so taps anywhere on the track toggle.
    /// </summary>
    private Border _track;
    /// <summary>
    /// Moved between the left and right ends of the track by alignment and margin rather than by
    /// translation.
    /// </summary>
    private Border _thumb;

    /// <summary>
    /// Two-way so a tap that flips the value writes back to a bound view-model property.
    /// </summary>
    public static readonly BindableProperty IsToggledProperty = BindableProperty.Create(
        nameof(IsToggled),
        typeof(bool),
        typeof(CustomSwitch),
        false,
        BindingMode.TwoWay,
        propertyChanged: OnIsToggledChanged);

    public static readonly BindableProperty OnTrackColorProperty = BindableProperty.Create(
        nameof(OnTrackColor),
        typeof(Color),
        typeof(CustomSwitch),
        Colors.Black);

    public static readonly BindableProperty OffTrackColorProperty = BindableProperty.Create(
        nameof(OffTrackColor),
        typeof(Color),
        typeof(CustomSwitch),
        Colors.LightGray);

    public static readonly BindableProperty OnThumbColorProperty = BindableProperty.Create(
        nameof(OnThumbColor),
        typeof(Color),
        typeof(CustomSwitch),
        Colors.White);

    public static readonly BindableProperty OffThumbColorProperty = BindableProperty.Create(
        nameof(OffThumbColor),
        typeof(Color),
        typeof(CustomSwitch),
        Colors.Black);

    public static readonly BindableProperty TrackBorderColorProperty = BindableProperty.Create(
        nameof(TrackBorderColor),
        typeof(Color),
        typeof(CustomSwitch),
        Colors.Gray);

    /// <summary>
    /// When set and executable, a tap runs this command instead of flipping IsToggled.
    /// </summary>
    public static readonly BindableProperty CommandProperty = BindableProperty.Create(
        nameof(Command), 
        typeof(ICommand), 
        typeof(CustomSwitch), 
        null);

    public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(
        nameof(CommandParameter), 
        typeof(object), 
        typeof(CustomSwitch), 
        null);

    public event EventHandler<ToggledEventArgs> Toggled;

    /// <summary>
    /// True while an animated UpdateVisualState is awaiting its color tweens; OnTapped drops taps
    /// during that time.
    /// </summary>
    private bool _isAnimating = false;

    public CustomSwitch()
    {
        CreateSwitch();
    }

    public bool IsToggled
    {
        get => (bool)GetValue(IsToggledProperty);
        set => SetValue(IsToggledProperty, value);
    }

    public Color OnTrackColor
    {
        get => (Color)GetValue(OnTrackColorProperty);
        set => SetValue(OnTrackColorProperty, value);
    }

    public Color OffTrackColor
    {
        get => (Color)GetValue(OffTrackColorProperty);
        set => SetValue(OffTrackColorProperty, value);
    }

    public Color OnThumbColor
    {
        get => (Color)GetValue(OnThumbColorProperty);
        set => SetValue(OnThumbColorProperty, value);
    }

    public Color OffThumbColor
    {
        get => (Color)GetValue(OffThumbColorProperty);
        set => SetValue(OffThumbColorProperty, value);
    }

    public Color TrackBorderColor
    {
        get => (Color)GetValue(TrackBorderColorProperty);
        set => SetValue(TrackBorderColorProperty, value);
    }

    public ICommand Command
    {
        get => (ICommand)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    public object CommandParameter
    {
        get => GetValue(CommandParameterProperty);
        set => SetValue(CommandParameterProperty, value);
    }

    private void CreateSwitch()
    {
        // A 60x32 track with corner radius 16 gives fully rounded ends; the initial colors are the
        // property defaults at construction time.
        _track = new Border
        {
            WidthRequest = 60,
            HeightRequest = 32,
            StrokeThickness = 1.5,
            Stroke = TrackBorderColor,
            StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle { CornerRadius = 16 },
            BackgroundColor = OffTrackColor
        };

        // A 20x20 thumb with radius 10 is a circle; the 3-unit margin centres it in the 32-high
        // track, since (32 - 20 - 2 * 3) / 2 leaves 3 on each side inside the stroke.
        _thumb = new Border
        {
            WidthRequest = 20,
            HeightRequest = 20,
            BackgroundColor = OffThumbColor,
            StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle { CornerRadius = 10 },
            Margin = new Microsoft.Maui.Thickness(3),
            HorizontalOptions = LayoutOptions.Start,
            VerticalOptions = LayoutOptions.Center
        };

        var container = new Grid();
        container.Children.Add(_thumb);
        _track.Content = container;

        var tapGesture = new TapGestureRecognizer();
        tapGesture.Tapped += OnTapped;
        _track.GestureRecognizers.Add(tapGesture);

        Content = _track;

        // Initialize visuals without animation.
        UpdateVisualState(false);
    }

    /// <summary>
    /// Computes the flipped value but commits it only when no executable command takes over.
    /// </summary>
    private async void OnTapped(object sender, EventArgs e)
    {
        if (_isAnimating)
            return;

        var newValue = !IsToggled;

        if (Command?.CanExecute(CommandParameter) == true)
        {
            Command.Execute(CommandParameter);
            // With a command, the switch's own value stays unchanged; it moves only when something
            // sets IsToggled, for example through the two-way binding.
            return; //do not change value
        }

        IsToggled = newValue;
    }

    /// <summary>
    /// Static callback from the bindable property; it runs for every real change of IsToggled, from
    /// taps and from bindings alike.
    /// </summary>
    private static void OnIsToggledChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is CustomSwitch sw)
        {
            sw.UpdateVisualState(true);
            sw.Toggled?.Invoke(sw, new ToggledEventArgs((bool)newValue));
        }
    }

    /// <summary>
    /// The color properties have no change callbacks of their own, so their changes are caught here
    /// by name and applied without animation.
    /// </summary>
    protected override void OnPropertyChanged(string propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
        if (propertyName == nameof(OnTrackColor) ||
            propertyName == nameof(OffTrackColor) ||
            propertyName == nameof(OnThumbColor) ||
            propertyName == nameof(OffThumbColor) ||
            propertyName == nameof(TrackBorderColor))
        {
            UpdateVisualState(false);
        }
    }

    /// <summary>
    /// Async void, so callers do not wait; the _isAnimating flag is what signals that an animation
    /// is still in progress.
    /// </summary>
    private async void UpdateVisualState(bool animate)
    {
        // Returns while the parts are not built yet, for example when a property changes before
        // CreateSwitch has run.
        if (_track == null || _thumb == null)
            return;

        _isAnimating = animate;

        var trackColor = IsToggled ? OnTrackColor : OffTrackColor;
        var thumbColor = IsToggled ? OnThumbColor : OffThumbColor;
        var thumbAlignment = IsToggled ? LayoutOptions.End : LayoutOptions.Start;
        // The 3-unit gap sits on whichever side faces the track edge: left when off, right when
        // on.
        var thumbMargin = IsToggled ? new Microsoft.Maui.Thickness(0, 3, 3, 3) : new Microsoft.Maui.Thickness(3, 3, 0, 3);

        if (animate)
        {
            // Animate track and thumb colors concurrently.
            var animationTasks = new List<Task>
            {
                _track.ColorTo(_track.BackgroundColor, trackColor, c => _track.BackgroundColor = c, 200),
                _thumb.ColorTo(_thumb.BackgroundColor, thumbColor, c => _thumb.BackgroundColor = c, 200)
            };

            // Immediately apply alignment/margin change.
            _thumb.HorizontalOptions = thumbAlignment;
            _thumb.Margin = thumbMargin;

            // Wait for both animations to complete.
            await Task.WhenAll(animationTasks);
        }
        else
        {
            _track.BackgroundColor = trackColor;
            _thumb.BackgroundColor = thumbColor;
            _thumb.HorizontalOptions = thumbAlignment;
            _thumb.Margin = thumbMargin;
        }

        // Update track border color.
        _track.Stroke = TrackBorderColor;

        // Cleared only after both tweens have completed on the animated path, so taps are accepted
        // again once the colors have settled.
        _isAnimating = false;
    }
}

public static class AnimationExtensions
{
    /// <summary>
    /// Drives a named animation on self and reports the value the animation passes to its finished
    /// callback.
    /// </summary>
    public static Task<bool> ColorTo(this VisualElement self, Color fromColor, Color toColor, Action<Color> callback, uint length = 250, Easing easing = null)
    {
        easing ??= Easing.Linear;
        var taskCompletionSource = new TaskCompletionSource<bool>();
        self.Animate("ColorTo", new Animation(f =>
        {
            // Linear blend per channel by the eased progress f; for example, red from 0.2 to 1.0
            // at f = 0.5 gives 0.2 + 0.8 * 0.5 = 0.6.
            double r = fromColor.Red + (toColor.Red - fromColor.Red) * f;
            double g = fromColor.Green + (toColor.Green - fromColor.Green) * f;
            double b = fromColor.Blue + (toColor.Blue - fromColor.Blue) * f;
            double a = fromColor.Alpha + (toColor.Alpha - fromColor.Alpha) * f;
            callback(new Color((float)r, (float)g, (float)b, (float)a));
        }), 16, length, easing, (f, a) => taskCompletionSource.SetResult(a));
        return taskCompletionSource.Task;
    }
}
