using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using ScreenCaptureLib;
using SpotlightLib;
using Screen = System.Windows.Forms.Screen;

namespace Spotlight
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : DPIAwareWindow
    {
        private const double SPOTLIGHT_OPACITY = 0.75;

        private int _monitorNum;
        private bool _isScreenShade;
        private Rect _adhocRect;
        private bool _dialogsClosing;
        private Point _spotCenter;
        private double _shadeLine;

        public MainWindow(int monitorNum, bool isScreenShade, Rect adhocRect)
        {
            _monitorNum = monitorNum;
            _isScreenShade = isScreenShade;
            _adhocRect = adhocRect;

            InitializeComponent();
            Title = isScreenShade ? StringConstants.STR_SCREEN_SHADE : StringConstants.STR_SPOTLIGHT;
            shade.Opacity = isScreenShade ? 1.0 : SPOTLIGHT_OPACITY;
        }

        /// <summary>
        /// Finds the area to cover, in screen pixels, asking the user for a display when the
        /// command line names none and there are several, then shows the window over it.
        /// </summary>
        public async Task ShowDisplayDialog()
        {
            Rect area = _adhocRect;

            if (area.IsEmpty)
            {
                Screen[] screens = Screen.AllScreens;
                Screen screen;

                // Displays are counted from 1, so 0 and -1 mean that none was given.
                if (_monitorNum >= 1 && _monitorNum <= screens.Length)
                {
                    screen = screens[_monitorNum - 1];
                }
                else if (screens.Length == 1)
                {
                    screen = screens[0];
                }
                else
                {
                    screen = await SelectDisplay(screens);
                }

                area = ToRect(screen);
            }

            double systemDpiFactor = Helpers.GetSystemDPIFactor();

            Left = area.Left / systemDpiFactor;
            Top = area.Top / systemDpiFactor;
            Width = area.Width / systemDpiFactor;
            Height = area.Height / systemDpiFactor;

            _spotCenter = new Point(Width / 2.0, Height / 2.0);
            UpdateShade();

            Show();
            Activate();
        }

        /// <summary>
        /// Shows a SelectDisplayWindow on every display and returns the display chosen on any of
        /// them. Closing a dialog before a choice ends the program.
        /// </summary>
        private async Task<Screen> SelectDisplay(Screen[] screens)
        {
            Rect allDisplayBounds = Rect.Empty;

            foreach (Screen screen in screens)
            {
                allDisplayBounds.Union(ToRect(screen));
            }

            List<SelectDisplayWindow> dialogs = new List<SelectDisplayWindow>();

            foreach (Screen screen in screens)
            {
                SelectDisplayWindow dialog = new SelectDisplayWindow(ToRect(screen), allDisplayBounds, null, _isScreenShade);
                dialog.DisplayWindowClosed += SelectDisplayWindow_DisplayWindowClosed;
                dialog.Show();
                dialogs.Add(dialog);
            }

            WaitHandle[] waitHandles = dialogs.Select(dialog => dialog.WaitHandle).ToArray();
            int index = await Task.Run(() => WaitHandle.WaitAny(waitHandles));
            string displayId = dialogs[index].DisplayId;

            _dialogsClosing = true;

            foreach (SelectDisplayWindow dialog in dialogs)
            {
                dialog.Close();
                dialog.Dispose();
            }

            return screens.First(screen => screen.DeviceName == displayId);
        }

        private void SelectDisplayWindow_DisplayWindowClosed(object sender, EventArgs e)
        {
            // Shutdown closes the other dialogs, which raise this again.
            if (!_dialogsClosing)
            {
                _dialogsClosing = true;
                Application.Current.Shutdown();
            }
        }

        private static Rect ToRect(Screen screen)
        {
            return new Rect(screen.Bounds.Left, screen.Bounds.Top, screen.Bounds.Width, screen.Bounds.Height);
        }

        /// <summary>
        /// Cuts the hole out of the black: for the Spotlight a circle around the spot, its radius
        /// a quarter of the shorter side, for the Screen Shade the band above the shade's line.
        /// </summary>
        private void UpdateShade()
        {
            Geometry hole;

            if (_isScreenShade)
            {
                hole = new RectangleGeometry(new Rect(0, 0, Width, _shadeLine));
            }
            else
            {
                double radius = Math.Min(Width, Height) / 4.0;
                hole = new EllipseGeometry(_spotCenter, radius, radius);
            }

            shade.Data = new CombinedGeometry(GeometryCombineMode.Exclude, new RectangleGeometry(new Rect(0, 0, Width, Height)), hole);
        }

        private void MoveHole(Point pt)
        {
            if (_isScreenShade)
            {
                _shadeLine = Math.Max(0, pt.Y);
            }
            else
            {
                _spotCenter = pt;
            }

            UpdateShade();
        }

        private void Shade_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            shade.CaptureMouse();
            MoveHole(e.GetPosition(this));
        }

        private void Shade_MouseMove(object sender, MouseEventArgs e)
        {
            if (shade.IsMouseCaptured)
            {
                MoveHole(e.GetPosition(this));
            }
        }

        private void Shade_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            shade.ReleaseMouseCapture();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }
    }
}
