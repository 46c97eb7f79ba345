/*
 * Draws a window overlay with a translucent circle near the bottom-right corner and a red
 * rectangle near the centre, and shows a confirmation alert when the overlay is tapped. The nested
 * element's Draw sets the circle that Contains later tests, so hit testing follows the most recent
 * draw.
 */
using System.Drawing;
using Colors = Microsoft.Maui.Graphics.Colors;
using Color = Microsoft.Maui.Graphics.Color;
using Point = System.Drawing.Point;
using PointF = System.Drawing.PointF;
using Label = Microsoft.Maui.Controls.Label;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace LantaVia.Views.Overlays
{
    public class TestWindowOverlay : Microsoft.Maui.WindowOverlay
    {
            
        public IWindowOverlayElement _testWindowDrawable;

        public TestWindowOverlay(Microsoft.Maui.Controls.Window window)
            : base(window)
        {
            //Canvas construction
            _testWindowDrawable = new TestOverlayElement(this);
            // Registers the element so the overlay draws it and asks it about hits.
            AddWindowElement(_testWindowDrawable);
            
            // Touches are kept from the page beneath while the overlay is shown.
            DisableUITouchEventPassthrough = true;
            Tapped += OnTapped;
    
        }

        private async void OnTapped(object sender, WindowOverlayTappedEventArgs e)
        {
            
            // Shell.Current must be set here; the handler stays suspended until a button is
            // chosen.
            await Shell.Current.DisplayAlert("Download is in progress", "Are you sure you want to cancel the download", "Wait ", "Cancel download");
        }
        
            
        private class TestOverlayElement : IWindowOverlayElement,IDrawable
        {
                
            //Overlay elements

            private Rect _progressBarBackground;
            private Rect _progressBar;
            private Label _percentageLabel;
            private Microsoft.Maui.Controls.Button _cancelButton;

            //Ref to parent overlay - Do NOT touch
            private readonly Microsoft.Maui.WindowOverlay _overlay;
            //Temporary
            private Microsoft.Maui.Graphics.ICanvas tempCanvas;
            
            //Needed for Contains() method
            private  Circle _circle = new Circle();
            
            public TestOverlayElement(Microsoft.Maui.WindowOverlay overlay)
            {
                _overlay = overlay;
            }
            /// <summary>
            /// Before the first Draw the default value has radius 0 at the origin, so it contains
            /// only point (0,0).
            /// </summary>
            private struct Circle
            {
                public Circle(float x, float y, float r)
                {
                    this.Radius = r;
                    this.Center = new PointF(x, y);
                }
                public float Radius;
                public PointF Center;
                public bool ContainsPoint(Point p)
                {
                    // Tests the axis-aligned square around the centre, so a corner point like
                    // (385,785) counts as inside a circle at (350,750) with radius 40.
                    return p.X <= Center.X + Radius &&
                           p.X >= Center.X - Radius &&
                           p.Y <= Center.Y + Radius &&
                           p.Y >= Center.Y - Radius;
                }
            }

            public bool Contains(Microsoft.Maui.Graphics.Point point)
            {
                // Divides by Density and truncates to int before the test.
                return _circle.ContainsPoint(new Point((int)(point.X / _overlay.Density),
                    (int)(point.Y / _overlay.Density)));
            }

            public void Draw(ICanvas canvas, RectF dirtyRect)
            {
                canvas.FillColor = new Color(0, 0, 0, 128);
                canvas.StrokeColor = Color.FromRgba(225, 0, 0, 225);
                canvas.FontColor = Colors.Orange;
                canvas.FontSize = 40;
                //Drawing the cancel button

                var diameter = 40f;
                // On a 400 by 800 frame the centre lands at (350,750).
                var x = dirtyRect.Width - 50;
                var y = dirtyRect.Height - 50;

                // The test radius of 40 matches the drawn one, because FillCircle's third argument
                // is a radius.
                _circle = new Circle(x, y, 40f);
                canvas.FillCircle(x, y, diameter);

                // Runs after the circle, so the rectangle is painted over it where they overlap.
                createElements(canvas, dirtyRect);
            }


            public void createElements(ICanvas canvas, RectF frame)
            {
                // Centred across the frame: on a 400 by 800 frame this gives X = -10 and Y = 250.
                _progressBarBackground = new Rect()
                {
                    X = ((frame.Width / 2) - 210), 
                    Y = frame.Height / 2 -150, 
                    Height = 60, 
                    Width = 420
                };
                canvas.StrokeColor = Colors.Red;
                canvas.FillColor=Colors.Red;
                // Outline and fill use the same red, so the outline does not show against the
                // fill.
                canvas.DrawRectangle(_progressBarBackground);
                canvas.FillRectangle(_progressBarBackground);
                
            }

        }
    }
}
