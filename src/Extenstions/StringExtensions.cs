/*
 * Lazily filters null entries out of a string sequence with LINQ Where.
 */
namespace LantaVia.Extenstions;

public static class StringExtensions
{
    public static IEnumerable<string> TrimNulls(this IEnumerable<string> source)
    {
        return source.Where(s => s is not null);
    }
}
