using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Spotlight
{
    /// <summary>
    /// One display's rectangle on the display dialog's canvas
    /// </summary>
    public class DisplayRectControl : Border
    {
        private readonly string _displayId;
        private readonly Brush _fill;
        private bool _isSelected;

        /// <summary>
        /// Sizes the control to displayRect times scale and places it at displayRect's offset from
        /// displayArea's top-left, times scale. The fill covers the whole control, so it is hit
        /// anywhere inside.
        /// </summary>
        public DisplayRectControl(string displayId, Rect displayRect, Rect displayArea, double scale, bool isScreenShade)
        {
            _displayId = displayId;
            _fill = isScreenShade ? Brushes.DimGray : Brushes.LightYellow;

            Width = displayRect.Width * scale;
            Height = displayRect.Height * scale;
            Canvas.SetLeft(this, (displayRect.Left - displayArea.Left) * scale);
            Canvas.SetTop(this, (displayRect.Top - displayArea.Top) * scale);

            Background = _fill;
            BorderBrush = Brushes.Black;
            BorderThickness = new Thickness(2);
            Child = new TextBlock
            {
                Text = displayId,
                Foreground = isScreenShade ? Brushes.White : Brushes.Black,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
        }

        public string DisplayId
        {
            get { return _displayId; }
        }

        /// <summary>
        /// Shows the pressed state with another fill
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                Background = value ? Brushes.SteelBlue : _fill;
            }
        }
    }
}
