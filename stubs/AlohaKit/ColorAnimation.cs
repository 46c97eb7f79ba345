// Stand-in for the AlohaKit.Animations package (not served): ColorAnimation, the one type the app uses.
// It moves the target's BackgroundColor to ToColor over Duration milliseconds.
namespace AlohaKit.Animations;

public class ColorAnimation
{
    public VisualElement? Target { get; set; }

    public Color? ToColor { get; set; }

    /// <summary>Milliseconds, as text (the XAML-friendly form the app sets).</summary>
    public string Duration { get; set; } = "0";

    public async Task Begin()
    {
        if (Target == null || ToColor == null)
            return;
        var from = Target.BackgroundColor ?? Colors.Transparent;
        var total = double.TryParse(Duration, out var ms) ? ms : 0;
        const int steps = 4;
        for (var i = 1; i <= steps; i++)
        {
            var t = (float)i / steps;
            Target.BackgroundColor = new Color(
                from.Red + (ToColor.Red - from.Red) * t,
                from.Green + (ToColor.Green - from.Green) * t,
                from.Blue + (ToColor.Blue - from.Blue) * t,
                from.Alpha + (ToColor.Alpha - from.Alpha) * t);
            await Task.Delay(TimeSpan.FromMilliseconds(total / steps));
        }
    }
}
