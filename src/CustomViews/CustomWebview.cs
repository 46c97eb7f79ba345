using System.Collections.Generic;

namespace LantaVia.CustomViews;

/// <summary>
/// A custom WebView that allows setting custom headers.
/// </summary>
public class CustomWebview : WebView
{
    /// <summary>
    /// Starts empty, so it is never null when read.
    /// </summary>
    public Dictionary<string, string> CustomHeaders { get; set; } = new Dictionary<string, string>();
}
