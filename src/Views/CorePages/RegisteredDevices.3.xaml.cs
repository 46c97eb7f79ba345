/*
 * Builds, in code, the item view for a list of device records: a shadowed border around a
 * blue-edged frame holding a wrapping flex layout of caption/value fields bound to record
 * properties. LoadDataTemplate makes each field through CreateField and gets the date converter
 * through FindResource. FindResource searches parentValues in order, then the application
 * resources, and throws if the key is absent. So parentValues must be set before LoadDataTemplate
 * when the converter lives in page-level resources.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;

namespace LantaVia.Views.CorePages
{
    public partial class RegisteredDevices : Microsoft.Maui.Controls.ContentPage
    {
        private sealed partial class ep
        {
            /// <summary>
            /// Ancestors searched in array order by FindResource, and the first match wins. When
            /// null, only application resources are searched.
            /// </summary>
            internal object[]? parentValues;

            internal object LoadDataTemplate()
            {
                var captionColor = Color.FromRgba("#444444");

                // Looked up once per template load. A missing key throws KeyNotFoundException, so
                // the whole item view fails to build.
                var dateConverter = (IValueConverter)FindResource("DateTimeToString");

                var dateStack = CreateField("Date Time", captionColor, new Binding("Created_on", converter: dateConverter));

                var locationStack = CreateField("Location", captionColor, new Binding("Device_id"));
                // Still added to the layout but hidden, so it takes no space when the flex layout
                // wraps its rows.
                locationStack.IsVisible = false;

                var deviceNameStack = CreateField("Device Name", captionColor, new Binding("Device_name"));
                var ipAddressStack = CreateField("IP Address", captionColor, new Binding("Access_ip"));
                var activityStack = CreateField("Activity", captionColor, new Binding("Device_request_type"));

                // With Wrap, fields flow onto a new row once the width runs out. SpaceAround then
                // distributes whatever space the grow factors leave unclaimed.
                var flexLayout = new FlexLayout
                {
                    Margin = new Thickness(0d, 10d, 10d, 10d),
                    JustifyContent = FlexJustify.SpaceAround,
                    Wrap = FlexWrap.Wrap
                };
                // Insertion order sets the reading order of the fields.
                flexLayout.Children.Add(dateStack);
                flexLayout.Children.Add(locationStack);
                flexLayout.Children.Add(deviceNameStack);
                flexLayout.Children.Add(ipAddressStack);
                flexLayout.Children.Add(activityStack);

                var frame = new Frame
                {
                    Padding = new Thickness(10d),
                    BackgroundColor = Colors.White,
                    BorderColor = Color.FromRgba("#5E9EFF"),
                    Content = flexLayout
                };

                // The outer border carries the shadow. A zero offset spreads the shadow evenly on
                // all sides, and the 1-unit padding keeps it visible around the frame.
                var border = new Border
                {
                    Padding = new Thickness(1d),
                    Stroke = Brush.Transparent,
                    Shadow = new Shadow
                    {
                        Brush = Brush.Gray,
                        Opacity = 0.4f,
                        Radius = 3f,
                        Offset = new Point(0d, 0d)
                    },
                    Content = frame
                };

                return border;
            }

            private static VerticalStackLayout CreateField(string caption, Color captionColor, Binding valueBinding)
            {
                var stack = new VerticalStackLayout { Spacing = 5d };
                // Every field grows by the same factor, so spare row width is split equally. For
                // example, 30 spare units across 3 fields on a row gives each 10.
                FlexLayout.SetGrow(stack, 1f);

                stack.Children.Add(new Label
                {
                    FontSize = 12d,
                    Text = caption,
                    TextColor = captionColor
                });

                var valueLabel = new Label
                {
                    FontSize = 16d,
                    TextColor = Colors.Black
                };
                // The binding has no explicit source, so it resolves against the BindingContext
                // the item inherits from the list.
                valueLabel.SetBinding(Label.TextProperty, valueBinding);
                stack.Children.Add(valueLabel);

                return stack;
            }

            private object FindResource(string key)
            {
                if (parentValues != null)
                {
                    foreach (var parent in parentValues)
                    {
                        // An element's own resource dictionary is checked before the next ancestor
                        // is tried.
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                            return value;
                        if (parent is ResourceDictionary dictionary && dictionary.TryGetValue(key, out var dictionaryValue))
                            return dictionaryValue;
                    }
                }

                // The application resources are the last fallback before the lookup fails.
                if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                    return appValue;

                throw new System.Collections.Generic.KeyNotFoundException($"StaticResource not found for key {key}");
            }
        }
    }
}
