/*
 * Holds the bindable state of one sidebar entry, including its title, route, image names, colours,
 * and selection and visibility flags. The toolkit generates a change-notifying property from each
 * marked field.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Maui.Graphics;

namespace LantaVia.ViewSpecificModels;

public partial class SidebarItems : ObservableObject
{
    /// <summary>
    /// Writing these public fields directly, rather than through the generated properties, raises
    /// no change notification.
    /// </summary>
    [ObservableProperty] public string title;
    [ObservableProperty]
    public Color selectedColor = Colors.Black;
    [ObservableProperty]
    public Color backgroundColor = Colors.Transparent;
    [ObservableProperty]
    public Color indicatorColor = Colors.Transparent;
    [ObservableProperty]
    public string imageName;
    [ObservableProperty]
    public string selectedImage;
    [ObservableProperty]
    public string unselectedImage;
    [ObservableProperty]
    public string route;
    [ObservableProperty]
    public bool isSelected;
    [ObservableProperty]
    public bool isVisible = true;

    /// <summary>
    /// Static colour values shared by every item.
    /// </summary>
    public static Color DARK = Color.FromArgb("044FC0");
    public static Color LIGHT = Color.FromArgb("#E8EAF0");
    public static Color NORMAL = Colors.Black;

}
