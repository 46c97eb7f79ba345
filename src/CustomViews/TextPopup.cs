using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using CommunityToolkit.Maui.Views;

namespace LantaVia.CustomViews
{
    public class TextPopup : Popup
    {
        // UI Components
        private ScrollView _scrollView;
        private Label _textLabel;
        private Button _closeButton;
        private Grid _topBarGrid;
        private Label _popupTitle;

        // Event to notify when the popup is closed
        public event EventHandler PopupClosed;

        /// <summary>
        /// width and height set a fixed popup size. Long text scrolls inside it and never grows the
        /// popup.
        /// </summary>
        public TextPopup(string textContent, string title, double width, double height, 
            double fontSize = 14, Color textColor = null, 
            FontAttributes fontAttributes = FontAttributes.None,
            double lineHeight = 1.2, string fontFamily = null)
        {
            // Set the popup size based on provided dimensions
            this.Size = new Size(width, height);
            
            // Allow closing the popup by tapping outside of it
            this.CanBeDismissedByTappingOutsideOfPopup = true;
            
            // A null colour falls back to black, matching the default of
            // ExpandableLabel.TextColor.
            InitializePopup(textContent, title, fontSize, textColor ?? Colors.Black, fontAttributes, lineHeight, fontFamily);
        }

        private void InitializePopup(string textContent, string title, double fontSize, Color textColor, 
            FontAttributes fontAttributes, double lineHeight, string fontFamily)
        {
            // Create a grid for the top bar
            _topBarGrid = new Grid
            {
                ColumnDefinitions = {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                },
                Padding = new Thickness(0, 5, 0, 5), // Vertical padding
                BackgroundColor = Color.FromArgb("#F5F5F5")
            };

            // Create the popup title label
            _popupTitle = new Label
            {
                Text = title,
                FontSize = 16,
                FontAttributes = FontAttributes.Bold,
                FontFamily = fontFamily,
                TextColor = Colors.Black,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(20, 0, 0, 0)
            };

            // Create the close button with a more modern look
            _closeButton = new Button
            {
                Text = "✕",
                TextColor = Colors.White,
                CornerRadius = 4,
                BackgroundColor = Color.FromArgb("#DC2626"),
                FontSize = 16,
                FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 30,
                HeightRequest = 30,
                Margin = new Thickness(0, 0, 10, 0),
                Padding = 0
            };
            // PopupClosed is raised from this handler, which runs for the close button.
            _closeButton.Clicked += OnCloseButtonClicked;

            // Create the label to display the text
            _textLabel = new Label
            {
                Text = textContent,
                FontSize = fontSize,
                TextColor = textColor,
                FontAttributes = fontAttributes,
                FontFamily = fontFamily,
                LineHeight = lineHeight,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(20, 15, 20, 20) // Increased horizontal padding
            };

            // Create a scroll view to allow scrolling for long text
            _scrollView = new ScrollView
            {
                Content = _textLabel,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 0, 10)
            };

            // Create the main content grid
            Grid mainGrid = new Grid
            {
                RowDefinitions = {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star }
                },
                BackgroundColor = Colors.White
            };

            // Set the row and column for the title and close button in the grid
            Grid.SetRow(_topBarGrid, 0);
            // The scroll view sits in the star row, so it takes the height left after the
            // auto-sized top bar. That makes the text scroll within the fixed popup size.
            Grid.SetRow(_scrollView, 1);
            Grid.SetColumn(_popupTitle, 0);
            // Column 1 is auto width, so the 30-wide close button keeps its size and the title
            // fills the rest of the bar.
            Grid.SetColumn(_closeButton, 1);
            
            // Add the title and close button to the top bar grid
            _topBarGrid.Children.Add(_popupTitle);
            _topBarGrid.Children.Add(_closeButton);
            
            // Add components to the main grid
            mainGrid.Children.Add(_topBarGrid);
            mainGrid.Children.Add(_scrollView);

            // Add a border around the whole popup
            var contentFrame = new Frame
            {
                Content = mainGrid,
                Padding = 0,
                BackgroundColor = Colors.White,
                BorderColor = Color.FromArgb("#E0E0E0"),
                HasShadow = true,
                CornerRadius = 8
            };

            // Set the content of the popup
            this.Content = contentFrame;
        }

        /// <summary>
        /// The event is raised before Close, so listeners run while the popup is still shown.
        /// </summary>
        private void OnCloseButtonClicked(object sender, EventArgs e)
        {
            // Notify that the popup is closed
            PopupClosed?.Invoke(this, EventArgs.Empty);
            
            // Close the popup
            this.Close();
        }
    }
}
