// Stand-in for the board SDK's board-aware grid: with no board attached, contacts come from touch.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SMARTInkSBSDKConnector.BoardAwareControls
{
    public delegate void ContactEventHandler(int contactId, Point pt, Size size);

    public class BoardGrid : Grid
    {
        public event ContactEventHandler ContactDown;
        public event ContactEventHandler ContactUp;

        public BoardGrid()
        {
            TouchDown += (sender, e) => Raise(ContactDown, e);
            TouchUp += (sender, e) => Raise(ContactUp, e);
        }

        /// <summary>
        /// Raises a contact at the touch's point relative to the grid, with the size of its bounds
        /// </summary>
        private void Raise(ContactEventHandler handler, TouchEventArgs e)
        {
            if (handler != null)
            {
                TouchPoint touchPoint = e.GetTouchPoint(this);
                handler(e.TouchDevice.Id, touchPoint.Position, touchPoint.Bounds.Size);
            }
        }
    }
}
