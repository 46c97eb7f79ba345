/*
 * Briefly flashes a view's color: it animates to the dark color, waits 200 ms after that
 * animation's Begin completes, then animates back to the light color.
 */
using AlohaKit.Animations;

namespace LantaVia.Extenstions;

public static class ButtonAnimation
{
    public static async Task AddAnimation(this View view, Color darkColor, Color lightColor)
    {
        ColorAnimation dark = new ColorAnimation()
        {
            Target = view,
            ToColor = darkColor,
            Duration = "200",
        };

        await dark.Begin();
        await Task.Delay(200);

        ColorAnimation light = new ColorAnimation()
        {
            Target = view,
            ToColor = lightColor,
            Duration = "200",
        };
        await light.Begin();
    }
}
