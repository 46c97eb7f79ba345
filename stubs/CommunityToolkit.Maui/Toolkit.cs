// Stand-in for CommunityToolkit.Maui v1 (not served): the builder extensions, TouchBehavior,
// StateContainer / StateView and FileSaver, with the members the app's XAML and code use.
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace CommunityToolkit.Maui
{
    public static class AppBuilderExtensions
    {
        public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder) => builder;
    }
}

namespace CommunityToolkit.Maui.Markup
{
    public static class AppBuilderExtensions
    {
        public static MauiAppBuilder UseMauiCommunityToolkitMarkup(this MauiAppBuilder builder) => builder;
    }
}

namespace CommunityToolkit.Maui.Behaviors
{
    /// <summary>Colours and animation settings for touch states; a tap runs Command.</summary>
    public class TouchBehavior : Behavior<VisualElement>
    {
        public static readonly BindableProperty CommandProperty = Create(nameof(Command), typeof(ICommand));
        public static readonly BindableProperty CommandParameterProperty = Create(nameof(CommandParameter), typeof(object));
        public static readonly BindableProperty DefaultBackgroundColorProperty = Create(nameof(DefaultBackgroundColor), typeof(Color));
        public static readonly BindableProperty PressedBackgroundColorProperty = Create(nameof(PressedBackgroundColor), typeof(Color));
        public static readonly BindableProperty HoveredBackgroundColorProperty = Create(nameof(HoveredBackgroundColor), typeof(Color));
        public static readonly BindableProperty DefaultAnimationDurationProperty = Create(nameof(DefaultAnimationDuration), typeof(int));
        public static readonly BindableProperty PressedAnimationDurationProperty = Create(nameof(PressedAnimationDuration), typeof(int));
        public static readonly BindableProperty DefaultAnimationEasingProperty = Create(nameof(DefaultAnimationEasing), typeof(Easing));
        public static readonly BindableProperty PressedAnimationEasingProperty = Create(nameof(PressedAnimationEasing), typeof(Easing));

        public ICommand? Command { get => (ICommand?)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object? CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public Color? DefaultBackgroundColor { get => (Color?)GetValue(DefaultBackgroundColorProperty); set => SetValue(DefaultBackgroundColorProperty, value); }
        public Color? PressedBackgroundColor { get => (Color?)GetValue(PressedBackgroundColorProperty); set => SetValue(PressedBackgroundColorProperty, value); }
        public Color? HoveredBackgroundColor { get => (Color?)GetValue(HoveredBackgroundColorProperty); set => SetValue(HoveredBackgroundColorProperty, value); }
        public int DefaultAnimationDuration { get => (int)GetValue(DefaultAnimationDurationProperty); set => SetValue(DefaultAnimationDurationProperty, value); }
        public int PressedAnimationDuration { get => (int)GetValue(PressedAnimationDurationProperty); set => SetValue(PressedAnimationDurationProperty, value); }
        public Easing? DefaultAnimationEasing { get => (Easing?)GetValue(DefaultAnimationEasingProperty); set => SetValue(DefaultAnimationEasingProperty, value); }
        public Easing? PressedAnimationEasing { get => (Easing?)GetValue(PressedAnimationEasingProperty); set => SetValue(PressedAnimationEasingProperty, value); }

        private VisualElement? element;

        /// <summary>Inherit the element's BindingContext so bound commands resolve, as the real behavior does.</summary>
        protected override void OnAttachedTo(VisualElement bindable)
        {
            base.OnAttachedTo(bindable);
            element = bindable;
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnElementBindingContextChanged;
        }

        protected override void OnDetachingFrom(VisualElement bindable)
        {
            bindable.BindingContextChanged -= OnElementBindingContextChanged;
            element = null;
            base.OnDetachingFrom(bindable);
        }

        /// <summary>A completed tap: runs Command with CommandParameter when it can execute.</summary>
        public void Tap()
        {
            if (Command?.CanExecute(CommandParameter) == true)
                Command.Execute(CommandParameter);
        }

        private void OnElementBindingContextChanged(object? sender, EventArgs e) => BindingContext = element?.BindingContext;

        private static BindableProperty Create(string name, Type type) => BindableProperty.Create(name, type, typeof(TouchBehavior));
    }
}

namespace CommunityToolkit.Maui.Layouts
{
    /// <summary>Marks a view in StateContainer.StateViews with the state it shows.</summary>
    public static class StateView
    {
        public static readonly BindableProperty StateKeyProperty =
            BindableProperty.CreateAttached("StateKey", typeof(string), typeof(StateView), null);

        public static string? GetStateKey(BindableObject view) => (string?)view.GetValue(StateKeyProperty);

        public static void SetStateKey(BindableObject view, string? value) => view.SetValue(StateKeyProperty, value);
    }

    /// <summary>
    /// Swaps a layout's children for the state view whose key matches CurrentState; an empty state
    /// brings the layout's own children back.
    /// </summary>
    public static class StateContainer
    {
        public static readonly BindableProperty StateViewsProperty = BindableProperty.CreateAttached(
            "StateViews", typeof(IList<View>), typeof(StateContainer), null,
            defaultValueCreator: _ => new ObservableCollection<View>());
        public static readonly BindableProperty CurrentStateProperty = BindableProperty.CreateAttached(
            "CurrentState", typeof(string), typeof(StateContainer), null, propertyChanged: OnCurrentStateChanged);
        public static readonly BindableProperty CanStateChangeProperty = BindableProperty.CreateAttached(
            "CanStateChange", typeof(bool), typeof(StateContainer), true);
        private static readonly BindableProperty OriginalChildrenProperty = BindableProperty.CreateAttached(
            "OriginalChildren", typeof(List<IView>), typeof(StateContainer), null);

        public static IList<View> GetStateViews(BindableObject b) => (IList<View>)b.GetValue(StateViewsProperty);
        public static void SetStateViews(BindableObject b, IList<View> value) => b.SetValue(StateViewsProperty, value);
        public static string? GetCurrentState(BindableObject b) => (string?)b.GetValue(CurrentStateProperty);
        public static void SetCurrentState(BindableObject b, string? value) => b.SetValue(CurrentStateProperty, value);
        public static bool GetCanStateChange(BindableObject b) => (bool)b.GetValue(CanStateChangeProperty);
        public static void SetCanStateChange(BindableObject b, bool value) => b.SetValue(CanStateChangeProperty, value);

        private static void OnCurrentStateChanged(BindableObject bindable, object? oldValue, object? newValue)
        {
            if (bindable is not Layout layout)
                return;
            var original = (List<IView>?)layout.GetValue(OriginalChildrenProperty);
            if (original == null)
            {
                original = layout.Children.ToList();
                layout.SetValue(OriginalChildrenProperty, original);
            }
            var state = newValue as string;
            var chosen = string.IsNullOrEmpty(state)
                ? original
                : GetStateViews(layout).Where(v => StateView.GetStateKey(v) == state).Cast<IView>().ToList();
            layout.Children.Clear();
            foreach (var child in chosen)
                layout.Children.Add(child);
        }
    }
}

namespace CommunityToolkit.Maui.Storage
{
    public record FileSaverResult(string? FilePath, Exception? Exception)
    {
        public bool IsSuccessful => Exception == null;
    }

    public interface IFileSaver
    {
        Task<FileSaverResult> SaveAsync(string initialPath, string fileName, Stream stream, CancellationToken cancellationToken = default);
    }

    /// <summary>Saves into the given folder under the given name (no dialog here).</summary>
    public sealed class FileSaver : IFileSaver
    {
        public static IFileSaver Default { get; } = new FileSaver();

        public async Task<FileSaverResult> SaveAsync(string initialPath, string fileName, Stream stream, CancellationToken cancellationToken = default)
        {
            try
            {
                Directory.CreateDirectory(initialPath);
                var path = Path.Combine(initialPath, fileName);
                await using var file = File.Create(path);
                await stream.CopyToAsync(file, cancellationToken);
                return new FileSaverResult(path, null);
            }
            catch (Exception e)
            {
                return new FileSaverResult(null, e);
            }
        }
    }
}
