/*
 * Service type whose only member is a constructor taking an OverlayView.
 */
namespace LantaVia.Views.Overlays;

public class OverlayService
{
    public OverlayService(OverlayView overlayView)
    {
    }
}
