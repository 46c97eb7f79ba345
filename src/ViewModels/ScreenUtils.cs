namespace LantaVia.ViewModels;

/// <summary>Tile sizes of the courses page, in device-independent units.</summary>
public static class ScreenUtils
{
    public static double CourseTileWidth { get; } = 240;

    public static double LiveClassCourseTileWidth { get; } = 200;
}
