/*
 * Builds, in code, the card that the page shows for each device item. Each card is a fixed-size
 * grid holding a shadowed border around a frame with a type label, an icon, the device name and a
 * registration button, plus an "Active" badge in the grid's top row. Colours, texts, icon and
 * button state are not set per item; data triggers bound to the item's Is_registered and
 * Device_type values switch them. Theme colours come from the application resources when each card
 * is built.
 */
using System.Collections.ObjectModel;
using System.Text.Json;
using LantaVia.ApiService.NetworkModels;

namespace LantaVia.Views.CorePages;

public partial class RegisteredDevices : ContentPage
{
    /// <summary>
    /// The template calls CreateDeviceCard once per displayed item, so every item gets its own grid
    /// and trigger set.
    /// </summary>
    public static readonly DataTemplate DeviceTemplate = new DataTemplate(CreateDeviceCard);

    /// <summary>
    /// Reads the application-wide resource dictionary, so the named colour keys must already be
    /// loaded by the time the first card is created.
    /// </summary>
    static object Resource (string key) => Application.Current.Resources[key];

    /// <summary>
    /// Returns a trigger that sets one property while the value at the given binding path equals
    /// the given value; for example, path Is_registered with value false and a white background
    /// gives a white card for an unregistered device.
    /// </summary>
    static DataTrigger Trigger (Type targetType, string path, object value, BindableProperty property, object setterValue)
    {
        var trigger = new DataTrigger (targetType)
        {
            Binding = new Binding (path),
            Value = value
        };
        trigger.Setters.Add (new Setter { Property = property, Value = setterValue });
        return trigger;
    }

    /// <summary>
    /// Column widths 160 + 50 + 10 add up to the 220 width request, and rows 15 + 194 give a total
    /// height of 209.
    /// </summary>
    static Grid CreateDeviceCard ()
    {
        var grid = new Grid
        {
            Margin = new Thickness (10, 10),
            WidthRequest = 220,
            ColumnDefinitions =
            {
                new ColumnDefinition (new GridLength (160)),
                new ColumnDefinition (new GridLength (50)),
                new ColumnDefinition (new GridLength (10))
            },
            RowDefinitions =
            {
                new RowDefinition (new GridLength (15)),
                new RowDefinition (new GridLength (194))
            }
        };

        // The border is placed in row 0 and spans both rows and all three columns, so the whole
        // card lies under the badge row; its 2-unit top margin pulls its edge slightly below the
        // badge.
        var border = new Border
        {
            Margin = new Thickness (0, 2, 0, 0),
            Stroke = Brush.Transparent,
            Shadow = new Shadow
            {
                Brush = Brush.Gray,
                Opacity = 0.4f,
                Radius = 3f,
                Offset = new Point (0, 0)
            }
        };
        Grid.SetRow (border, 0);
        Grid.SetRowSpan (border, 2);
        Grid.SetColumnSpan (border, 3);

        // IndicatorBlue is only the starting colour; the two triggers below replace it according
        // to the registration state.
        var frame = new Frame
        {
            Padding = new Thickness (10, 10, 10, 0),
            BackgroundColor = (Color)Resource ("IndicatorBlue"),
            BorderColor = Color.FromArgb ("#5E9EFF"),
            CornerRadius = 0,
            HeightRequest = 203,
            WidthRequest = 210
        };
        // One trigger is needed for each boolean value, because a trigger only applies while its
        // value matches and does not set the opposite case.
        frame.Triggers.Add (Trigger (typeof (Frame), "Is_registered", false, VisualElement.BackgroundColorProperty, Colors.White));
        frame.Triggers.Add (Trigger (typeof (Frame), "Is_registered", true, VisualElement.BackgroundColorProperty, Resource ("IndicatorBlue")));

        var stack = new VerticalStackLayout ();

        var typeLabel = new Label
        {
            Margin = new Thickness (0, 0, 0, 15),
            FontFamily = "RobotoMedium",
            FontSize = 16,
            HorizontalTextAlignment = TextAlignment.Center
        };
        typeLabel.Triggers.Add (Trigger (typeof (Label), "Is_registered", true, Label.TextColorProperty, Colors.White));
        typeLabel.Triggers.Add (Trigger (typeof (Label), "Is_registered", false, Label.TextColorProperty, Resource ("NavyLightBlue")));
        // The one-letter codes map to display names; any other code matches no trigger, so the
        // label is left without text.
        typeLabel.Triggers.Add (Trigger (typeof (Label), "Device_type", "T", Label.TextProperty, "Tablet"));
        typeLabel.Triggers.Add (Trigger (typeof (Label), "Device_type", "M", Label.TextProperty, "Mobile"));
        typeLabel.Triggers.Add (Trigger (typeof (Label), "Device_type", "C", Label.TextProperty, "Computer"));
        stack.Children.Add (typeLabel);

        var typeImage = new Image
        {
            Margin = new Thickness (0, 0, 0, 25),
            HeightRequest = 50,
            Source = ImageSource.FromFile ("mobile_light_blue.png")
        };
        // The mobile icon set above is the fallback, so an unknown device type still shows an
        // image.
        typeImage.Triggers.Add (Trigger (typeof (Image), "Device_type", "T", Image.SourceProperty, ImageSource.FromFile ("tablet_light_blue.png")));
        typeImage.Triggers.Add (Trigger (typeof (Image), "Device_type", "M", Image.SourceProperty, ImageSource.FromFile ("mobile_light_blue.png")));
        typeImage.Triggers.Add (Trigger (typeof (Image), "Device_type", "C", Image.SourceProperty, ImageSource.FromFile ("laptop_light_blue.png")));
        stack.Children.Add (typeImage);

        var nameLabel = new Label
        {
            Margin = new Thickness (0, 0, 0, 10),
            FontFamily = "RobotoMedium",
            FontSize = 16,
            HorizontalTextAlignment = TextAlignment.Center,
            TextColor = Colors.White
        };
        nameLabel.SetBinding (Label.TextProperty, new Binding ("Device_name"));
        // Dark on the white card of a device that is not registered.
        nameLabel.Triggers.Add (Trigger (typeof (Label), "Is_registered", false, Label.TextColorProperty, Resource ("NavyLightBlue")));
        stack.Children.Add (nameLabel);

        // The white text on a white background is only a base state: the true trigger adds the
        // LightBlue background, and the false triggers switch to navy "Not Registered" text and
        // disable the button.
        var registeredButton = new Button
        {
            BackgroundColor = Colors.White,
            CornerRadius = 0,
            FontFamily = "RobotoMedium",
            HeightRequest = 38,
            Text = "Registered",
            TextColor = Colors.White
        };
        // The whole item is passed to the page's removal command, which asks for a reason.
        registeredButton.SetBinding (Button.CommandParameterProperty, new Binding ("."));
        // The item itself is the binding context here, so the command is found by walking up to
        // the nearest ancestor whose binding context is a DeviceRegistrationViewModel.
        registeredButton.SetBinding (Button.CommandProperty, new Binding ("ShowDeviceDeactivationWarningDialogCommand",
            source: new RelativeBindingSource (RelativeBindingSourceMode.FindAncestorBindingContext, typeof (ViewModels.DeviceRegistrationViewModel))));
        registeredButton.Triggers.Add (Trigger (typeof (Button), "Is_registered", false, VisualElement.BackgroundColorProperty, Colors.White));
        registeredButton.Triggers.Add (Trigger (typeof (Button), "Is_registered", false, VisualElement.IsEnabledProperty, false));
        registeredButton.Triggers.Add (Trigger (typeof (Button), "Is_registered", false, Button.TextProperty, "Not Registered"));
        registeredButton.Triggers.Add (Trigger (typeof (Button), "Is_registered", false, Button.TextColorProperty, Resource ("NavyLightBlue")));
        registeredButton.Triggers.Add (Trigger (typeof (Button), "Is_registered", true, VisualElement.BackgroundColorProperty, Resource ("LightBlue")));
        registeredButton.Triggers.Add (Trigger (typeof (Button), "Is_registered", true, VisualElement.IsEnabledProperty, true));
        registeredButton.Triggers.Add (Trigger (typeof (Button), "Is_registered", true, Button.TextColorProperty, Colors.White));
        stack.Children.Add (registeredButton);

        frame.Content = stack;
        border.Content = frame;
        grid.Children.Add (border);

        // The badge sits in the top row's 50-unit column and is added after the border, so it
        // draws on top of the card; it shows only while Is_active is true.
        var activeLabel = new Label
        {
            BackgroundColor = (Color)Resource ("PrimaryThemeColor"),
            FontFamily = "RobotoMedium",
            FontSize = 12,
            HorizontalTextAlignment = TextAlignment.Center,
            Text = "Active",
            TextColor = Colors.White
        };
        activeLabel.SetBinding (VisualElement.IsVisibleProperty, new Binding ("Is_active"));
        Grid.SetRow (activeLabel, 0);
        Grid.SetColumn (activeLabel, 1);
        grid.Children.Add (activeLabel);

        // A transparent box fills the 10-unit column to the right of the badge in the top row.
        var spacer = new BoxView
        {
            BackgroundColor = Colors.Transparent
        };
        Grid.SetRow (spacer, 0);
        Grid.SetColumn (spacer, 2);
        grid.Children.Add (spacer);

        // The returned grid is the whole visual for one item, and its bindings resolve once the
        // list assigns the item as its binding context.
        return grid;
    }

}
