/*
 * Declares an empty class whose only member is a parameterless constructor with no body.
 */
namespace LantaVia.Utils;

public class LocationHandler
{
    public LocationHandler()
    {
    }
}
