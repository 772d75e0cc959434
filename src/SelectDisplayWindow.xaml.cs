/*
 * Shows a window that draws every connected screen as a scaled box on a canvas and lets the user
 * pick one by mouse or by board contact. The constructor sizes the canvas to the overall display
 * layout, scales the window by the ratio of the target display's DPI factor to the system one and
 * centres it on that display. A contact down over a box marks it; a contact up over the same box
 * stores its display id and sets a ManualResetEvent, so code waiting on WaitHandle can then read
 * DisplayId. Dispose releases that event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using System.Windows.Input;
using ScreenCaptureLib;
using System.Windows.Interop;
using SpotlightLib;
using SMARTInkBase;
using SMARTInkSBSDKConnector;
using SMARTInkSBSDKConnector.BoardAwareControls;
using System.Windows.Forms;

namespace Spotlight
{
    /// <summary>
    /// Interaction logic for SelectDisplayWindow.xaml
    /// </summary>
    public partial class SelectDisplayWindow : DPIAwareWindow
    {
        private const double CANVAS_WIDTH = 600;
        private const double CANVAS_HEIGHT = 600;

        private string _displayId;
        private ManualResetEvent _displaySelectedEvent;
        private static int _count = 0;
        private double _scaleX = 1.0;
        private double _scaleY = 1.0;
        private bool _isScreenShade;
        private SBSDKConnector _sbsdkConnector;
        private DisplayRectControl _contactDownElement;
        private bool _bMouseIsDown;

        /// <summary>
        /// displayBounds picks the display to centre on; allDisplayBounds sets the area drawn on
        /// the canvas; a null connector is replaced by one created when the window loads.
        /// </summary>
        public SelectDisplayWindow(System.Windows.Rect displayBounds, System.Windows.Rect allDisplayBounds, SBSDKConnector sbsdkConnector, bool isScreenShade = false)
        {
            _sbsdkConnector = sbsdkConnector;
            _count++;
            _displaySelectedEvent = new ManualResetEvent(false);
            _isScreenShade = isScreenShade;

            InitializeComponent();
            Title = isScreenShade ? StringConstants.STR_SCREEN_SHADE : StringConstants.STR_SPOTLIGHT;
            tbTitle.Text = isScreenShade ? StringConstants.STR_SCREEN_SHADE_CAPTURE_DISPLAY : StringConstants.STR_SPOTLIGHT_CAPTURE_DISPLAY;

            Point centerPoint = new Point(displayBounds.Left + displayBounds.Width / 2.0, displayBounds.Top + displayBounds.Height / 2.0);

            double dpiFactor = Helpers.GetDpiFactorForCurrentDisplayWithPoint(centerPoint);
            double systemDpiFactor = Helpers.GetSystemDPIFactor();

            PopulateCanvasForDisplays(allDisplayBounds);

            // Example: a display factor of 1.5 over a system factor of 1.0 scales the whole window
            // by 1.5.
            _scaleX = dpiFactor / systemDpiFactor;
            _scaleY = dpiFactor / systemDpiFactor;

            topLevelScaleXForm.ScaleX = _scaleX;
            topLevelScaleXForm.ScaleY = _scaleY;

            this.UpdateLayout();

            // Centres the scaled canvas on the display: a centre X of 960 in raw pixels, a system
            // factor of 1.0, a 600-wide canvas and scale 1.5 give Left = 960 - 450 = 510.
            Left = centerPoint.X / systemDpiFactor - (canvas.Width * _scaleX / 2.0);
            Top = centerPoint.Y / systemDpiFactor - (canvas.Height * _scaleY / 2.0);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (_sbsdkConnector == null)
            {
                SMARTInkBase.DPIUtils.Init();

                _sbsdkConnector = new SBSDKConnector();
                IntPtr windowHandle = new WindowInteropHelper(this).Handle;
                // The connector is created only when none was passed in, and it needs the window
                // handle, so this has to wait until the window is loaded.
                _sbsdkConnector.Init(windowHandle, true, true);
            }

            BoardAwareConsumer consumer = new BoardAwareConsumer(this, _sbsdkConnector, SBSDKWindowContactProperties.MouseNever);
        }

        private void PopulateCanvasForDisplays(System.Windows.Rect bounds)
        {
            //A little margin to visualize the display arrangement.
            Rect displayArea = bounds;
            // Inflate adds the margin to each side, so 3840 x 1080 grows to 4608 x 1296.
            displayArea.Inflate(new System.Windows.Size(bounds.Width * 0.1, bounds.Height * 0.1));

            double scaleWidthBounds = CANVAS_WIDTH / displayArea.Width;
            double scaleHeightBounds = CANVAS_HEIGHT / displayArea.Height;
            // The smaller ratio keeps the whole layout inside 600 x 600; for 4608 x 1296 that is
            // 600 / 4608, about 0.13.
            double scale = Math.Min(scaleWidthBounds, scaleHeightBounds);

            // The longer side of the layout gets the full 600 units and the other keeps the aspect
            // ratio, so 4608 x 1296 gives a canvas 600 wide and 168.75 high.
            if (displayArea.Width > displayArea.Height)
            {
                canvas.Width = CANVAS_WIDTH;
                canvas.Height = CANVAS_WIDTH * displayArea.Height / displayArea.Width;
            }
            else
            {
                canvas.Height = CANVAS_HEIGHT;
                canvas.Width = CANVAS_HEIGHT * displayArea.Width / displayArea.Height;
            }

            foreach (Screen screen in Screen.AllScreens)
            {
                Rect rect = new Rect(screen.Bounds.Left, screen.Bounds.Top, screen.Bounds.Width, screen.Bounds.Height);
                DisplayRectControl displaySquare = new DisplayRectControl(screen.DeviceName, rect, displayArea, scale, _isScreenShade);
                canvas.Children.Add(displaySquare);
            }

            //Adjust title text horizontally to match canvas
            double leftMargin = double.MaxValue;
            double rightMargin = double.MaxValue;

            foreach (UIElement child in canvas.Children)
            {
                DisplayRectControl control = child as DisplayRectControl;

                if (control != null)
                {
                    leftMargin = Math.Min(leftMargin, Canvas.GetLeft(control));
                    rightMargin = Math.Min(rightMargin, canvas.Width - Canvas.GetLeft(control) - control.Width);
                }
            }

            // The title starts at the leftmost box's offset, shifted by half the width the window
            // has beyond the canvas.
            tbTitle.Margin = new Thickness(leftMargin + (ActualWidth - canvas.ActualWidth) / 2.0, 15, 0, 0);
        }

        public String DisplayId
        {
            get { return _displayId; }
        }

        public System.Threading.WaitHandle WaitHandle
        {
            get { return _displaySelectedEvent; }
        }

        public System.Windows.Point CenterPoint
        {
            // Width and height are divided by the DPI scale so the centre is given in the same
            // units as Left and Top.
            get { return new System.Windows.Point(Left + (this.ActualWidth / (2.0 * _scaleX)), Top + (this.ActualHeight / (2.0 * _scaleY))); }
        }

        private void Window_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            System.Windows.Point ptWindow = e.GetPosition(this);

            // Handled is cleared only when no box is under the pointer, so the mouse-down carries
            // on to other handlers.
            if (!HandleContactDown(ptWindow, true))
            {
                e.Handled = false;
            }
        }

        private void Window_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            System.Windows.Point ptWindow = e.GetPosition(this);

            // The mouse-up counts as handled only when it completes a selection.
            e.Handled = HandleContactUp(ptWindow, true);
        }

        private void SelectMonitor(DisplayRectControl selectedMonitor)
        {
            _displayId = selectedMonitor.DisplayId;
            // Setting the event after the id is stored means a waiter released by WaitHandle
            // always finds DisplayId filled in.
            _displaySelectedEvent.Set();
        }

        private DisplayRectControl HitTest(System.Windows.Point ptWindow, bool isMouse)
        {
            foreach (UIElement child in canvas.Children)
            {
                DisplayRectControl drc = child as DisplayRectControl;
                System.Windows.Point pt = new System.Windows.Point();

                if (drc != null)
                {
                    if (isMouse)
                    {
                        // Mouse points arrive relative to the window and board points relative to
                        // boardGrid, so each is translated from its own element into the box's
                        // coordinates; the first box in canvas order that contains the point wins.
                        pt = this.TranslatePoint(ptWindow, drc);
                    }
                    else
                    {
                        pt = boardGrid.TranslatePoint(ptWindow, drc);
                    }
                    if (drc.InputHitTest(pt) != null)
                    {
                        return drc;
                    }
                }

            }

            return null;
        }

        public event EventHandler DisplayWindowClosed;

        private void Window_Closed(object sender, EventArgs e)
        {
            if (DisplayWindowClosed != null)
            {
                DisplayWindowClosed(this, e);
            }
        }

        private void BoardGrid_ContactDown(int contactId, System.Windows.Point pt, System.Windows.Size size)
        {
            HandleContactDown(pt, false);
        }

        private void BoardGrid_ContactUp(int contactId, System.Windows.Point pt, System.Windows.Size size)
        {
            HandleContactUp(pt, false);
        }

        private bool HandleContactDown(System.Windows.Point pt, bool isMouse)
        {
            bool handled = true;

            _contactDownElement = HitTest(pt, isMouse);

            if (_contactDownElement == null)
            {
                handled = false;
            }
            else
            {
                // The box stays marked until the matching contact up clears it.
                _contactDownElement.IsSelected = true;
            }

            _bMouseIsDown = true;

            return handled;
        }

        private bool HandleContactUp(System.Windows.Point pt, bool isMouse)
        {
            bool handled = false;

            // An up with no preceding down is ignored, and since the flag is reset right after, a
            // second up is ignored as well.
            if (!_bMouseIsDown)
            {
                return false;
            }

            _bMouseIsDown = false;

            if (_contactDownElement != null)
            {
                // A selection is made only if the contact ends on the same box it started on;
                // pressing on one display and releasing on another selects nothing, though the
                // first box is still unmarked.
                if (_contactDownElement == HitTest(pt, isMouse) )
                {
                    SelectMonitor(_contactDownElement);
                    handled = true;
                }

                _contactDownElement.IsSelected = false;
            }

            _contactDownElement = null;

            return handled;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Clearing the field makes a second Dispose call do nothing; after disposal WaitHandle
            // returns null.
            if (disposing && _displaySelectedEvent != null)
            {
                _displaySelectedEvent.Dispose();
                _displaySelectedEvent = null;
            }
        }
    }
}
