/*
 * Builds a popup that shows an HTML fragment in a scrollable WebView under a title bar with a
 * close button. The constructor sets the popup's size and allows dismissal by an outside tap.
 * InitializePopup then wraps the fragment in a styled page and lays out a two-row grid inside a
 * frame. PopupClosed is raised only from the close button's handler, just before Close; dismissing
 * by tapping outside does not go through that handler.
 */
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Graphics;

namespace LantaVia.CustomViews;

public class WebViewPopup : Popup
{
    private WebView _webView;
    private Button _closeButton;
    private Grid _topBarGrid;
    private Label _popupTitle;
 
    /// <summary>
    /// ExpandableWebview subscribes to this to pass the close on to its own listeners.
    /// </summary>
    public event EventHandler PopupClosed;
    
    /// <summary>
    /// Width and height are used as given for Size, for example 350 by 500 with ExpandableWebview's
    /// defaults.
    /// </summary>
    public WebViewPopup(string htmlContent, double width, double height)
    {
        Size = new Size(width, height);

        // Lets a tap outside the popup dismiss it without going through OnCloseButtonClicked.
        CanBeDismissedByTappingOutsideOfPopup = true;
        
        InitializePopup(htmlContent);
    }

    /// <summary>
    /// The fragment is inserted verbatim into the page body, so it is rendered as markup. The
    /// template's braces are doubled for the interpolated string.
    /// </summary>
    private void InitializePopup(string htmlContent)
    {
        // Create top bar with close button
        _topBarGrid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition { Width = GridLength.Star },
                new ColumnDefinition { Width = GridLength.Auto }
            },
            Padding = new Thickness(0, 5, 0, 5)
        };

        // The title text is fixed and does not depend on the content shown.
        _popupTitle = new Label
        {
            Text = "Course Details",
            FontSize = 16,
            FontAttributes = FontAttributes.Bold,
            TextColor = Colors.Black,
            VerticalOptions = LayoutOptions.Center,
            Padding = new Thickness(20, 0, 0, 0)
        };

        // The button sits in the top bar's Auto column, so its 30-unit width plus an 8-unit right
        // margin sets that column's width, and the star column gives the title the rest.
        _closeButton = new Button
        {
            Text = "X",
            TextColor = Colors.White,
            CornerRadius = 5,
            BackgroundColor = Color.FromRgb(255, 68, 68),
            FontSize = 16,
            FontAttributes = FontAttributes.Bold,
            VerticalOptions = LayoutOptions.Center,
            WidthRequest = 30,
            HeightRequest = 30,
            Margin = new Thickness(0, 0, 8, 0),
            Padding = 0
        };
        
        _closeButton.Clicked += OnCloseButtonClicked;

        // Create WebView with proper margins to prevent cutting off content
        _webView = new WebView
        {
            VerticalOptions = LayoutOptions.FillAndExpand,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Margin = new Thickness(10, 0, 10, 10)
        };

        // Create HTML with nicer styling similar to the preview
        string fullHtml = $@"
                <!DOCTYPE html>
                <html>
                <head>
                    <meta name='viewport' content='width=device-width, initial-scale=1.0'>
                    <style>
                        body {{
                            margin: 0;
                            padding: 15px;
                            background-color: #FFFFFF;
                            font-family: -apple-system, BlinkMacSystemFont, 'Segoe UI', Roboto, sans-serif;
                            font-size: 14px;
                            line-height: 1.6;
                            overflow-y: auto;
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
                    {htmlContent}
                </body>
                </html>";

        // Add visual states to close button
        VisualStateManager.SetVisualStateGroups(_closeButton,
            new VisualStateGroupList
            {
                new VisualStateGroup
                {
                    Name = "CommonStates",
                    States =
                    {
                        new VisualState
                        {
                            // Normal uses (220, 38, 38), so when the framework applies this state
                            // it replaces the (255, 68, 68) background set in the initializer.
                            // Pressed shows red text on translucent gray, and PointerOver shows
                            // red text on white.
                            Name = "Normal",
                            Setters = 
                            {
                                new Setter { Property = Button.TextColorProperty, Value = Colors.White },
                                new Setter { Property = Button.BackgroundColorProperty, Value = Color.FromRgb(220, 38, 38) }
                            }
                        },
                        new VisualState
                        {
                            Name = "Pressed",
                            Setters = 
                            {
                                new Setter { Property = Button.TextColorProperty, Value = Color.FromRgb(220, 38, 38) },
                                new Setter { Property = Button.BackgroundColorProperty, Value = Color.FromRgba(224 / 255.0, 224 / 255.0, 224 / 255.0, 0.3) }
                            }
                        },
                        new VisualState
                        {
                            Name = "PointerOver",
                            Setters = 
                            {
                                new Setter { Property = Button.TextColorProperty, Value = Color.FromRgb(220, 38, 38) },
                                new Setter { Property = Button.BackgroundColorProperty, Value = Colors.White }
                            }
                        }
                    }
                }
            });

        // Unlike the preview page, the body allows vertical scrolling, so long content scrolls
        // inside the WebView's star row.
        _webView.Source = new HtmlWebViewSource { Html = fullHtml };

        // Row 0 sizes to the top bar and row 1 takes the remaining height for the WebView, with 10
        // units between them.
        var popupContent = new Grid()
        {
            RowDefinitions =
            {
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = GridLength.Star }
            },
            BackgroundColor = Colors.LightGray,
            Children = { _topBarGrid, _webView },
            RowSpacing = 10
        };
        
        // Attached Grid properties still apply when set after the children are added. The outer
        // grid has no column definitions, so column 0 is its only column.
        Grid.SetRow(_topBarGrid, 0);
        Grid.SetColumn(_topBarGrid, 0);

        Grid.SetRow(_webView, 1);
        Grid.SetColumn(_webView, 0);

        // Places the title and the button in row 0 of the top bar, in columns 0 and 1
        // respectively.
        Grid.SetColumn(_popupTitle, 0);
        Grid.SetColumn(_closeButton, 1);
        Grid.SetRow(_closeButton, 0);
        Grid.SetRow(_popupTitle, 0);

        _topBarGrid.Children.Add(_popupTitle);
        _topBarGrid.Children.Add(_closeButton);

        // The Frame has zero padding and zero corner radius, so it only adds a shadow around the
        // grid.
        Content = new Frame
        {
            Content = popupContent,
            BackgroundColor = Colors.White,
            HasShadow = true,
            CornerRadius = 0,
            Padding = 0
        };
    }

    /// <summary>
    /// Raises PopupClosed before calling Close, so listeners run while the popup is still open.
    /// </summary>
    private void OnCloseButtonClicked(object sender, EventArgs e)
    {
        // Notify parent that popup is closing
        PopupClosed?.Invoke(this, EventArgs.Empty);
        Close();
    }
}
