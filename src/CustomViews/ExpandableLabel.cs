/*
 * Shows a shortened preview of a long text with a button that opens the whole text in a popup.
 * Setting Text or PreviewLength recomputes the preview. The preview is cut near PreviewLength, at
 * a nearby space when there is one, and ends with an ellipsis. The style properties are pushed
 * into the inner label by their change callbacks. The button click builds a TextPopup from the
 * current Text, popup size and styling, raises PopupOpened, and then shows it. PopupClosed is
 * raised again by this control when the popup reports that it has closed.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Graphics;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;

namespace LantaVia.CustomViews
{
    /// <summary>
    /// The control is a horizontal stack with the preview label on the left and the button on the
    /// right. It is built once in the constructor and is never rebuilt.
    /// </summary>
    public class ExpandableLabel : ContentView
    {
        // Define bindable properties
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(ExpandableLabel), string.Empty, propertyChanged: OnTextChanged);

        /// <summary>
        /// The default is 100 characters. This is the length the text must exceed before it is
        /// shortened and before the button can appear.
        /// </summary>
        public static readonly BindableProperty PreviewLengthProperty =
            BindableProperty.Create(nameof(PreviewLength), typeof(int), typeof(ExpandableLabel), 100, propertyChanged: OnPreviewLengthChanged);

        /// <summary>
        /// This property has no change callback. Its value is copied into the button only when the
        /// control is built.
        /// </summary>
        public static readonly BindableProperty ViewMoreTextProperty =
            BindableProperty.Create(nameof(ViewMoreText), typeof(string), typeof(ExpandableLabel), "View More");

        /// <summary>
        /// Hiding the button does not change how the preview text is shortened. It only changes
        /// whether the popup can be opened from the control.
        /// </summary>
        public static readonly BindableProperty ShowViewMoreButtonProperty =
            BindableProperty.Create(nameof(ShowViewMoreButton), typeof(bool), typeof(ExpandableLabel), true, propertyChanged: OnShowViewMoreButtonChanged);

        // Properties for popup sizing and text styling
        public static readonly BindableProperty PopupWidthProperty =
            BindableProperty.Create(nameof(PopupWidth), typeof(double), typeof(ExpandableLabel), 350d);

        /// <summary>
        /// PopupWidth and PopupHeight are read only when the button is clicked, so new values apply
        /// to the next popup that opens.
        /// </summary>
        public static readonly BindableProperty PopupHeightProperty =
            BindableProperty.Create(nameof(PopupHeight), typeof(double), typeof(ExpandableLabel), 500d);

        /// <summary>
        /// The value is applied to the preview label and passed on to the popup. The button keeps
        /// its own fixed size of 14.
        /// </summary>
        public static readonly BindableProperty FontSizeProperty =
            BindableProperty.Create(nameof(FontSize), typeof(double), typeof(ExpandableLabel), 14d, propertyChanged: OnFontSizeChanged);

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(ExpandableLabel), Colors.Black, propertyChanged: OnTextColorChanged);

        public static readonly BindableProperty FontAttributesProperty =
            BindableProperty.Create(nameof(FontAttributes), typeof(FontAttributes), typeof(ExpandableLabel), FontAttributes.None, propertyChanged: OnFontAttributesChanged);

        public static readonly BindableProperty LineHeightProperty =
            BindableProperty.Create(nameof(LineHeight), typeof(double), typeof(ExpandableLabel), 1.2d, propertyChanged: OnLineHeightChanged);

        /// <summary>
        /// The default is null, which leaves the platform's default font in place. The callback
        /// forwards only string values to the label and button.
        /// </summary>
        public static readonly BindableProperty FontFamilyProperty =
            BindableProperty.Create(nameof(FontFamily), typeof(string), typeof(ExpandableLabel), null, propertyChanged: OnFontFamilyChanged);

        // Properties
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

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public int PreviewLength
        {
            get => (int)GetValue(PreviewLengthProperty);
            set => SetValue(PreviewLengthProperty, value);
        }

        public string ViewMoreText
        {
            get => (string)GetValue(ViewMoreTextProperty);
            set => SetValue(ViewMoreTextProperty, value);
        }

        public bool ShowViewMoreButton
        {
            get => (bool)GetValue(ShowViewMoreButtonProperty);
            set => SetValue(ShowViewMoreButtonProperty, value);
        }

        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public FontAttributes FontAttributes
        {
            get => (FontAttributes)GetValue(FontAttributesProperty);
            set => SetValue(FontAttributesProperty, value);
        }

        public double LineHeight
        {
            get => (double)GetValue(LineHeightProperty);
            set => SetValue(LineHeightProperty, value);
        }

        public string FontFamily
        {
            get => (string)GetValue(FontFamilyProperty);
            set => SetValue(FontFamilyProperty, value);
        }

        // Label for displaying the text preview
        private Label _previewLabel;

        // Button to view more text
        private Button _viewMoreButton;

        // Main container
        private StackLayout _mainContainer;

        // Event to notify when the popup is opened
        public event EventHandler PopupOpened;

        // Event to notify when the popup is closed
        public event EventHandler PopupClosed;

        // Constructor
        public ExpandableLabel()
        {
            // This must run before any property change reaches the control. The change callbacks
            // use _previewLabel and _viewMoreButton without checking them for null.
            InitializeControl();
        }

        // Initialize the control
        private void InitializeControl()
        {
            // Create the preview label
            _previewLabel = new Label
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = FontSize,
                TextColor = TextColor,
                FontAttributes = FontAttributes,
                LineHeight = LineHeight,
                FontFamily = FontFamily,
                MaxLines = -1
            };

            // Create the "View more" button with minimal styling
            _viewMoreButton = new Button
            {
                Text = ViewMoreText,
                BackgroundColor = Colors.Transparent,
                TextColor = Color.FromArgb("#044FC0"), // Blue color
                FontSize = 14,
                FontFamily = FontFamily,
                HorizontalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 0, 0, 0), // No margin
                HeightRequest = 30,
                BorderWidth = 0, // No border
                CornerRadius = 0, // No corner radius
                Padding = new Thickness(0, 5, 10, 5), // Minimal padding
            };

            // Apply custom styles to the button
            var visualStateGroup = new VisualStateGroup { Name = "CommonStates" };

            // This state restores the blue text on a white background. Once the visual state
            // manager applies it, it replaces the transparent background set in the button's
            // initializer.
            visualStateGroup.States.Add(new VisualState
            {
                Name = "Normal",
                Setters = {
                    new Setter { Property = Button.TextColorProperty, Value = Color.FromArgb("#044FC0") },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Colors.White }
                }
            });

            // The darker text and translucent grey background give feedback while the button is
            // held down.
            visualStateGroup.States.Add(new VisualState
            {
                Name = "Pressed",
                Setters = {
                    new Setter { Property = Button.TextColorProperty, Value = Color.FromArgb("#023585") },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromArgb("#E0E0E0").WithAlpha(0.3f) }
                }
            });

            // PointerOver uses the same colours as Pressed. It takes effect only where a pointer
            // can hover over the button.
            visualStateGroup.States.Add(new VisualState
            {
                Name = "PointerOver",
                Setters = {
                    new Setter { Property = Button.TextColorProperty, Value = Color.FromArgb("#023585") },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromArgb("#E0E0E0").WithAlpha(0.3f) }
                }
            });

            // The states must sit in a group named CommonStates to be applied to the button as it
            // is pressed, hovered or released.
            VisualStateManager.SetVisualStateGroups(_viewMoreButton, new VisualStateGroupList { visualStateGroup });

            // Add click event handler to the button
            _viewMoreButton.Clicked += OnViewMoreButtonClicked;

            // Create the main container
            _mainContainer = new StackLayout
            {
                Spacing = 0,
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Start
            };

            // The children are added in this order, so the label lays out first and the button
            // sits directly after it, with no spacing.
            _mainContainer.Children.Add(_previewLabel);
            _mainContainer.Children.Add(_viewMoreButton);

            // Set the content of the ContentView
            Content = _mainContainer;

            // Update the preview text initially
            UpdatePreviewText();
        }

        // Property changed event handlers
        private static void OnTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is ExpandableLabel control)
            {
                control.UpdatePreviewText();
            }
        }

        private static void OnPreviewLengthChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is ExpandableLabel control)
            {
                control.UpdatePreviewText();
            }
        }

        private static void OnShowViewMoreButtonChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is ExpandableLabel control)
            {
                control.UpdateViewMoreButtonVisibility();
            }
        }

        private static void OnFontSizeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is ExpandableLabel control)
            {
                // Only the preview label is updated here. The popup receives the current FontSize
                // when it is created.
                control._previewLabel.FontSize = control.FontSize;
            }
        }

        private static void OnTextColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is ExpandableLabel control)
            {
                control._previewLabel.TextColor = control.TextColor;
            }
        }

        private static void OnFontAttributesChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is ExpandableLabel control)
            {
                control._previewLabel.FontAttributes = control.FontAttributes;
            }
        }

        private static void OnLineHeightChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is ExpandableLabel control)
            {
                control._previewLabel.LineHeight = control.LineHeight;
            }
        }

        private static void OnFontFamilyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // When the new value is null, the pattern match fails. Both the label and the button
            // then keep their previous font family.
            if (bindable is ExpandableLabel control && newValue is string fontFamily)
            {
                control._previewLabel.FontFamily = fontFamily;
                control._viewMoreButton.FontFamily = fontFamily;
            }
        }

        // Update the preview text based on the current settings
        private void UpdatePreviewText()
        {
            // When the text is null or empty, the label is cleared. The visibility helper then
            // hides the button because no text is present.
            if (string.IsNullOrEmpty(Text))
            {
                _previewLabel.Text = string.Empty;
                UpdateViewMoreButtonVisibility();
                return;
            }

            // Check if the text is longer than the preview length
            if (Text.Length > PreviewLength)
            {
                // Find a good breaking point (preferably at a space)
                int breakPoint = PreviewLength;
                // LastIndexOf searches backward from index PreviewLength, including that index,
                // toward the start of the text. It returns the nearest earlier space, or -1 if
                // there is none.
                int lastSpaceBeforeBreakPoint = Text.LastIndexOf(' ', breakPoint);

                // If we found a space, use it as the break point
                if (lastSpaceBeforeBreakPoint > 0 && lastSpaceBeforeBreakPoint > PreviewLength * 0.8)
                {
                    // Take a 150-character text with PreviewLength 100. A space at index 90 is
                    // past 80, so the preview is 90 characters plus "...". A space at 70 would be
                    // ignored, and the cut would fall at 100, possibly mid-word.
                    breakPoint = lastSpaceBeforeBreakPoint;
                }

                // Set the preview text with ellipsis
                _previewLabel.Text = Text.Substring(0, breakPoint) + "...";
                // Unlike the short-text branch, this respects ShowViewMoreButton. The button
                // appears only when that setting is true.
                UpdateViewMoreButtonVisibility();
            }
            else
            {
                // Text is shorter than preview length, show it all
                _previewLabel.Text = Text;
                // The whole text fits, so there is nothing more to show. The button is hidden
                // regardless of ShowViewMoreButton.
                _viewMoreButton.IsVisible = false;
            }
        }

        // Update the visibility of the "View more" button
        private void UpdateViewMoreButtonVisibility()
        {
            // The button needs all three conditions. For example, with ShowViewMoreButton true,
            // PreviewLength 100 and a 150-character Text, it is visible. With a 100-character Text
            // it stays hidden, because the length must strictly exceed PreviewLength.
            bool shouldShow = ShowViewMoreButton && !string.IsNullOrEmpty(Text) && Text.Length > PreviewLength;
            _viewMoreButton.IsVisible = shouldShow;
        }

        // View more button click event handler
        private async void OnViewMoreButtonClicked(object sender, EventArgs e)
        {
            // Create the text popup with the full text and specified styling
            TextPopup popup = new TextPopup(
                Text,
                "Full View",
                PopupWidth,
                PopupHeight,
                FontSize,
                TextColor,
                FontAttributes,
                LineHeight,
                FontFamily
            );

            // Subscribe to the popup's closed event
            popup.PopupClosed += (s, args) =>
            {
                // TextPopup raises this only from its close button. A popup dismissed by tapping
                // outside it never raises PopupClosed on this control.
                PopupClosed?.Invoke(this, EventArgs.Empty);
            };

            // Notify that the popup is opened
            PopupOpened?.Invoke(this, EventArgs.Empty);

            // Show the popup
            await Application.Current?.MainPage?.ShowPopupAsync(popup);
        }

        // Public method to manually show the popup
        public async Task ShowPopup()
        {
            // This uses the same length test as the preview, but it ignores ShowViewMoreButton. So
            // the popup can be opened in code even when the button is hidden.
            if (!string.IsNullOrEmpty(Text) && Text.Length > PreviewLength)
            {
                // The handler is async void and does not use its sender, so passing null is
                // harmless. This call returns once the handler first yields, before the popup has
                // been closed.
                OnViewMoreButtonClicked(null, EventArgs.Empty);
            }
        }
    }
}
