// The fonts the Windows platform gives PDFsharp (there, it finds Arial and the rest in the
// Windows fonts folder): any family the app names is resolved to this machine's TrueType fonts
// (/usr/share/fonts), the family itself when installed, else DejaVu Sans, in the style asked.
using PdfSharp.Fonts;

namespace HeadlessHost;

internal sealed class MachineFontResolver : IFontResolver
{
    private static readonly Lazy<string[]> fonts = new(() =>
        Directory.Exists("/usr/share/fonts")
            ? Directory.GetFiles("/usr/share/fonts", "*.ttf", SearchOption.AllDirectories)
            : []);

    public static void Install()
    {
        if (fonts.Value.Length > 0)
            GlobalFontSettings.FallbackFontResolver = new MachineFontResolver();
    }

    public FontResolverInfo? ResolveTypeface(string familyName, bool bold, bool italic)
    {
        var family = familyName.Replace(" ", "");
        var candidates = fonts.Value.Where(f => Path.GetFileNameWithoutExtension(f).StartsWith(family, StringComparison.OrdinalIgnoreCase)).ToList();
        if (candidates.Count == 0)
            candidates = fonts.Value.Where(f => Path.GetFileNameWithoutExtension(f).StartsWith("DejaVuSans", StringComparison.OrdinalIgnoreCase)).ToList();
        if (candidates.Count == 0)
            candidates = fonts.Value.ToList();
        var style = (bold, italic) switch
        {
            (true, true) => "-BoldOblique",
            (true, false) => "-Bold",
            (false, true) => "-Oblique",
            _ => "",
        };
        var face = candidates.FirstOrDefault(f => Path.GetFileNameWithoutExtension(f).EndsWith(style == "" ? Path.GetFileNameWithoutExtension(f).Split('-')[0] : style))
            ?? candidates.OrderBy(f => f.Length).First();
        return new FontResolverInfo(face);
    }

    public byte[]? GetFont(string faceName) => File.ReadAllBytes(faceName);
}
