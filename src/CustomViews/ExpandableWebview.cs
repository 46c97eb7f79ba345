/*
 * Shows an HTML fragment in a fixed-height, non-scrolling WebView preview with a link-styled
 * button under it, and opens the same fragment in a WebViewPopup when the button is tapped. The
 * constructor builds the WebView, the button and a StackLayout once. The bindable-property change
 * callbacks then push new values onto those controls, and a change to HtmlText rebuilds the
 * preview page. A tap builds a fresh popup sized from PopupWidth and PopupHeight, raises
 * PopupOpened, forwards the popup's PopupClosed as this control's own PopupClosed, and shows the
 * popup on the application's main page.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Graphics;
using CommunityToolkit.Maui.Views;

namespace LantaVia.CustomViews;

public class ExpandableWebview : ContentView
{
    /// <summary>
    /// Setting this rebuilds the preview page through OnHtmlTextChanged; because the default is an
    /// empty string, nothing is loaded at construction.
    /// </summary>
    public static readonly BindableProperty HtmlTextProperty =
        BindableProperty.Create(nameof(HtmlText), typeof(string), typeof(ExpandableWebview), string.Empty, 
            propertyChanged: OnHtmlTextChanged);

    /// <summary>
    /// Height given to the preview WebView. The preview page hides overflow, so content taller than
    /// this is clipped rather than scrolled.
    /// </summary>
    public static readonly BindableProperty PreviewHeightProperty =
        BindableProperty.Create(nameof(PreviewHeight), typeof(double), typeof(ExpandableWebview), 100.0,
            propertyChanged: OnPreviewHeightChanged);

    /// <summary>
    /// The button shows the default "Read More" until a value is set.
    /// </summary>
    public static readonly BindableProperty ReadMoreTextProperty =
        BindableProperty.Create(nameof(ReadMoreText), typeof(string), typeof(ExpandableWebview), "Read More",
            propertyChanged: OnReadMoreTextChanged);

    /// <summary>
    /// Hides or shows the button; LoadPreviewContent also reapplies this value each time it loads
    /// content.
    /// </summary>
    public static readonly BindableProperty ShowReadMoreButtonProperty =
        BindableProperty.Create(nameof(ShowReadMoreButton), typeof(bool), typeof(ExpandableWebview), true,
            propertyChanged: OnShowReadMoreButtonChanged);

    /// <summary>
    /// Read only when the button is tapped, so a change takes effect on the next popup and not on
    /// one already open.
    /// </summary>
    public static readonly BindableProperty PopupWidthProperty =
        BindableProperty.Create(nameof(PopupWidth), typeof(double), typeof(ExpandableWebview), 350.0);

    /// <summary>
    /// Like PopupWidth, this is passed to the popup's constructor, which sets it as the popup's
    /// Size.
    /// </summary>
    public static readonly BindableProperty PopupHeightProperty =
        BindableProperty.Create(nameof(PopupHeight), typeof(double), typeof(ExpandableWebview), 500.0);

    /// <summary>
    /// Created once in InitializeControl and never replaced, so the change callbacks can use these
    /// fields without null checks.
    /// </summary>
    private WebView _previewWebView;
    private Button _readMoreButton;
    private StackLayout _mainContainer;

    public double PopupWidth
    {
        get => (double)GetValue(PopupWidthProperty);
        set => SetValue(PopupWidthProperty, value);
    }

    public double PopupHeight
    {
        get => (double)GetValue(PopupHeightProperty);
        set => SetValue(PopupHeightProperty, value);
    }

    public string HtmlText
    {
        get => (string)GetValue(HtmlTextProperty);
        set => SetValue(HtmlTextProperty, value);
    }

    public double PreviewHeight
    {
        get => (double)GetValue(PreviewHeightProperty);
        set => SetValue(PreviewHeightProperty, value);
    }

    public string ReadMoreText
    {
        get => (string)GetValue(ReadMoreTextProperty);
        set => SetValue(ReadMoreTextProperty, value);
    }

    public bool ShowReadMoreButton
    {
        get => (bool)GetValue(ShowReadMoreButtonProperty);
        set => SetValue(ShowReadMoreButtonProperty, value);
    }

    // Event to notify parent when popup opens
    public event EventHandler PopupOpened;
    /// <summary>
    /// Raised only when an open popup raises its own PopupClosed, which the click handler forwards.
    /// </summary>
    public event EventHandler PopupClosed;

    public ExpandableWebview()
    {
        InitializeControl();
    }

    /// <summary>
    /// Runs from the constructor, before any binding or XAML setter can change a property. It
    /// therefore reads the default values, a height of 100 and the text Read More, and the change
    /// callbacks apply any later values.
    /// </summary>
    private void InitializeControl()
    {
        // Create preview WebView
        _previewWebView = new WebView
        {
            VerticalOptions = LayoutOptions.Start,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            HeightRequest = PreviewHeight
        };

        // Create read more button with improved styling
        _readMoreButton = new Button
        {
            Text = ReadMoreText,
            BackgroundColor = Colors.Transparent,
            TextColor = Color.FromRgb(4, 79, 192),
            FontSize = 14,
            HorizontalOptions = LayoutOptions.End,
            Margin = new Thickness(0, 5, 0, 0),
            HeightRequest = 30,
            BorderWidth = 0,
            CornerRadius = 0
        };

        // Add visual states for pressed/hover effect
        VisualStateManager.SetVisualStateGroups(_readMoreButton,
            new VisualStateGroupList
            {
                new VisualStateGroup
                {
                    // The group and state names match MAUI's built-in button visual states, so the
                    // framework switches between them on press and hover.
                    Name = "CommonStates",
                    States =
                    {
                        new VisualState
                        {
                            // Normal repeats the initializer's colors so the button returns to
                            // them after a press or hover. The Pressed and PointerOver backgrounds
                            // use 224/255.0 ≈ 0.878 per channel, a light gray at 30% alpha.
                            Name = "Normal",
                            Setters = 
                            {
                                new Setter { Property = Button.TextColorProperty, Value = Color.FromRgb(4, 79, 192) },
                                new Setter { Property = Button.BackgroundColorProperty, Value = Colors.Transparent }
                            }
                        },
                        new VisualState
                        {
                            Name = "Pressed",
                            Setters = 
                            {
                                new Setter { Property = Button.TextColorProperty, Value = Color.FromRgb(2, 53, 133) },
                                new Setter { Property = Button.BackgroundColorProperty, Value = Color.FromRgba(224 / 255.0, 224 / 255.0, 224 / 255.0, 0.3) }
                            }
                        },
                        new VisualState
                        {
                            Name = "PointerOver",
                            Setters = 
                            {
                                new Setter { Property = Button.TextColorProperty, Value = Colors.DarkRed },
                                new Setter { Property = Button.BackgroundColorProperty, Value = Color.FromRgba(224 / 255.0, 224 / 255.0, 224 / 255.0, 0.3) }
                            }
                        }
                    }
                }
            });

        // Every tap, and every call to ShowPopup, goes through this handler.
        _readMoreButton.Clicked += OnReadMoreButtonClicked;

        // Create main container
        _mainContainer = new StackLayout
        {
            Spacing = 0,
            Children = { _previewWebView, _readMoreButton }
        };

        // Set content
        Content = _mainContainer;

        // Load initial content
        LoadPreviewContent();
    }

    /// <summary>
    /// The static callbacks receive the instance as bindable; the pattern check ignores any other
    /// object type.
    /// </summary>
    private static void OnHtmlTextChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is ExpandableWebview control)
        {
            control.LoadPreviewContent();
        }
    }

    /// <summary>
    /// Changes only the WebView's HeightRequest; the loaded page is not rebuilt.
    /// </summary>
    private static void OnPreviewHeightChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is ExpandableWebview control)
        {
            control._previewWebView.HeightRequest = control.PreviewHeight;
        }
    }

    private static void OnReadMoreTextChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is ExpandableWebview control)
        {
            control._readMoreButton.Text = control.ReadMoreText;
        }
    }

    private static void OnShowReadMoreButtonChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is ExpandableWebview control)
        {
            control._readMoreButton.IsVisible = control.ShowReadMoreButton;
        }
    }

    private void LoadPreviewContent()
    {
        // Null or empty text returns early, leaving any page loaded before and the button's
        // visibility as they were.
        if (string.IsNullOrEmpty(HtmlText))
            return;

        // Create preview HTML with nicer styling
        string previewHtml = $@"
                <!DOCTYPE html>
                <html>
                <head>
                    <meta name='viewport' content='width=device-width, initial-scale=1.0'>
                    <style>
                        body {{
                            margin: 0;
                            padding: 10px;
                            background-color: #EFEFEF;
                            font-family: -apple-system, BlinkMacSystemFont, 'Segoe UI', Roboto, sans-serif;
                            font-size: 14px;
                            line-height: 1.4;
                            overflow: hidden;
                        }}
                        * {{
                            max-width: 100%;
                            word-wrap: break-word;
                        }}
                        img {{
                            max-width: 100%;
                            height: auto;
                        }}
                        pre {{
                            white-space: pre-wrap;
                            overflow-x: auto;
                        }}
                    </style>
                </head>
                <body>
                    {HtmlText}
                </body>
                </html>";

        // HtmlText is placed verbatim inside the body, so it is rendered as markup. The template's
        // braces are doubled because it is an interpolated verbatim string. The body hides
        // overflow, so only the first PreviewHeight units are visible.
        _previewWebView.Source = new HtmlWebViewSource { Html = previewHtml };
        // Reapplied here so the button follows ShowReadMoreButton after each load.
        _readMoreButton.IsVisible = ShowReadMoreButton;
    }

    /// <summary>
    /// A new popup is built on every tap from the current HtmlText, PopupWidth and PopupHeight. The
    /// lambda forwards its close event with this control as the sender.
    /// </summary>
    private async void OnReadMoreButtonClicked(object sender, EventArgs e)
    {
        // Create and show popup
        var popup = new WebViewPopup(HtmlText, PopupWidth, PopupHeight);
        
        // Listen for popup closed event
        popup.PopupClosed += (s, args) => 
        {
            // Pass the event up to the parent
            PopupClosed?.Invoke(this, EventArgs.Empty);
        };

        // Notify parent that popup is opening
        PopupOpened?.Invoke(this, EventArgs.Empty);

        // ShowPopupAsync is the Community Toolkit extension on Page. When there is no current
        // application or main page, the null chain falls back to a completed task, so nothing is
        // shown even though PopupOpened has already been raised.
        await ((Task?)Application.Current?.MainPage?.ShowPopupAsync(popup) ?? Task.CompletedTask);
    }
    
    /// <summary>
    /// Opens the popup as if the button were tapped, with a null sender. The handler is async void,
    /// so the returned task does not follow the popup.
    /// </summary>
    public async Task ShowPopup()
    {
        OnReadMoreButtonClicked(null, EventArgs.Empty);
    }

}
