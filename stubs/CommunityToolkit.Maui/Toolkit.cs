// Stand-in for CommunityToolkit.Maui v1 (not served): the builder extensions, TouchBehavior,
// StateContainer / StateView and FileSaver, with the members the app's XAML and code use.
using System.Collections.ObjectModel;

namespace CommunityToolkit.Maui
{
    public static class AppBuilderExtensions
    {
        /// <summary>
        /// This stub hands the builder back unchanged; the toolkit's method registers the handlers
        /// and services its controls need.
        /// </summary>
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
    /// <summary>Colours and animation settings of an element's touch states (no touch input here).</summary>
    public class TouchBehavior : Behavior<VisualElement>
    {
        public static readonly BindableProperty DefaultBackgroundColorProperty = Create(nameof(DefaultBackgroundColor), typeof(Color));
        public static readonly BindableProperty PressedBackgroundColorProperty = Create(nameof(PressedBackgroundColor), typeof(Color));
        public static readonly BindableProperty HoveredBackgroundColorProperty = Create(nameof(HoveredBackgroundColor), typeof(Color));
        public static readonly BindableProperty DefaultAnimationDurationProperty = Create(nameof(DefaultAnimationDuration), typeof(int));
        public static readonly BindableProperty PressedAnimationDurationProperty = Create(nameof(PressedAnimationDuration), typeof(int));
        public static readonly BindableProperty DefaultAnimationEasingProperty = Create(nameof(DefaultAnimationEasing), typeof(Easing));
        public static readonly BindableProperty PressedAnimationEasingProperty = Create(nameof(PressedAnimationEasing), typeof(Easing));

        public Color? DefaultBackgroundColor { get => (Color?)GetValue(DefaultBackgroundColorProperty); set => SetValue(DefaultBackgroundColorProperty, value); }
        public Color? PressedBackgroundColor { get => (Color?)GetValue(PressedBackgroundColorProperty); set => SetValue(PressedBackgroundColorProperty, value); }
        public Color? HoveredBackgroundColor { get => (Color?)GetValue(HoveredBackgroundColorProperty); set => SetValue(HoveredBackgroundColorProperty, value); }
        public int DefaultAnimationDuration { get => (int)GetValue(DefaultAnimationDurationProperty); set => SetValue(DefaultAnimationDurationProperty, value); }
        public int PressedAnimationDuration { get => (int)GetValue(PressedAnimationDurationProperty); set => SetValue(PressedAnimationDurationProperty, value); }
        public Easing? DefaultAnimationEasing { get => (Easing?)GetValue(DefaultAnimationEasingProperty); set => SetValue(DefaultAnimationEasingProperty, value); }
        public Easing? PressedAnimationEasing { get => (Easing?)GetValue(PressedAnimationEasingProperty); set => SetValue(PressedAnimationEasingProperty, value); }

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
        /// <summary>
        /// Nothing in this stub sets it, so it stays true unless the app changes it; in the toolkit
        /// it turns false while a state change runs.
        /// </summary>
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
    /// <summary>
    /// This stub's interface declares no members; the toolkit's IFileSaver has SaveAsync overloads
    /// that save a stream to a file the user picks.
    /// </summary>
    public interface IFileSaver
    {
    }

    /// <summary>The file saver the app registers (nothing in the app saves through it).</summary>
    public sealed class FileSaver : IFileSaver
    {
        public static IFileSaver Default { get; } = new FileSaver();
    }
}
